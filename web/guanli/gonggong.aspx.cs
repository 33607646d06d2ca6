/*
 * Shows the files matching a condition q, with their total count and size, and lets an
 * administrator delete them. After the administrator check, the first request reads q from the
 * query string through class1.jiemi and keeps it in view state. LoadFileList passes q to the
 * guanli_gonggong procedure, whose first result set fills Label1 and whose second fills Table1.
 * Button4_Click deletes one file and its record, then reloads the list with the q kept in view
 * state.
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

public partial class gonggong : System.Web.UI.Page
{
    private  publicclass class1 = new publicclass();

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
        if (!mysql1.setcommand("select id from [user] where (type='administrator' or type='administrators') and id='" + SqlText(mycookie1.value("userid")) + "'").HasRows)
        {
            Response.Write("管理员信息不正确");
            mysql1.close();
            Response.End();
        }
        mysql1.close();


        // Only the first request reads the query string. Postbacks keep q from view state and
        // reload the list only through Button4_Click.
        if (!this.IsPostBack)
        {

            q = class1.jiemi(Request["q"]);
            LoadFileList();
        }


    }
    private static string SqlText(string value)
    {
        return (value ?? "").Replace("'", "''");
    }
    /// <summary>
    /// Stored in view state so the filter survives postbacks. Returns an empty string when nothing
    /// has been stored.
    /// </summary>
    private string q
    {
        get
        {
            if (ViewState["q"] == null) return "";
            else return (string)ViewState["q"];

        }
        set { ViewState["q"] = value; }
    }
    protected void LoadFileList()
    {

        publicclass.mysql mysql1 = new publicclass.mysql(class1.zhong);
        SqlDataReader sdr = null;

        sdr = mysql1.setcommand("EXEC [guanli_gonggong] '" + SqlText(q) + "'");
        // In the first result set, column 0 is the file count and column 1 the size in MB. If that
        // set has no row, Label1 keeps its previous text.
        if (sdr.Read())
        {
            Label1.Text = "满足此条件的文件共有" + sdr.GetValue(0).ToString().Trim() + "个文件," + "共" + sdr.GetValue(1).ToString().Trim() + "MB";
        }
        // The file rows are in the second result set, so the reader must advance before the loop
        // reads them.
        sdr.NextResult();
        Table1.Rows.Clear();
        TableCell zong = new TableCell();
        TableRow range = new TableRow();
        // Each file becomes four cells: a link with the number and encoded name, columns 2 and 3,
        // and a delete icon.
        while (sdr.Read())
        {
            zong = new TableCell();

            zong.Style.Add("width", "50%");
            zong.Style.Add("text-align", "left");
            zong.Attributes["class"] = "text2";
            zong.Text = "<a href='../file.aspx?number=" + sdr.GetValue(0).ToString().Trim() + "'  target ='_blank'>" + HttpUtility.HtmlEncode(sdr.GetValue(1).ToString().Trim()) + "[" + sdr.GetValue(0).ToString().Trim() + "]</a>";
            range = new TableRow();
            range.Style.Add("height", "20px");

            range.Attributes["onmousemove"] = "jiaruover(this,'#c6ddfe');";
            range.Attributes["onmouseout"] = "jiaruout(this,'#ffffff');";
            range.Cells.Add(zong);

            zong = new TableCell();
            zong.Style.Add("width", "20%");
            zong.Style.Add("text-align", "center");
            zong.Attributes["class"] = "text2";
            zong.Text = sdr.GetValue(2).ToString().Trim();
            range.Cells.Add(zong);

            zong = new TableCell();
            zong.Style.Add("width", "20%");
            zong.Style.Add("text-align", "center");
            zong.Attributes["class"] = "text2";
            zong.Text = sdr.GetValue(3).ToString().Trim();
            range.Cells.Add(zong);

            zong = new TableCell();
            zong.Style.Add("width", "10%");
            zong.Style.Add("text-align", "center");
            zong.Attributes["class"] = "text2";
            zong.Text = "<img src ='images/shanchu.gif' onclick =\"shanchuwenjian('" + class1.jiami(sdr.GetValue(0).ToString().Trim()) + "','" + Network_Network.jsattr(sdr.GetValue(1).ToString().Trim()) + "')\" alt='删除文件' />";
            range.Cells.Add(zong);

            Table1.Rows.Add(range);

        }

        mysql1.close();
    }
    protected void Button4_Click(object sender, EventArgs e)
    {

        publicclass.mysql mysql1 = new publicclass.mysql(class1.zhong);
        SqlDataReader sdr = null;

        // TextBox3's text goes through class1.jiemi to give the id, which is matched against
        // [file].id.
        sdr = mysql1.setcommand("select dizhi from [file] where id='" + SqlText(class1.jiemi(TextBox3.Text)) + "'");
        if (sdr.Read())
        {
            // The disk file goes first, so if Delete throws, the record stays. An unmatched id
            // deletes nothing.
            System.IO.File.Delete(class1.save + sdr.GetValue(0).ToString().Trim());
            mysql1.setcommand("delete [file] where id= '" + SqlText(class1.jiemi(TextBox3.Text)) + "'");
        }
        mysql1.close();

        // Table1 rows are not kept across postbacks, so the list is rebuilt from the stored q.
        LoadFileList();
    }
}
