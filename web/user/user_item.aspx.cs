/*
 * Lists the user's paid items and lets the user activate one. With a number query value, Page_Load
 * first confirms that a user_item row with that number belongs to the cookie's userid and runs
 * use_item only then. It then redirects to the bare page, so a refresh does not repeat the
 * request. Without number, rf shows the paid items, offering a use link where end is empty and the
 * expiry date otherwise.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class user_user_item : System.Web.UI.Page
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

        if (Request.QueryString["number"] != null)
        {
            string number = Request.QueryString["number"].Replace("'", "''");
            publicclass.mysql sql = new publicclass.mysql(class1.zhong);
            SqlDataReader dr = sql.setcommand("select number from [user_item] where number='" + number + "' and owner='" + Label1.Text.Replace("'", "''") + "'");
            // The ownership result is read into a local before sql is closed and replaced by a new
            // instance for the procedure call.
            bool owned = dr.Read();
            sql.close();
            if (owned)
            {
                sql = new publicclass.mysql(class1.zhong);
                sql.setcommand("[use_item] '" + number + "'");
                sql.close();
            }
            // Redirect ends the request, so rf does not run on the activation path.
            Response.Redirect("user_item.aspx");
        }

        rf();
    }

    protected void rf()
    {
        publicclass.mysql sql = new publicclass.mysql(class1.zhong);
        // fu_dingdan<>'' keeps only orders that the dingdan page has marked as paid.
        SqlDataReader dr = sql.setcommand("select [end],zuoyong,xiaoguo,number from [user_item] where owner='" + Label1.Text.Replace("'", "''") + "' and fu_dingdan<>''");
        
        while (dr.Read())
        {
            rongqi.InnerHtml += "<li>";
            rongqi.InnerHtml += "<img src='../images/item_kuorong.jpg' alt='' /><br />";
            rongqi.InnerHtml += dr.GetValue(1).ToString().Trim();
            rongqi.InnerHtml += dr.GetValue(2).ToString().Trim() + "MB<br />";

            // An empty end means the item has not been activated yet, so it gets a link back to
            // this page carrying its number.
            if (dr.GetValue(0).ToString().Trim() == "")
            {
                rongqi.InnerHtml += "<a href=\"user_item.aspx?number=" + dr.GetValue(3).ToString().Trim()+"\" style=\"Font-size : 20px\">立即使用</a>";
            }
            else
            {
                rongqi.InnerHtml += "到期日：" + dr.GetValue(0).ToString().Trim();
            }
            rongqi.InnerHtml += "</li>";
        }
        sql.close();
    }
}
