/*
 * Web form for sharing a folder with a network the user belongs to, or for withdrawing such a
 * share. The folder id is read from the request on the first load and kept in view state. Refresh
 * fills one list with the user's networks and the other with networks that hold any folder the
 * user owns. table1_next_Click re-checks access, then inserts or deletes a Network_Folder row,
 * refreshes both lists and switches to the result table.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class Network_Share_folder : System.Web.UI.Page
{
    //Network_Share_folder 分享文件夹给网络
    protected RadioButton RadioButton1;
    protected DropDownList DropDownList1;
    protected RadioButton RadioButton2;
    protected DropDownList DropDownList2;
    protected Button table1_next;
    protected HtmlTable table1;
    protected HtmlTable table2;
    protected HtmlForm form1;
    string userid = "";
    publicclass class1 = new publicclass();
    competence cc = new competence();
    private string folder
    {
        // The id is stored in view state because the query string is read only on the first
        // request. Postbacks get it from here, and the value is an empty string when it has not
        // been set.
        get { return (this.ViewState["folder"] == null) ? "" : (string)this.ViewState["folder"]; }
        set { this.ViewState["folder"] = value; }
    }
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

        if (!this.IsPostBack)
        {
            folder = Request["folder"].Trim();
            Refresh();
        }

        if (!cc.folder(userid.Trim(), folder.Trim(), ""))
        {
            return;
        }
    }
    protected void Refresh()
    {
        DropDownList1.Items.Clear();
        DropDownList2.Items.Clear();
        ListItem one = new ListItem();

        publicclass.mysql sql = new publicclass.mysql(class1.zhong);

        System.Data.SqlClient.SqlDataReader get = null;
        get = sql.setcommand("select [Network].[id],[Network].[name] from [Network],[Network_user]  where [Network].[id]=[Network_user].[Networkid] and [Network_user].[userid]='" + userid.Replace("'", "''") + "'");
        while (get.Read())
        {
            one = new ListItem(get.GetValue(1).ToString().Trim(), get.GetValue(0).ToString().Trim());
            DropDownList1.Items.Add(one);
        }
        // An empty list gets a placeholder item with the value "0", so SelectedValue is never an
        // empty string.
        if (DropDownList1.Items.Count == 0)
        {
            one = new ListItem("无可用的网络", "0");
            DropDownList1.Items.Add(one);
        }

        // This lists networks holding any folder owned by the user, not only this folder. A
        // network appears once for each owned folder shared into it.
        get = sql.setcommand("select [Network].[id],[Network].[name] from [Network],[Network_Folder] where [Network].[id]=[Network_Folder].[Network] and [Network_Folder].[folder] in (select [id] from [wenjianjia] where [owner]='" + userid.Trim().Replace("'", "''") + "')");
        while (get.Read())
        {
            one = new ListItem(get.GetValue(1).ToString().Trim(), get.GetValue(0).ToString().Trim());
            DropDownList2.Items.Add(one);
        }
        if (DropDownList2.Items.Count == 0)
        {
            one = new ListItem("无可用的网络", "0");
            DropDownList2.Items.Add(one);
        }
        sql.close();
    }
    protected void table1_next_Click(object sender, EventArgs e)
    {
        // Access is checked again on the click, before any write, using the same empty third
        // argument as in Page_Load.
        if (!cc.folder(userid.Trim(), folder.Trim(), ""))
        {
            return;
        }

        publicclass.mysql sql = new publicclass.mysql(class1.zhong);
        string sqlstr = "";
        if (RadioButton1.Checked)
        {
            // Any exception from the insert is caught and ignored, so the page continues to the
            // result table either way.
            try
            {

                sqlstr = "INSERT INTO [Network_Folder] ([folder],[Network])  values('" + folder.Trim().Replace("'", "''") + "','" + DropDownList1.SelectedValue.Trim().Replace("'", "''") + "')";
                sql.setcommand(sqlstr);
            }
            catch (Exception)
            {
            }
        }
        if (RadioButton2.Checked)
        {

            sqlstr = "delete from [Network_Folder] where [folder]='" + folder.Trim().Replace("'", "''") + "' and [Network]='" + DropDownList2.SelectedValue.Trim().Replace("'", "''") + "'";
            sql.setcommand(sqlstr);
        }
        sql.close();

        // Refreshing after the write makes both lists reflect the insert or delete just made.
        Refresh();
        table1.Visible = false;
        table2.Visible = true;

    }
}
