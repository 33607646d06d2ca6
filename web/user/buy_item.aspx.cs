/*
 * Lists every row of the item table as list entries inside rongqi, each with a purchase link to
 * updingdan.aspx that carries the row's first column as number. Page_Load writes a re-login
 * message and ends the request when the userid cookie value is empty, so rf runs only when that
 * value is present.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class user_buy_item : System.Web.UI.Page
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
        // Clearing first means a repeated call replaces the list instead of appending a second
        // copy.
        rongqi.InnerHtml = "";
        
        publicclass.mysql sql = new publicclass.mysql(class1.zhong);
        SqlDataReader dr = null;

        dr = sql.setcommand("select * from [item]");

        while (dr.Read())
        {
            rongqi.InnerHtml += "<li>";
            rongqi.InnerHtml += "<img src='../images/item_kuorong.jpg' alt='' /><br />";
            // Columns are read by position from select *, so the output depends on the table's
            // column order: 1 and 2 as text, 3 with MB, 4 as a price in yuan, 5 as days of
            // validity.
            rongqi.InnerHtml += dr.GetValue(1).ToString().Trim() + "<br />";
            rongqi.InnerHtml += dr.GetValue(2).ToString().Trim();
            rongqi.InnerHtml += dr.GetValue(3).ToString().Trim() + "MB<br />";
            rongqi.InnerHtml += "价格:" + dr.GetValue(4).ToString().Trim() + "元|";
            rongqi.InnerHtml += "有效期:" + dr.GetValue(5).ToString().Trim() + "天<br />";
            rongqi.InnerHtml += "<a href=\"updingdan.aspx?number=" + dr.GetValue(0).ToString().Trim() + "\" style=\"Font-size : 20px\">立即购买</a>";
            rongqi.InnerHtml += "</li>";
        }

        sql.close();
    }

}
