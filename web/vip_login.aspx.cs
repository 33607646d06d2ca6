/*
 * Handles login, registration and password recovery, each starting with the same check. Every
 * click compares CheckNumber with Helpers.jiaoyanma() and stops with a message on a mismatch.
 * Login and registration then check the required fields and call userclass. They redirect to
 * vip-up.aspx when it returns null and otherwise show the returned text.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class vip_login : System.Web.UI.Page
{
    public publicclass Helpers = new publicclass();
    protected void Button7_Click(object sender, EventArgs e)
    {
        
        publicclass.mycookie cookie = new publicclass.mycookie();
        if (CheckNumber.Text.Trim() != Helpers.jiaoyanma())
        {
            Helpers.showmessage("校验码不符");
            return;
        }
        // The empty check uses untrimmed text, so input made only of spaces passes; Login then
        // receives the trimmed values.
        if (username.Text == "" || password.Text == "")
        {
            Helpers.showmessage("密码和帐号不能为空");
            return;
        }
        userclass user = new userclass();
        string err = user.Login(username.Text.Trim(), password.Text.Trim());
        if (err == null)
        {
            HttpContext.Current.Response.Redirect("vip-up.aspx");
            return;
        }
        Helpers.showmessage(err);
    }
    protected void zhuce_zhuce_Click(object sender, EventArgs e)
    {
        publicclass.mycookie cookie = new publicclass.mycookie();
        if (CheckNumber.Text.Trim() != Helpers.jiaoyanma())
        {
            Helpers.showmessage("校验码不符");
            return;
        }
        if (zhuce_userid.Text == "" || zhuce_password.Text == "" || zhuce_email.Text == "")
        {
            Helpers.showmessage("所有项目均不能为空");
            return;
        }
        // Confirmation is compared exactly, and Registered gets the untrimmed values.
        if (zhuce_password.Text != zhuce_password1.Text)
        {
            Helpers.showmessage("密码和确认密码必须相同");
            return;
        }
        userclass user = new userclass();
        string err = user.Registered(zhuce_userid.Text, zhuce_password.Text, "", zhuce_email.Text, true);
        if (err == null)
        {
            HttpContext.Current.Response.Redirect("vip-up.aspx");
            return;
        }
        Helpers.showmessage(err);
    }
    protected void Button2_Click(object sender, EventArgs e)
    {
        publicclass.mycookie cookie = new publicclass.mycookie();
        if (CheckNumber.Text.Trim() != Helpers.jiaoyanma())
        {
            Helpers.showmessage("校验码不符");
            return;
        }
        userclass user = new userclass();
        // No empty-field check here; the message shown is whatever RetrievePassword returns.
        Helpers.showmessage(user.RetrievePassword(TextBox1.Text, DropDownList1.SelectedValue));
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        Helpers.input_check();

        banbeng.Text = Helpers.banbeng();
    }
}
