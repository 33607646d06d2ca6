/*
 * Lists the rows of [item] as HTML list entries for an administrator, adds rows through the
 * add_item procedure and deletes them through links. Page_Load first requires the userid cookie to
 * belong to a user of type administrator or administrators. It then handles a delete request that
 * carries the session token, and finally rebuilds the list with LoadItems. tianjia_Click validates
 * the form, calls the procedure and rebuilds the list.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class guanli_item : System.Web.UI.Page
{
    publicclass class1 = new publicclass();
    /// <summary>
    /// Doubles single quotes so the value can sit inside a quoted SQL literal; Convert.ToString
    /// gives an empty string for null, so a missing cookie or query value becomes ''.
    /// </summary>
    private static string SqlText(object value)
    {
        return Convert.ToString(value).Replace("'", "''");
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        class1.input_check();
        publicclass.mycookie mycookie = new publicclass.mycookie();
        publicclass.mysql mysql = new publicclass.mysql(class1.zhong);
        if (mysql.setcommand("select id from [user] where (type='administrator' or type='administrators') and id='" + SqlText(mycookie.value("userid")) + "'").HasRows == false)
        {
            Response.Write("管理员信息不正确");
            mysql.close();
            Response.End();
        }
        mysql.close();

        // 删除链接带有本会话的令牌，别的网站发来的请求不能删除
        if (Session["token"] == null)
            Session["token"] = Guid.NewGuid().ToString("N");
        // A request without a token gives null, which never equals the stored string, so a link
        // without the current session's token deletes nothing.
        if (Request.QueryString["caozuo"] == "shanchu" && Request.QueryString["token"] == (string)Session["token"])
        {
            mysql.setcommand("DELETE FROM [item] WHERE number='" + SqlText(Request.QueryString["number"]) + "'");
            mysql.close();
            // Redirect ends the request here, so a reload of the page does not resend the delete
            // query.
            Response.Redirect("item.aspx");
        }

        LoadItems();
    }
    protected void tianjia_Click(object sender, EventArgs e)
    {
        if (name.Text.Trim() == "" || UsageList.Text.Trim() == "" || EffectBox.Text.Trim() == "" || jiage.Text.Trim() == "" || ValidityBox.Text.Trim() == "")
        {
            class1.showmessage("所有项目不能为空");
            return;
        }

        try
        {

            // The results are discarded; the parses only reject text such as "1.5", "abc" or
            // numbers beyond int range before the query is built.
            int.Parse(EffectBox.Text.Trim());
            int.Parse(jiage.Text.Trim());
            int.Parse(ValidityBox.Text.Trim());
        }
        catch (Exception)
        {
            class1.showmessage("效果，价格，有效期，必须是数字");
            return;
        }


        publicclass.mysql mysql = new publicclass.mysql(class1.zhong);
        SqlDataReader dr = null;
        // The jiage and ValidityBox values go in unquoted, relying on the parses above; the
        // message appears only if the procedure returns a row.
        dr = mysql.setcommand("[add_item] '" + SqlText(name.Text.Trim()) + "','" + SqlText(UsageList.Text.Trim()) + "','" + SqlText(EffectBox.Text.Trim()) + "'," + jiage.Text.Trim() + "," + ValidityBox.Text.Trim());
        if (dr.Read())
        {
            class1.showmessage("添加成功");
        }
        mysql.close();
        LoadItems();
    }
    protected void LoadItems()
    {
        // Page_Load has already run LoadItems on an add postback, so clearing first keeps the +=
        // below from listing every item twice.
        rongqi.InnerHtml = "";
        publicclass.mysql mysql = new publicclass.mysql(class1.zhong);

        SqlDataReader dr = null;
        dr = mysql.setcommand("select * from [item]");
        while (dr.Read())
        {
            rongqi.InnerHtml += "<li>";
            rongqi.InnerHtml += "<img src='../images/item_kuorong.jpg' alt='' /><br />";
            // Columns are read by position: 0 is the number used by the delete link, 2 and 3 run
            // together with MB appended, 4 follows 价格 and 5 follows 有效期, e.g. 50 and 30 render as
            // 价格:50元|有效期:30天.
            rongqi.InnerHtml += dr.GetValue(1).ToString().Trim() + "<br />";
            rongqi.InnerHtml += dr.GetValue(2).ToString().Trim();
            rongqi.InnerHtml += dr.GetValue(3).ToString().Trim() + "MB<br />";
            rongqi.InnerHtml += "价格:" + dr.GetValue(4).ToString().Trim() + "元|";
            rongqi.InnerHtml += "有效期:" + dr.GetValue(5).ToString().Trim() + "天<br />";
            rongqi.InnerHtml += "<a href=\"item.aspx?caozuo=shanchu&number=" + dr.GetValue(0).ToString().Trim() + "&token=" + Session["token"] + "\">删除</a>";
            rongqi.InnerHtml += "</li>";
        }
        mysql.close();
    }
}
