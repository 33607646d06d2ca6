/*
 * Administrator sign-in with a first-run path. On first load, if no user of type administrators
 * exists, the login panel is hidden and a registration panel is shown. Button1 checks the
 * verification code, then the id, the jiami form of the password and an admin type. On success it
 * stores the id in the userid cookie that the other admin pages check. zhuce_zhuce_Click registers
 * a new administrators account, and Button2 raises an existing user to that type. Both treat a
 * null return from userclass as success and otherwise show the returned text.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class guanli_login : System.Web.UI.Page
{
    publicclass class1 = new publicclass();
    private static string SqlText(object value)
    {
        return Convert.ToString(value).Replace("'", "''");
    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        publicclass.mysql mysql = new publicclass.mysql(class1.zhong);
        publicclass.mycookie mycookie = new publicclass.mycookie();

        // The code is compared before any query runs, so a wrong code never reaches the password
        // check.
        if (CheckNumber.Text.Trim() != class1.jiaoyanma())
        {
            class1.showmessage("校验码不符");
            return;
        }


        if (mysql.setcommand("select id from [user] where id='" + SqlText(uid.Text) + "' and password='" + SqlText(class1.jiami(PasswordBox.Text)) + "' and (type='administrators' or type='administrator')").HasRows == true)
        {

            mycookie.addcookie("userid", uid.Text);
            Label1.Text = "登录成功";
            denglu.Visible = false;
            mysql.close();
        }
        else
        {      
          class1.showmessage("登录不成功，可能是用户名帐号，密码错误，或用户无管理权限");
          mysql.close();
        }




    }
    protected void Page_Load(object sender, EventArgs e)
    {
        class1.input_check();
        // Past expiry plus no-cache and no-store keep browsers and proxies from reusing this page.
        Response.Buffer = true;
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1);
        Response.Cache.SetExpires(DateTime.Now.AddDays(-1));
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
        Response.Cache.SetNoStore();


        if (!Page.IsPostBack)
        {


            publicclass.mysql mysql = new publicclass.mysql(class1.zhong);
            SqlDataReader dr = null;
            // Only the type administrators counts here; a site whose admins are all of type
            // administrator still shows the registration panel.
            dr = mysql.setcommand("select id from [user] where type='administrators'"); 
            if (dr.Read() == false)
            {
                denglu.Visible = false;
                zhuce.Visible = true;
            }
            mysql.close();
            
        }

    }
    protected void zhuce_zhuce_Click(object sender, EventArgs e)
    {
        if (zhuce_userid.Text == "" || zhuce_password.Text == "" || zhuce_email.Text == "")
        {
            class1.showmessage("所有项目均不能为空");
            return;
        }
        // zhuce_password1 needs no empty check, since it must equal the password, which is already
        // non-empty.
        if (zhuce_password.Text !=zhuce_password1.Text)
        {
            class1.showmessage("密码和确认密码必须相同");
            return;
        }

        userclass userclass = new userclass();

        String canshu = userclass.Registered(zhuce_userid.Text, zhuce_password.Text, "administrators", zhuce_email.Text, true);
        if (canshu == null)
        {
            Label1.Text = "已注册新帐号:" + zhuce_userid.Text + ",该帐号已有了顶级权限,并自动登录";
            zhuce.Visible = false;
        }
        else
        {
            class1.showmessage(canshu);
        }

    }
    protected void Button2_Click(object sender, EventArgs e)
    {
        // Any value containing a space is rejected and cleared; other characters pass through to
        // Update_usertype.
        if (TextBox1.Text.Trim().IndexOf(" ") >= 0)
        {
            class1.showmessage("您所输入的条件可能存在注入隐患，操作取消");
            TextBox1.Text = "";
            return;
        }

        userclass userclass = new userclass();
        String canshu = userclass.Update_usertype(TextBox1.Text, "administrators");
        if (canshu == null)
        {
            publicclass.mycookie mycookie = new publicclass.mycookie();
            mycookie.addcookie("userid", TextBox1.Text);
            Label1.Text = "授权成功，" + TextBox1.Text + "已有了顶级权限,已自动登录" ;
            zhuce.Visible = false;
        }
        else
        {
            class1.showmessage(canshu);
        }
    }
}
