/*
 * Rejects the user page when the userid cookie value is empty and provides kefu, which returns the
 * kefu table as HTML with numbers grouped under their type.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
public partial class user_user : System.Web.UI.Page
{
    publicclass class1 = new publicclass();

    protected void Page_Load(object sender, EventArgs e)
    {
        class1.input_check();
        publicclass.mycookie mycookie1 = new publicclass.mycookie();
        userid.Text = mycookie1.value("userid");


        if (userid.Text == "")
        {
            Response.Clear();
            Response.Write("用户信息不正确，可能要得新登陆");
            Response.End();
        }
    }

    //客服信息
    protected String kefu()
    {
        // r collects the output and r1 holds the previous row's type, so a heading is written only
        // when the type changes; with rows ordered by type A, A, B it gives "A:", two entries,
        // "B:", one entry.
        string r = "";
        string r1 = "";
        SqlDataReader dr=null;
        publicclass.mysql sql = new publicclass.mysql(class1.zhong);
        dr = sql.setcommand("select number,type from [kefu] order by type");

        while (dr.Read())
        {
            if (dr.GetValue(1).ToString().Trim() != r1)
            {
                r = r + dr.GetValue(1).ToString().Trim() + ":<br />";
            }
            r1 = dr.GetValue(1).ToString().Trim();
            r = r + "&nbsp;&nbsp; &nbsp;&nbsp;" + dr.GetValue(0).ToString().Trim() + "<br />";
        }
        sql.close();
        return r;
    }
}
