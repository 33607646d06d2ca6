/*
 * Lists every user id for an administrator. Page_Load applies the administrator check and the
 * no-cache headers. LoadUserList writes one raw HTML row per user, ordered by id, straight into
 * the response. Each row has an icon that passes the id through class1.jiami to f1_s together with
 * user_file.aspx.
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

public partial class UserListPage : System.Web.UI.Page
{
    private publicclass class1 = new publicclass();

    protected void Page_Load(object sender, EventArgs e)
    {

        class1.input_check();
        // A past expiry together with no-cache and no-store keeps browsers from reusing a stored
        // copy.
        Response.Buffer = true;
        Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1);
        Response.Cache.SetExpires(System.DateTime.Now.AddDays(-1));
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
        Response.Cache.SetNoStore();
        publicclass.mycookie mycookie1 = new publicclass.mycookie();
        publicclass.mysql mysql1 = new publicclass.mysql(class1.zhong);
        // Accepts type administrator or administrators. Otherwise the message is written, the
        // connection is closed, and Response.End stops the page.
        if (!mysql1.setcommand("select id from [user] where (type='administrator' or type='administrators') and id='" + SqlText(mycookie1.value("userid")) + "'").HasRows)
        {
            Response.Write("管理员信息不正确");
            mysql1.close();
            Response.End();
        }
        mysql1.close();


    }

    private static string SqlText(string value)
    {
        return (value ?? "").Replace("'", "''");
    }

    protected void LoadUserList()
    {

        publicclass.mysql mysql1 = new publicclass.mysql(class1.zhong);
        SqlDataReader sdr = null;
        sdr = mysql1.setcommand("select id from [user] order by id");
        while (sdr.Read())
        {
            // The id appears raw beside the icon and is encoded only inside the onclick call.
            Response.Write("<tr><td>&nbsp;&nbsp;&nbsp;&nbsp;</td><td><img src=\"images/close.jpg\" alt =\"\" onclick=\"f1_s('" + class1.jiami(sdr.GetValue(0).ToString().Trim()) + "','user_file.aspx')\"/>" + sdr.GetValue(0).ToString().Trim() + "</td></tr>");
        }
        mysql1.close();





    }
}
