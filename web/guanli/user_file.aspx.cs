/*
 * Lets an administrator manage one user's files. The public area and each folder are listed in a
 * nested table, capacity figures are shown, and buttons move a file, create or delete a folder,
 * delete a file and change the capacity. The user id is read from the query on first load and kept
 * in ViewState through public_id, so postbacks keep it. Ids written into the page pass through
 * jiami, and the handlers read them back from text boxes through jiemi. Every handler runs its
 * query or procedure and then rebuilds the whole view with LoadFolders.
 */
using System;
using System.Data;
using System.Globalization;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class user_file : System.Web.UI.Page
{
    publicclass class1 = new publicclass();
    private static string SqlText(object value)
    {
        return Convert.ToString(value).Replace("'", "''");
    }
    /// <summary>
    /// Returns an empty string until it is set, so callers never see null.
    /// </summary>
    public String public_id
    {
        get
        {
            if (ViewState["public_id"] == null)
                return "";
            else
                return (String)ViewState["public_id"];
        }
        set
        {
            this.ViewState["public_id"] = value;
        }
    }
    /// <summary>
    /// Rebuilds DropDownList1 and Table1 from scratch as pairs of rows: a header whose image
    /// toggles the row named tr plus num, then that row holding a file table. num counts pairs, so
    /// the public area gets tr0, the first folder tr1 and so on. Capacity is refreshed at the end.
    /// </summary>
    protected void LoadFolders()
    {
        DropDownList1.Items.Clear();
        // The public area option carries the jiami form of the user id itself, matching the files
        // whose owner is the user id.
        ListItem item2 = new ListItem("公共区", class1.jiami(public_id.Trim()), true);
        DropDownList1.Items.Add(item2);
        int num = 0;
        Table1.Rows.Clear();

        //加载公共区文件

        Table1.Style.Add("text-align", "left");
        Table1.Style.Add("width", "100%");
       
        TableCell gongtu = new TableCell();
        gongtu.Style.Add("width", "17px");
        gongtu.Text="<img src='images/open.jpg' alt=''   onclick =\"jiedian(this,'tr"+num.ToString().Trim()+"')\"/>";

        TableRow gonghang =new TableRow();
        gonghang.Cells.Add(gongtu);
        
        TableCell gong = new TableCell();
        gong.Text="还在公共区等待分配的文件";
        gonghang.Cells.Add(gong);
        Table1.Rows.Add(gonghang);

        TableCell gongwen = new TableCell();
        gonghang = new TableRow();
        gonghang.ID = "tr" + num.ToString();
        num++;
        gonghang.Cells.Add(gongwen);      
        
       

        gongwen = new TableCell();
        gongwen.Controls.Add(BuildFileTable("select name,id from [file] where owner='" + SqlText(public_id.Trim()) + "'"));
        gonghang.Cells.Add(gongwen);
        Table1.Rows.Add(gonghang);

        //加载用户文件夹
        publicclass.mysql mysql = new publicclass.mysql(class1.zhong);

        SqlDataReader dr = null;
        // Folders are owned by the user; a folder's files are those whose owner is the folder id,
        // as the nested query shows.
        dr = mysql.setcommand("select id,name from wenjianjia where owner='" + SqlText(public_id) + "'");
        while (dr.Read())
        {
            item2 = new ListItem(dr.GetValue(1).ToString().Trim(), class1.jiami(dr.GetValue(0).ToString().Trim()), true);
            DropDownList1.Items.Add(item2);
            TableCell cell3 = new TableCell();
            cell3.Text = "<img src='images/open.jpg' alt='' onclick =\"jiedian(this,'tr" + num.ToString() + "')\"/>";
            TableRow row3 = new TableRow();
            row3.Cells.Add(cell3);
           
            cell3 = new TableCell();
            // The name is HTML-encoded for display and passed through jsattr where it becomes a
            // script string argument.
            cell3.Text = HttpUtility.HtmlEncode(dr.GetValue(1).ToString().Trim()) + "<img src ='images/shanchu.gif' onclick =\"shanchuwenjianja('" + class1.jiami(dr.GetValue(0).ToString().Trim()) + "','" + Network_Network.jsattr(dr.GetValue(1).ToString().Trim()) + "')\" alt='删除文件夹' />";
            row3.Cells.Add(cell3);
            Table1.Rows.Add(row3);

            //文件列表
            cell3 = new TableCell();
            row3 = new TableRow();
            row3.ID = "tr" + num.ToString();
            num++;
            row3.Cells.Add(cell3);
            cell3 = new TableCell();
            cell3.Controls.Add(BuildFileTable("select name,id from [file] where owner='" + SqlText(dr.GetValue(0).ToString().Trim()) + "'"));
            row3.Cells.Add(cell3);
            Table1.Rows.Add(row3);

        }
        mysql.close();


        rf_rongliang();

    }
    /// <summary>
    /// Expects a SELECT that returns the name first and the id second. It opens its own connection
    /// because LoadFolders is still reading folders from its reader while this runs.
    /// </summary>
    protected Table BuildFileTable(string comm)
    {
        Table Table1 = new Table();
        Table1.Style.Add("width", "100%");
        TableCell cell3 = new TableCell();          
        TableRow row3 = new TableRow();   

        publicclass.mysql mysqln = new publicclass.mysql(class1.zhong);
        SqlDataReader drn = null;
        drn = mysqln.setcommand(comm);

        while (drn.Read())
        {
            cell3 = new TableCell();
            cell3.Style.Add("width", "90%");
            // The link uses the raw id, while the delete and move calls receive its jiami form.
            cell3.Text = "<a href='../file.aspx?number=" + drn.GetValue(1).ToString().Trim() + "'  target ='_blank'>" + HttpUtility.HtmlEncode(drn.GetValue(0).ToString().Trim()) + "</a><img src ='images/shanchu.gif' onclick =\"shanchuwenjian('" + class1.jiami(drn.GetValue(1).ToString().Trim()) + "','" + Network_Network.jsattr(drn.GetValue(0).ToString().Trim()) + "')\" alt='删除文件' />";
            row3 = new TableRow();
            row3.Cells.Add(cell3);

            cell3 = new TableCell();
            cell3.Text = "<input type='button' onclick =\"yidongzhi('" + class1.jiami(drn.GetValue(1).ToString().Trim()) + "','" + Network_Network.jsattr(drn.GetValue(0).ToString().Trim()) + "')\" value='移动至' style='border-top-style: none; border-right-style: none; border-left-style: none; background-color: transparent; border-bottom-style: none'/>";
            row3.Cells.Add(cell3);
            Table1.Rows.Add(row3);
        }
        mysqln.close();

        return Table1;
    }


    /// <summary>
    /// Expects rongliang to return used space, total space and a percentage in one row, e.g. 30,
    /// 100 and 30 show as 已用30MB, 共100MB and 30%. The user's size1 then fills the edit box.
    /// </summary>
    protected void rf_rongliang()
    {
                //加载用户容量
        publicclass.mysql mysql = new publicclass.mysql(class1.zhong);

        SqlDataReader dr = null;
        dr = mysql.setcommand("EXEC rongliang '" + SqlText(public_id) + "'");
        if (dr.Read())
        {
            Label1.Text = "已用" + dr.GetValue(0).ToString().Trim() + "MB";
            Label2.Text = "共" + dr.GetValue(1).ToString().Trim() + "MB";
            Label3.Text = dr.GetValue(2).ToString().Trim() + "%";
        }
        dr = mysql.setcommand("select size1 from [user] where id='" + SqlText(public_id) + "'");
        if (dr.Read())
        {
            rongliang_shezhi.Text = dr.GetValue(0).ToString().Trim();
        }


        mysql.close();

    }
    protected void Page_Load(object sender, EventArgs e)
    {
        class1.input_check();
        Response.Buffer = true;
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1);
        Response.Cache.SetExpires(DateTime.Now.AddDays(-1));
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
        Response.Cache.SetNoStore();


        publicclass.mycookie mycookie = new publicclass.mycookie();
        publicclass.mysql mysql = new publicclass.mysql(class1.zhong);
        if (mysql.setcommand("select id from [user] where (type='administrator' or type='administrators') and id='" + SqlText(mycookie.value("userid")) + "'").HasRows == false)
        {
            Response.Write("管理员信息不正确");
            mysql.close();
            Response.End();
        }
        mysql.close();




        if (!Page.IsPostBack)
        {
            // q is tried first through jiemi; if that yields an empty string, q1 is used as a
            // plain id.
            public_id = class1.jiemi(Request["q"]);
            if (public_id == "")
            {
                public_id = Request["q1"];
            }
            //用户检测
             mysql = new publicclass.mysql(class1.zhong);
            // An unknown id ends the response; the id is HTML-encoded where it is echoed.
            if (mysql.setcommand("select id from [user] where id='" + SqlText(public_id) + "'").HasRows == false)
            {
                Response.Write("用户名" + HttpUtility.HtmlEncode(public_id) + "不存在");
                mysql.close();
                Response.End();
                return;
            }
            mysql.close();
            //用户检测


            LoadFolders();
        }
    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        publicclass.mysql mysql = new publicclass.mysql(class1.zhong);
        SqlDataReader dr = null;
        // TextBox1 holds the file id and DropDownList1 the target's value, both in jiami form; the
        // first column of the procedure's first row is shown as the result.
        dr = mysql.setcommand("EXEC [yidong] '" + SqlText(class1.jiemi(TextBox1.Text)) + "','" + SqlText(class1.jiemi(DropDownList1.SelectedValue)) + "'");
        if (dr.Read())
        {
            class1.showmessage(dr.GetValue(0).ToString().Trim());
        }
        mysql.close();
        LoadFolders();

    }
    protected void Button2_Click(object sender, EventArgs e)
    {
        publicclass.mysql mysql = new publicclass.mysql(class1.zhong);
        mysql.setcommand("EXEC [xinjian_wenjianjia] '" + SqlText(xinjian_name.Text) + "','" + SqlText(public_id) + "'");
        mysql.close();
        LoadFolders();

    }
    protected void Button3_Click(object sender, EventArgs e)
    {
        publicclass.mysql mysql = new publicclass.mysql(class1.zhong);
        mysql.setcommand("EXEC [shanchuwenjianjia] '" + SqlText(class1.jiemi(TextBox2.Text)) + "'");
        mysql.close();
        LoadFolders();
    }
    protected void Button4_Click(object sender, EventArgs e)
    {
        publicclass.mysql mysql = new publicclass.mysql(class1.zhong);
        SqlDataReader dr = null;
        // The stored path is appended to class1.save, and the disk file is deleted first; if that
        // delete throws, the row is kept. File.Delete does not throw when the file itself is
        // missing, so a row whose file is already gone is still removed.
        dr = mysql.setcommand("select dizhi from [file] where id='" + SqlText(class1.jiemi(TextBox3.Text)) + "'");
        if (dr.Read())
        {
            //先删除文件
            System.IO.File.Delete(class1.save + dr.GetValue(0).ToString().Trim());
            mysql.setcommand("delete [file] where id= '" + SqlText(class1.jiemi(TextBox3.Text)) + "'");
            //删除记录
          
        }
        mysql.close();
        LoadFolders();

    }
    protected void Button5_Click(object sender, EventArgs e)
    {
        decimal size;
        // Invariant culture makes "1,024.5" parse as 1024.5 on any server. The value is written
        // back with the same culture, so the procedure always gets a dot as the decimal separator.
        if (!decimal.TryParse(rongliang_shezhi.Text, NumberStyles.Number, CultureInfo.InvariantCulture, out size))
        {
            class1.showmessage("容量必须为纯数字");
            return;
        }
        publicclass.mysql mysql = new publicclass.mysql(class1.zhong);
        SqlDataReader dr = null;
        dr = mysql.setcommand("EXEC [xiugai_rongliang] '" + SqlText(public_id) + "'," + size.ToString(CultureInfo.InvariantCulture));
        if (dr.Read())
        {
            class1.showmessage(dr.GetValue(0).ToString().Trim());
        }
        mysql.close();
        LoadFolders();
    }
}
