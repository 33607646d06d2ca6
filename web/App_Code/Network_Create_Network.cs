/*
 * Web form that lets the signed-in user create a network. On every request, Page_Load shows or
 * hides the two password rows according to the checkbox and ends the response if no user id cookie
 * is present. On submit, Button1_Click checks the name and the password confirmation, then calls
 * the Create_Network procedure. A first column of "ok" hides the entry table and shows the row's
 * second column in the result table. Any other first-column value is shown as an error under the
 * name field.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class Network_Create_Network : System.Web.UI.Page
{//Network_Create_Network 创建局域网
    protected TextBox Network_name;
    protected Label Label2;
    protected HtmlTableCell td1;
    protected CheckBox CheckBox1;
    protected TextBox password1;
    protected HtmlTableRow tr1;
    protected TextBox password2;
    protected Label Label3;
    protected HtmlTableCell td2;
    protected HtmlTableRow tr2;
    protected Button Button1;
    protected HtmlTable table1;
    protected Label Label1;
    protected HtmlTable table2;
    protected HtmlForm form1;
    string userid = "";
    publicclass class1 = new publicclass();
    protected void Page_Load(object sender, EventArgs e)
    {
        class1.input_check();

        // This runs on postbacks too, so the rows always follow the current checkbox state.
        // Clearing each style first drops the earlier display value before the new one is added.
        if (CheckBox1.Checked) 
        {
            tr1.Style.Clear();
            tr2.Style.Clear();
            tr1.Style.Add("display", "block");
            tr2.Style.Add("display", "block");
        }
        else
        {
            tr1.Style.Clear();
            tr2.Style.Clear();
            tr1.Style.Add("display", "none");
            tr2.Style.Add("display", "none");
            
        }

        publicclass.mycookie cookie = new publicclass.mycookie();
        userid = cookie.value("userid");
        // An empty id writes a plain message and calls Response.End, which stops the page before
        // any button handler runs.
        if (userid == "")
        {
            Response.Clear();
            Response.Write("用户信息不正确，可能要得新登陆");
            Response.End();
        }
    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        // Both error labels and both cell styles are reset at the start of each click, so only the
        // failure from this attempt stays highlighted.
        Label2.Visible = false;
        Label3.Visible = false;
        td1.Style.Clear();
        td2.Style.Clear();
        if(Network_name.Text.Trim()=="")//名称
        {
            td1.Style.Add("border-right", "#ff0066 thin solid");
            td1.Style.Add("border-top", "#ff0066 thin solid");
            td1.Style.Add("border-left", "#ff0066 thin solid");
            td1.Style.Add("border-bottom", "#ff0066 thin solid");
            Label2.Visible = true;
            Label2.Text = "局域网名不能为空";
            return;
        }
        // The values are compared after trimming, so two empty boxes pass. In that case the
        // procedure receives class1.jiami of an empty string.
        if (password1.Text.Trim() != password2.Text.Trim())//确认密码
        {
            td2.Style.Add("border-right", "#ff0066 thin solid");
            td2.Style.Add("border-top", "#ff0066 thin solid");
            td2.Style.Add("border-left", "#ff0066 thin solid");
            td2.Style.Add("border-bottom", "#ff0066 thin solid");
            Label3.Visible = true;
            return;
        }
        publicclass.mysql sql = new publicclass.mysql(class1.zhong);
       
       // Every argument has its single quotes doubled so it stays inside its T-SQL string literal.
       // The password is sent only after passing through class1.jiami.
       System.Data.SqlClient.SqlDataReader get = sql.setcommand("[Create_Network] '" + Network_name.Text.Trim().Replace("'", "''") + "','" + userid.Trim().Replace("'", "''") + "','" + class1.jiami(password1.Text.Trim()).Replace("'", "''") + "'");
       if(get.Read())
       {
           // Anything other than "ok" in the first column is shown as is in Label2, with the name
           // cell outlined. If the procedure returns no row, the page is left unchanged.
           if(get.GetValue(0).ToString().Trim()!="ok")
           {
               td1.Style.Add("border-right", "#ff0066 thin solid");
               td1.Style.Add("border-top", "#ff0066 thin solid");
               td1.Style.Add("border-left", "#ff0066 thin solid");
               td1.Style.Add("border-bottom", "#ff0066 thin solid");
               Label2.Visible = true;
                Label2.Text = get.GetValue(0).ToString().Trim();
           }
           else
           {
               // On success the entry table is swapped for the result table, and Label1 shows the
               // second column of the procedure's row.
               table2.Visible = true;
              table1.Visible = false;
              Label1.Text = get.GetValue(1).ToString().Trim();
           }
       }
        sql.close();

    }
}
