/*
 * Manages [kefu] rows, each a number paired with the type chosen in DropDownList1, for an
 * administrator verified from the userid cookie. DropDownList2 lists the numbers of the chosen
 * type. It is refilled on first load, on each type change and after every add or delete. Button1
 * adds or deletes depending on which radio button is checked.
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

public partial class guanli_kefu1 : System.Web.UI.Page
{
    publicclass class1 = new publicclass();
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
        // Filling only on first load keeps the posted-back DropDownList2 selection available for
        // Button1's delete.
        if (!Page.IsPostBack) LoadKefuNumbers();
    }

    protected void LoadKefuNumbers()
    {
        Label1.Text = DropDownList1.SelectedValue;
        publicclass.mysql mysql = new publicclass.mysql(class1.zhong);
        SqlDataReader dr = null;
        dr = mysql.setcommand("select number from [kefu] where type='" + SqlText(DropDownList1.SelectedValue.Trim()) + "'");
        DropDownList2.Items.Clear();
        ListItem i = new ListItem();
        while (dr.Read())
        {
            i = new ListItem(dr.GetValue(0).ToString().Trim(), dr.GetValue(0).ToString().Trim());
            DropDownList2.Items.Add(i);
        }
        mysql.close();
        // Each refill resets the mode to adding, so a delete has to be chosen again every time.
        RadioButton1.Checked = true;
        RadioButton2.Checked = false;
    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        publicclass.mysql mysql = new publicclass.mysql(class1.zhong);
        SqlDataReader dr = null;
        if (RadioButton1.Checked)
        {



            if (TextBox1.Text == "")
            {
                class1.showmessage(DropDownList1.Text + "不能为空");
                return;
            }
            // Duplicates are judged by number and type together, so the same number under another
            // type is allowed.
            dr = mysql.setcommand("select * from [kefu] where number='" + SqlText(TextBox1.Text.Trim()) + "' and type='" + SqlText(DropDownList1.SelectedValue.Trim()) + "'");
            if (dr.Read())
            {
                class1.showmessage("此客服已存在");
                mysql.close();
                return;
            }
            // DropDownList1.Text returns the selected value, so this stores the same type the
            // duplicate check used.
            mysql.setcommand("insert into [kefu] (number,type) values('" + SqlText(TextBox1.Text.Trim()) + "','" + SqlText(DropDownList1.Text.Trim()) + "')");
            mysql.close();
            LoadKefuNumbers();
            class1.showmessage("添加成功");
        }

        // This is not an else: after an add, LoadKefuNumbers has already unchecked RadioButton2,
        // so this block is skipped.
        if (RadioButton2.Checked)
        {
            // With no numbers listed, SelectedValue is empty and the delete matches number ''.
            mysql.setcommand("DELETE FROM [kefu] WHERE number='" + SqlText(DropDownList2.SelectedValue.Trim()) + "' and type='" + SqlText(DropDownList1.SelectedValue.Trim()) + "'");
            mysql.close();
            LoadKefuNumbers();
            class1.showmessage("删除成功");
           
        }
    }
    protected void DropDownList1_SelectedIndexChanged(object sender, EventArgs e)
    {
        LoadKefuNumbers();
    }
}
