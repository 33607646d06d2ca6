using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class user_dingdan : System.Web.UI.Page
{
   private publicclass class1 = new publicclass();
   private  publicclass.mycookie myc1 = new publicclass.mycookie();

    protected void Page_Load(object sender, EventArgs e)
    {
        class1.input_check();

        publicclass.mycookie mycookie1 = new publicclass.mycookie();
        publicclass.mysql mysql1 = new publicclass.mysql(class1.zhong);
        if (!mysql1.setcommand("select id from [user] where (type='administrator' or type='administrators') and id='" + SqlText(mycookie1.value("userid")) + "'").HasRows)
        {
            Response.Write("管理员信息不正确");
            mysql1.close();
            Response.End();
        }
        mysql1.close();
        LoadOrders();
    }

    private static string SqlText(string value)
    {
        return (value ?? "").Replace("'", "''");
    }

    private static string SqlName(string value)
    {
        return "[" + (value ?? "").Replace("]", "]]") + "]";
    }

    protected void LoadOrders()
    {
        dingdan.Rows.Clear();


        TableCell range = new TableCell();
        TableRow range2 = new TableRow();



        LinkButton button1 = new LinkButton();

        publicclass.mysql mysql1 = new publicclass.mysql(class1.zhong);

        SqlDataReader sdr1 = mysql1.setcommand("select number,fu_dingdan,zuoyong,xiaoguo,youxiaoqi from [user_item] where " + SqlName(DropDownList1.SelectedValue.Trim()) + "='" + SqlText(tiaojian.Text.Trim()) + "' order by fu_dingdan");

        range = new TableCell();
        range.Style.Add("border", "#e5ecf9 thin solid; ");
        range.Style.Add("width", "20%");
        range.Text = "定单编号";
        range2.Cells.Add(range);
        range = new TableCell();
        range.Style.Add("border", "#e5ecf9 thin solid; ");
        range.Style.Add("width", "20%");
        range.Text = "道具效果";
        range2.Cells.Add(range);
        range = new TableCell();
        range.Style.Add("border", "#e5ecf9 thin solid; ");
        range.Style.Add("width", "20%");
        range.Text = "道具有效期";
        range2.Cells.Add(range);
        range = new TableCell();
        range.Style.Add("border", "#e5ecf9 thin solid; ");
        range.Style.Add("width", "20%");
        range.Text = "定单状态";
        range2.Cells.Add(range);
        range = new TableCell();
        range.Style.Add("border", "#e5ecf9 thin solid; ");
        range.Style.Add("width", "20%");
        range.Text = "操作";
        range2.Cells.Add(range);
        dingdan.Rows.Add(range2);
        while (sdr1.Read())
        {
            range2 = new TableRow();

            range = new TableCell();
            range.Style.Add("border", "#e5ecf9 thin solid; ");
            range.Text = sdr1.GetValue(0).ToString().Trim();
            range2.Cells.Add(range);

            range = new TableCell();
            range.Style.Add("border", "#e5ecf9 thin solid; ");
            range.Text = sdr1.GetValue(2).ToString().Trim() + sdr1.GetValue(3).ToString().Trim() + "MB";
            range2.Cells.Add(range);

            range = new TableCell();
            range.Style.Add("border", "#e5ecf9 thin solid; ");
            range.Text = sdr1.GetValue(4).ToString().Trim() + "天";
            range2.Cells.Add(range);

            range = new TableCell();
            range.Style.Add("border", "#e5ecf9 thin solid; ");
            if (sdr1.GetValue(1).ToString().Trim() == "")
            {
                range.Text = "未支付定单";
            }
            else { range.Text = "已付款"; }
            range2.Cells.Add(range);

            range = new TableCell();
            range.Style.Add("border", "#e5ecf9 thin solid; ");
            button1 = new LinkButton();
            button1.Text = "确认支付";
            button1.ToolTip = sdr1.GetValue(0).ToString().Trim();
            button1.ID = "fu" + button1.ToolTip; // 固定ID: 点击后LoadOrders()重建时ID不变
            button1.Click += new EventHandler(this.LinkButton1_Click);//动态按钮（LinkButton)增加一个动态事件 
            range.Controls.Add(button1);
            range2.Cells.Add(range);
            dingdan.Rows.Add(range2);
        }
        mysql1.close();
    }
    protected void LinkButton1_Click(object sender, EventArgs e)
    {
        string s = ((LinkButton)sender).ToolTip.Trim();
        publicclass.mysql mysql1 = new publicclass.mysql(class1.zhong);
        mysql1.setcommand("update [user_item] set fu_dingdan=getdate() where number='" + SqlText(s) + "'");
        mysql1.close();

        LoadOrders();
    }
}
