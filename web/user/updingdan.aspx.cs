/*
 * Adds a copy of the item with the given number to user_item, owned by the user named in the
 * userid cookie, then sends the browser to dingdan.aspx. An empty userid ends the response before
 * the insert runs.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Data.SqlClient;

public partial class user_updingdan : System.Web.UI.Page
{
    publicclass class1 = new publicclass();
    publicclass.mycookie myc1 = new publicclass.mycookie();

    protected void Page_Load(object sender, EventArgs e)
    {
        class1.input_check();

        string userid = myc1.value("userid").Trim();
        if (userid == "")
        {
            Response.Clear();
            Response.Write("用户信息不正确，可能要得新登陆");
            Response.End();
        }

        publicclass.mysql sql = new publicclass.mysql(class1.zhong);
        // If the number matches no item, nothing is inserted and the redirect still happens.
        sql.setcommand("insert into [user_item] (owner,zuoyong,xiaoguo,youxiaoqi) select @owner,zuoyong,xiaoguo,youxiaoqi from [item] where number=@number",
            new SqlParameter("@owner", userid), new SqlParameter("@number", Request.QueryString["number"] ?? ""));
        sql.close();
        Response.Redirect("dingdan.aspx");
    }
}
