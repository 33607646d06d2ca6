/*
 * Shows the current user's orders from user_item in a table and lets them confirm payment of
 * unpaid ones against an external gateway. Page_Load checks the userid cookie, and then rf
 * rebuilds the table on every request, postbacks included. Because the confirm links are created
 * in code, rebuilding them with the same IDs before postback events are raised is what lets
 * ASP.NET route a click to LinkButton1_Click. The handler asks the gateway about that order,
 * writes the current time into fu_dingdan when the reply says paid, and calls rf again so the
 * table shows the new state.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Net;
using System.IO;
using System.Web.Security;

public partial class user_dingdan : System.Web.UI.Page
{
    publicclass class1 = new publicclass();
    publicclass.mycookie myc1 = new publicclass.mycookie();
    
    protected void Page_Load(object sender, EventArgs e)
    {
        class1.input_check();

        Label1.Text=myc1.value("userid").Trim();
        if (Label1.Text == "")
        {
            Response.Clear();
            Response.Write("用户信息不正确，可能要得新登陆");
            Response.End();
        }

        rf();
    }

    protected void rf()
    {
        dingdan.Rows.Clear();
        TableCell td1 = new TableCell();
        TableRow tr1 = new TableRow();
        LinkButton xhj = new LinkButton();
        publicclass.mysql sql = new publicclass.mysql(class1.zhong);
        // The reader stays open while the header row is built and is only released by sql.close at
        // the end of rf.
        SqlDataReader dr = sql.setcommand("select number,fu_dingdan,zuoyong,xiaoguo,youxiaoqi from [user_item] where owner='" +Label1.Text.Trim().Replace("'", "''")+ "' order by fu_dingdan");

        //第一行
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
        //第一个行结束

         dingdan.Rows.Add(tr1);
         

        // Each order row shows its number, the zuoyong and xiaoguo columns joined with an MB
        // suffix, the validity in days, a status, and an action cell.
        while (dr.Read())
        {
            tr1=new TableRow();
            
            td1 = new TableCell();
            td1.Style.Add("border", "#e5ecf9 thin solid; ");
            td1.Text = dr.GetValue(0).ToString().Trim();
            tr1.Cells.Add(td1);

            td1 = new TableCell();
            td1.Style.Add("border", "#e5ecf9 thin solid; ");
            td1.Text = dr.GetValue(2).ToString().Trim() + dr.GetValue(3).ToString().Trim() + "MB";
            tr1.Cells.Add(td1);

            td1 = new TableCell();
            td1.Style.Add("border", "#e5ecf9 thin solid; ");
            td1.Text = dr.GetValue(4).ToString().Trim() + "天";
            tr1.Cells.Add(td1);

            td1 = new TableCell();
            td1.Style.Add("border", "#e5ecf9 thin solid; ");
            // An empty fu_dingdan means unpaid; any value, such as the time written by
            // LinkButton1_Click, counts as paid.
            if (dr.GetValue(1).ToString().Trim() == "")
            {
                td1.Text = "未支付定单";
            }
            else
            {
                td1.Text = "已付款";
            }
            tr1.Cells.Add(td1);

            td1 = new TableCell();
            td1.Style.Add("border", "#e5ecf9 thin solid; ");
            
            xhj = new LinkButton();
            xhj.Text = "确认支付";
            // The order number rides in ToolTip so the click handler can tell from the sender
            // which order was clicked.
            xhj.ToolTip = dr.GetValue(0).ToString().Trim();
            xhj.ID = "fu" + xhj.ToolTip; // 固定ID: 点击后rf()重建时ID不变
            xhj.Click += new EventHandler(LinkButton1_Click);

            // The button is always created and wired, but it is only placed on the page for unpaid
            // orders, so paid rows get an empty action cell.
            if (dr.GetValue(1).ToString().Trim() == "")
            {
            td1.Controls.Add(xhj);
            }
            
            tr1.Cells.Add(td1);

            dingdan.Rows.Add(tr1);
            
        }

        sql.close();
    }

    /// <summary>
    /// Builds a query URL from payurl with reg_userid, billno and the uppercase hex MD5 of userid,
    /// billno and paykey joined together, then reads the gateway's whole reply.
    /// </summary>
    protected void LinkButton1_Click(object sender, EventArgs e)
    {
        /*
        拼凑字符串url链接网关，返回订单信息

        网关名:reg_userid
        订单号:billno
        md5校验名:md5str

        返回的字符串除了最后两位(两个\x0D)，没有任何多余的信息，并且第三位表示当前订单的
        状态，其中1为已支付，0为未支付。

        如果返回值是0，请尝试检查你传进去的订单编号billno是否正确，或者查看http://168reg.cn/logs/
        下日志文件，看一下返回的错误代码
         */


        string url = System.Configuration.ConfigurationManager.AppSettings["payurl"];

        //当前网站会员编码
        string userid = class1.reg_userid.Trim();

        //当前订单Id
        string billno=((LinkButton)sender).ToolTip.Trim();

        //会员密钥
        string paykey = class1.paykey.Trim();

        //MD5验证串
        string md5str = FormsAuthentication.HashPasswordForStoringInConfigFile(userid + billno + paykey, "MD5");

        /*拼合查询URL链接*/
        url = url + "reg_userid=" + userid + "&billno=" + billno + "&md5str=" + md5str;

        //向第三方平台提交
        WebClient client = new WebClient();
        Stream tempStream = client.OpenRead(url);
        StreamReader sr = new StreamReader(tempStream);
        String strInfor = sr.ReadToEnd();
        // Closing the reader also closes the response stream it wraps.
        sr.Close(); // 不关闭则连接不还, 第三次查询起一直等待

        // Following the reply format described above, the third character is the status, and "1"
        // means paid. A reply shorter than three characters makes Substring throw before anything
        // is updated.
        if (strInfor.Substring(2, 1) == "1")
        {
            publicclass.mysql sql = new publicclass.mysql(class1.zhong);
            // getdate() stamps the server time, which turns the row to paid here and also lets it
            // pass the fu_dingdan<>'' filter on the user_item page.
            sql.setcommand("update [user_item] set fu_dingdan=getdate() where number='" + billno.Replace("'", "''") + "'");
            sql.close();
            class1.showmessage("定单状态更新成功");
        }
        else
        {
            class1.showmessage("支付平台无信息，请联系客服");
        }

        // Rebuilding after the update removes the confirm link from an order that is now paid.
        rf();
    }
}
