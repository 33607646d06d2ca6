/*
 * Web form for joining an existing network in three steps, each shown in its own table. Button1
 * looks up the entered id and describes the network and its owner. Button3 sends the id and
 * password to the Enter_Network procedure and shows that procedure's first column as the outcome.
 * all_hide hides the three tables before each step shows its own, and Button2 and Button4 step
 * back to the first and second tables. Page_Load ends any request that has no user id cookie.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class Network_Enter_Network : System.Web.UI.Page
{
    protected TextBox NetworkID;
    protected Button Button1;
    protected HtmlTable table1;
    protected Label Label1;
    protected TextBox Networkpasswork;
    protected HtmlTableCell table2_tr1;
    protected Button Button2;
    protected Button Button3;
    protected HtmlTable table2;
    protected Label Label2;
    protected Button Button4;
    protected HtmlTable table3;
    protected HtmlForm form1;
    publicclass class1 = new publicclass();
    public string userid = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        class1.input_check();
        publicclass.mycookie cookie = new publicclass.mycookie();
        userid = cookie.value("userid");
        if (userid == "")
        {
            Response.Clear();
            Response.Write("用户信息不正确，可能要得新登陆");
            Response.End();
        }
    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        publicclass.mysql sql = new publicclass.mysql(class1.zhong);
        // The owner and name are HTML-encoded before they are put into the label text.
        System.Data.SqlClient.SqlDataReader get = sql.setcommand("select [name],[owner],[password] from [Network] where [id]='" + NetworkID.Text.Trim().Replace("'", "''") + "'");
        if (get.Read())
        {
            Label1.Text = "您想要加入由" + HttpUtility.HtmlEncode(get.GetValue(1).ToString().Trim()) + "创建的" + HttpUtility.HtmlEncode(get.GetValue(0).ToString().Trim());
            // A non-empty stored password makes the password cell visible. Otherwise the cell
            // keeps whatever visibility the markup gives it.
            if (get.GetValue(2).ToString().Trim() != "")
            {
                table2_tr1.Visible = true;
            }
        }
        else
        {
            Label1.Text = "无法查到此网络号对应的网络信息";
        }
        sql.close();
        // The second table is shown even when no row matched, so the user sees the not-found text
        // there.
        all_hide();
        table2.Visible = true;
    }
    protected void all_hide()
    {
        table1.Visible = false;
        table2.Visible = false;
        table3.Visible = false;
    }
    protected void Button2_Click(object sender, EventArgs e)
    {
        all_hide();
        table1.Visible = true;
    }
    protected void Button4_Click(object sender, EventArgs e)
    {
        all_hide();
        table2.Visible = true;
    }

    protected void Button3_Click(object sender, EventArgs e)
    {
        publicclass.mysql sql = new publicclass.mysql(class1.zhong);
        // The password goes through class1.jiami, as on the create page, so the procedure can
        // compare it with the stored value. All values have their quotes doubled.
        System.Data.SqlClient.SqlDataReader get = sql.setcommand("[Enter_Network] '" + NetworkID.Text.Trim().Replace("'", "''") + "','" + userid.Trim().Replace("'", "''") + "','" + class1.jiami(Networkpasswork.Text.Trim()).Replace("'", "''") + "'");
        if (get.Read())
        {
            // If the procedure returns no row, Label2 keeps its previous text, but the result
            // table is still shown.
            Label2.Text = get.GetValue(0).ToString().Trim();
        }
        sql.close();
        all_hide();
        table3.Visible = true;
    }
}
