/*
 * Web form for managing one network. The id is the request's "folder" value without its first
 * character, kept in view state. On the first load, the owner sees the rename, password and close
 * options, while other users see only the exit option, already selected. Each option opens one of
 * the HtmlTables through view, which reads the target id from a control's ToolTip. Rename,
 * password and close are guarded by cc.Network and limited to rows owned by the user, and exit
 * deletes the user's own membership row.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class Network_set_Network : System.Web.UI.Page
{
    //Network_set_Network 管理局域网状态
    protected RadioButton RadioButton1;
    protected RadioButton RadioButton2;
    protected RadioButton RadioButton3;
    protected RadioButton RadioButton4;
    protected Button table1_next;
    protected HtmlTable table1;
    protected TextBox Networkname;
    protected Button rename_back;
    protected Button rename_next;
    protected HtmlTable rename;
    protected Label rename1_tishi;
    protected HtmlTable rename1;
    protected RadioButton RadioButton5;
    protected RadioButton RadioButton6;
    protected TextBox TextBox1;
    protected TextBox TextBox2;
    protected Button password_back;
    protected Button password_next;
    protected HtmlTable password;
    protected Label Label1;
    protected HtmlTable password1;
    protected Button Button3;
    protected Button Button4;
    protected HtmlTable close_Network;
    protected Label Label3;
    protected HtmlTable close_Network1;
    protected Button Button6;
    protected Button Button7;
    protected HtmlTable exit_Network;
    protected Label Label4;
    protected HtmlTable exit_Network1;
    protected HtmlForm form1;
    string userid = "";
    publicclass class1 = new publicclass();
    competence cc = new competence();
    private string NetworkID
    {
        // The value lives in view state so postbacks keep the id, which is read from the request
        // only on the first load.
        get { return (this.ViewState["NetworkID"] == null) ? "" : (string)this.ViewState["NetworkID"]; }
        set { this.ViewState["NetworkID"] = value; }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        //rename,password,close_Network,exit_Network
        class1.input_check();
        publicclass.mycookie cookie = new publicclass.mycookie();
        System.Data.SqlClient.SqlDataReader get = null;
        
         publicclass.mysql sql = new publicclass.mysql(class1.zhong);
        userid = cookie.value("userid");
        if (userid == "")
        {
            Response.Clear();
            Response.Write("用户信息不正确，可能要得新登陆");
            Response.End();
        }
        if(!this.IsPostBack)
        {
            NetworkID = Request["folder"].Trim();
            // Drops the prefix character, so "N7" becomes "7".
            NetworkID = NetworkID.Substring(1);

            get = sql.setcommand("select [name],[owner],[password] from [Network] where id='" + NetworkID.Replace("'", "''") + "'");
            if(get.Read())
            {
                // Owner and user id are compared after trimming. A non-owner gets only
                // RadioButton4, already checked, while the owner gets RadioButton1 to
                // RadioButton3.
                if(get.GetValue(1).ToString().Trim()!=userid.Trim())
                {
                    RadioButton4.Visible = true;
                    RadioButton4.Checked = true;
                }
                else
                {
                    RadioButton1.Visible = true;
                    RadioButton2.Visible = true;
                    RadioButton3.Visible = true;
                    RadioButton1.Visible = true;
                }
                // Prefills the rename box with the current name, whether or not the user is the
                // owner.
                Networkname.Text = get.GetValue(0).ToString().Trim();

            }
            sql.close();
        }
    }
    protected void view(string id)
    {
        table1.Visible = false;
        rename.Visible = false;
        rename1.Visible = false;
        password.Visible = false;
        password1.Visible = false;
        close_Network.Visible = false;
        close_Network1.Visible = false;
        exit_Network.Visible = false;
        exit_Network1.Visible = false;
        // Every panel is hidden before the named one is shown. An id that FindControl does not
        // find gives null, and setting Visible on it throws.
        HtmlTable table = (HtmlTable)this.FindControl(id);
        table.Visible = true;

    }
    protected void button_Click(object sender, EventArgs e)
    {
        
        
        // Shared click handler: each button stores the id of its target table in ToolTip.
        view(((System.Web.UI.WebControls.Button)sender).ToolTip);
       


    }
    protected void rename_next_Click(object sender, EventArgs e)
    {
        if(!cc.Network(userid.Trim(),NetworkID.Trim()))
        {
            return;
        }


        ///重命名
        publicclass.mysql sql = new publicclass.mysql(class1.zhong);
        // The where clause also requires the owner to match, so for any other user the update
        // changes no row.
        string sqlstr = "update [Network] set [name]='" + Networkname.Text.Trim().Replace("'", "''") + "' where [id]='" + NetworkID.Trim().Replace("'", "''") + "' and [owner]='" + userid.Trim().Replace("'", "''") + "'";
        sql.setcommand(sqlstr);
        sql.close();
        view("rename1");
    }
    protected void table1_next_Click(object sender, EventArgs e)
    {
        // The checks are independent, and the ToolTip of the checked radio button names the panel
        // to open.
        if (RadioButton1.Checked)
        {
            view(RadioButton1.ToolTip);
        }
        if (RadioButton2.Checked)
        {
            view(RadioButton2.ToolTip);
        }
        if (RadioButton3.Checked)
        {
            view(RadioButton3.ToolTip);
        }
        if (RadioButton4.Checked)
        {
            view(RadioButton4.ToolTip);
        }


    }
    protected void password_next_Click(object sender, EventArgs e)
    {
        string password="";
        // The password is set only when RadioButton6 is checked. Otherwise the stored value
        // becomes class1.jiami of an empty string.
        if (RadioButton6.Checked)
        {
            if (TextBox1.Text.Trim() != TextBox2.Text.Trim())
            {
                // On a mismatch, a message is shown and nothing is written.
                class1.showmessage("密码和确认密码不符");
                return;
            }
            password = TextBox1.Text.Trim();
        }
        if (!cc.Network(userid.Trim(), NetworkID.Trim()))
        {
            return;
        }
        publicclass.mysql sql = new publicclass.mysql(class1.zhong);
        string sqlstr = "update [Network] set [password]='" + class1.jiami(password).Replace("'", "''") + "' where [id]='" + NetworkID.Trim().Replace("'", "''") + "' and [owner]='" + userid.Trim().Replace("'", "''") + "'";
        sql.setcommand(sqlstr);
        sql.close();
        view("password1");
    }
    protected void Button4_Click(object sender, EventArgs e)
    {
        if(!cc.Network(userid.Trim(),NetworkID.Trim()))
        {
            return;
        }
        publicclass.mysql sql = new publicclass.mysql(class1.zhong);
        // The row is deleted only when the user owns it. This statement does not touch
        // Network_user or Network_Folder rows.
        string sqlstr = "delete from [Network] where [id]='" + NetworkID.Trim().Replace("'", "''") + "' and [owner]='" + userid.Trim().Replace("'", "''") + "'";
        sql.setcommand(sqlstr);
        sql.close();
        view("close_Network1");
    }
    protected void Button7_Click(object sender, EventArgs e)
    {
        publicclass.mysql sql = new publicclass.mysql(class1.zhong);
       
        // Removes only this user's membership row for the network. No access check runs first.
        string sqlstr = "delete from [Network_user] where [Networkid]='" + NetworkID.Trim().Replace("'", "''") + "' and [userid]='" + userid.Trim().Replace("'", "''") + "'";
        sql.setcommand(sqlstr);
        sql.close();
        view("exit_Network1");



    }
}
