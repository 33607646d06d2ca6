/*
 * Changes the logged-in user's password. After the userid cookie check, Button1_Click requires all
 * three boxes to be filled and the new password to match the confirmation after trimming. It then
 * calls the gaimima procedure with the user id and the jiami results of the old and new passwords,
 * and shows the procedure's first returned value as the message.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class gaimi : System.Web.UI.Page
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
    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        // This check uses the untrimmed text, so a box holding only spaces passes it and is
        // trimmed to empty later.
        if (TextBox1.Text == "" || TextBox2.Text == "" || TextBox3.Text == "")
        {
            class1.showmessage("所有项目不能为空");
            return;
        }

        if (TextBox2.Text.Trim() !=TextBox3.Text.Trim())
        {
            class1.showmessage("密码和确认密码不符");
            return;
        }

        publicclass.mysql sql = new publicclass.mysql(class1.zhong);
        SqlDataReader dr = null;

        dr = sql.setcommand("[gaimima] '" + Label1.Text.Trim().Replace("'", "''") + "','" + class1.jiami(TextBox1.Text.Trim()).Replace("'", "''") + "','" + class1.jiami(TextBox2.Text.Trim()).Replace("'", "''") + "'");

        // If the procedure returns no row, no message is shown.
        if (dr.Read())
        {
            class1.showmessage(dr.GetValue(0).ToString().Trim());
        }
        sql.close();
    }
}
