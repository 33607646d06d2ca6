/*
 * Manages administrator accounts and is open only to users whose type is administrators. The first
 * request stores the caller's userid in guanli_id and fills DropDownList1 with every account of
 * type administrator. zhuce_zhuce_Click registers a new administrator, Button2_Click promotes the
 * user named in TextBox1, and jiechu_Click clears the type of the account picked in the list. Each
 * of these passes the work to userclass and then refills the list.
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

public partial class guanli_guanliyuan : System.Web.UI.Page
{
    private publicclass class1 = new publicclass();

    protected void Page_Load(object sender, EventArgs e)
    {
        class1.input_check();

        Response.Buffer = true;
        Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1);
        Response.Cache.SetExpires(System.DateTime.Now.AddDays(-1));
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
        Response.Cache.SetNoStore();
        publicclass.mycookie mycookie1 = new publicclass.mycookie();
        publicclass.mysql mysql1 = new publicclass.mysql(class1.zhong);
        // This check is stricter than on the other admin pages: type administrator alone is
        // refused here.
        if (!mysql1.setcommand("select id from [user] where type='administrators' and id='" + SqlText(mycookie1.value("userid")) + "'").HasRows)
        {
            Response.Write("管理员信息不正确");
            mysql1.close();
            Response.End();
        }
        mysql1.close();


        if (!this.IsPostBack)
        {
            // The caller's id is saved so that Button2_Click can refuse to change the caller's own
            // account.
            guanli_id = mycookie1.value("userid");
            LoadAdminDropDown();
        }


    }
    private static string SqlText(string value)
    {
        return (value ?? "").Replace("'", "''");
    }
    public string guanli_id
    {
        get
        {
            if (ViewState["guanli_id"] == null) return "";
            else return (string)ViewState["guanli_id"];

        }
        set { ViewState["guanli_id"] = value; }
    }
    protected void zhuce_zhuce_Click(object sender, EventArgs e)
    {
        // The fields are compared as raw text, so a field containing only spaces passes this
        // check.
        if (zhuce_userid.Text == "" || zhuce_password.Text == "" || zhuce_email.Text == "")
        {
            class1.showmessage("所有项目均不能为空");
            return;
        }
        if (zhuce_password.Text != zhuce_password1.Text)
        {
            class1.showmessage("密码和确认密码必须相同");
            return;
        }
        userclass userclass1 = new userclass();
        // A null return means success. Any other string is the message to show.
        string s = userclass1.Registered(zhuce_userid.Text, zhuce_password.Text, "administrator", zhuce_email.Text, false);
        if (s == null)
        {
            class1.showmessage("注册并授权成功");
        }
        else
        {
            class1.showmessage(s);
        }
        LoadAdminDropDown();
    }

    protected void Button2_Click(object sender, EventArgs e)
    {
        // The comparison uses the untrimmed text, so a trailing space makes the name differ from
        // guanli_id.
        if (TextBox1.Text == guanli_id)
        {
            class1.showmessage("顶级帐号不能变为一般管理帐号");
            return;
        }

        // Rejects any space left inside the text after trimming, and clears the box.
        if (TextBox1.Text.Trim().IndexOf(" ") >= 0)
        {
            class1.showmessage("您所输入的条件可能存在注入隐患，操作取消");
            TextBox1.Text = "";
            return;

        }
        if (TextBox1.Text.Trim().IndexOf(" ") >= 0)
        {
            class1.showmessage("您所输入的条件可能存在注入隐患，操作取消");
            TextBox1.Text = "";
            return;

        }
      userclass userclass1 = new userclass();
    // Sets the named user's type to administrator, which makes that user appear in DropDownList1
    // after the refresh.
    string s= userclass1.Update_usertype(TextBox1.Text, "administrator");
    if (s == null) {
        class1.showmessage("授权成功，" + TextBox1.Text + "已有了管理权限");
    }
    else { class1.showmessage(s); }
    LoadAdminDropDown();
    }
    protected void LoadAdminDropDown()
    {

        publicclass.mysql mysql1 = new publicclass.mysql(class1.zhong);
        SqlDataReader sdr1 = null;
         ListItem item1 = null;
        

        // Only type administrator is listed, so administrators accounts, including the caller,
        // never appear here and cannot be demoted from this list.
        sdr1 = mysql1.setcommand("select id from [user] where type='administrator'");
        DropDownList1.Items.Clear();
        item1 = new ListItem("请选择用户", "");
        DropDownList1.Items.Add(item1);
        while (sdr1.Read())
        {
            // The item shows the raw id but stores it through class1.jiami, and jiechu_Click turns
            // it back with class1.jiemi.
            item1 = new ListItem(sdr1.GetValue(0).ToString().Trim(), class1.jiami(sdr1.GetValue(0).ToString().Trim()));
            DropDownList1.Items.Add(item1);
        }
        mysql1.close();
    }
    
    protected void jiechu_Click(object sender, EventArgs e)
    {
        userclass userclass1 = new userclass();
        // Passing an empty type clears the account's administrator type, which drops it from the
        // list on refresh.
        string s = userclass1.Update_usertype(class1.jiemi(DropDownList1.SelectedValue), "");
        if (s == null) { class1.showmessage("解除权限成功"); }
        else { class1.showmessage(s); }
        LoadAdminDropDown();

    }
}
