/*
 * Lists user_item orders whose chosen column equals a given value, and lets an administrator mark
 * an order as paid. Page_Load checks the administrator cookie and then calls LoadOrders on every
 * request, postbacks included. LoadOrders builds a header row and one row per order from
 * DropDownList1 and tiaojian. LinkButton1_Click stamps the order's fu_dingdan with the server time
 * and rebuilds the table.
 */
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
        // On postback this runs before the event handlers, using the posted DropDownList1 and
        // tiaojian values. Without it the clicked LinkButton would not exist again, and its Click
        // handler would never run.
        LoadOrders();
    }

    private static string SqlText(string value)
    {
        return (value ?? "").Replace("'", "''");
    }

    private static string SqlName(string value)
    {
        // Brackets the value as a column name and doubles any closing bracket, so a]b becomes
        // [a]]b].
        return "[" + (value ?? "").Replace("]", "]]") + "]";
    }

    protected void LoadOrders()
    {
        dingdan.Rows.Clear();


        TableCell td1 = new TableCell();
        TableRow tr1 = new TableRow();



        LinkButton button1 = new LinkButton();

        publicclass.mysql mysql1 = new publicclass.mysql(class1.zhong);

        // The column name comes from DropDownList1's value and the match value from the trimmed
        // tiaojian text. Rows are ordered by fu_dingdan.
        SqlDataReader sdr1 = mysql1.setcommand("select number,fu_dingdan,zuoyong,xiaoguo,youxiaoqi from [user_item] where " + SqlName(DropDownList1.SelectedValue.Trim()) + "='" + SqlText(tiaojian.Text.Trim()) + "' order by fu_dingdan");

        td1 = new TableCell();
        td1.Style.Add("border", "#e5ecf9 thin solid; ");
        td1.Style.Add("width", "20%");
        td1.Text = "定单编号";
        tr1.Cells.Add(td1);
        td1 = new TableCell();
        td1.Style.Add("border", "#e5ecf9 thin solid; ");
        td1.Style.Add("width", "20%");
        td1.Text = "道具效果";
        tr1.Cells.Add(td1);
        td1 = new TableCell();
        td1.Style.Add("border", "#e5ecf9 thin solid; ");
        td1.Style.Add("width", "20%");
        td1.Text = "道具有效期";
        tr1.Cells.Add(td1);
        td1 = new TableCell();
        td1.Style.Add("border", "#e5ecf9 thin solid; ");
        td1.Style.Add("width", "20%");
        td1.Text = "定单状态";
        tr1.Cells.Add(td1);
        td1 = new TableCell();
        td1.Style.Add("border", "#e5ecf9 thin solid; ");
        td1.Style.Add("width", "20%");
        td1.Text = "操作";
        tr1.Cells.Add(td1);
        dingdan.Rows.Add(tr1);
        while (sdr1.Read())
        {
            tr1 = new TableRow();

            td1 = new TableCell();
            td1.Style.Add("border", "#e5ecf9 thin solid; ");
            td1.Text = sdr1.GetValue(0).ToString().Trim();
            tr1.Cells.Add(td1);

            td1 = new TableCell();
            td1.Style.Add("border", "#e5ecf9 thin solid; ");
            // Joins zuoyong and xiaoguo and appends MB, so "x" and 50 print as x50MB.
            td1.Text = sdr1.GetValue(2).ToString().Trim() + sdr1.GetValue(3).ToString().Trim() + "MB";
            tr1.Cells.Add(td1);

            td1 = new TableCell();
            td1.Style.Add("border", "#e5ecf9 thin solid; ");
            td1.Text = sdr1.GetValue(4).ToString().Trim() + "天";
            tr1.Cells.Add(td1);

            td1 = new TableCell();
            td1.Style.Add("border", "#e5ecf9 thin solid; ");
            // DBNull converts to an empty string, so a null or blank fu_dingdan shows as unpaid
            // and any other value shows as paid.
            if (sdr1.GetValue(1).ToString().Trim() == "")
            {
                td1.Text = "未支付定单";
            }
            else { td1.Text = "已付款"; }
            tr1.Cells.Add(td1);

            td1 = new TableCell();
            td1.Style.Add("border", "#e5ecf9 thin solid; ");
            button1 = new LinkButton();
            button1.Text = "确认支付";
            // The ToolTip carries the order number, and the click handler reads it back from the
            // sender.
            button1.ToolTip = sdr1.GetValue(0).ToString().Trim();
            button1.ID = "fu" + button1.ToolTip; // 固定ID: 点击后LoadOrders()重建时ID不变
            button1.Click += new EventHandler(this.LinkButton1_Click);//动态按钮（LinkButton)增加一个动态事件 
            td1.Controls.Add(button1);
            tr1.Cells.Add(td1);
            dingdan.Rows.Add(tr1);
        }
        mysql1.close();
    }
    protected void LinkButton1_Click(object sender, EventArgs e)
    {
        string s = ((LinkButton)sender).ToolTip.Trim();
        publicclass.mysql mysql1 = new publicclass.mysql(class1.zhong);
        // Writes the database server's current time to fu_dingdan, which flips the status to paid.
        // Every row has the button, so clicking it again overwrites the time.
        mysql1.setcommand("update [user_item] set fu_dingdan=getdate() where number='" + SqlText(s) + "'");
        mysql1.close();

        // Rebuilds the rows so the new status shows. The Clear call at the start of LoadOrders
        // drops the rows built earlier in this request.
        LoadOrders();
    }
}
