/*
 * Produces HTML fragments for a client-side file browser, chosen by the "event" request value.
 * list writes li items for the user's networks, for a network's shared folders, or for a folder's
 * subfolders and files. Networkinfo writes a summary of one network, and folderinfo writes a
 * folder's sharer and details. Network ids travel with an "N" prefix, which list and Networkinfo
 * strip before querying. Values placed inside inline script pass through jsattr, and values shown
 * as text pass through HtmlEncode.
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
/// <summary>
/// Network 的摘要说明
/// </summary>
public class Network_Network : System.Web.UI.Page
{
    //Network_Network 局域网建立企业网，群等人际互联
    private publicclass class1 = new publicclass();
    private string userid = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        class1.input_check();
        Response.Buffer = true;
        // An expiry in the past together with no-cache and no-store makes the browser fetch the
        // listing again instead of showing a stale one.
        Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1);
        Response.Cache.SetExpires(System.DateTime.Now.AddDays(-1));
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
        Response.Cache.SetNoStore();
        publicclass.mycookie class2 = new publicclass.mycookie();
        userid = class2.value("userid");
        if (userid == "")
        {
            Response.Clear();
            Response.Write("用户信息不正确，可能要得新登陆");
            Response.End();
        }
        // These are three separate checks on the same value, and a request without an "event"
        // value makes Trim throw on null.
        if (Request["event"].Trim() == "list")
        {
            list();
        }
        if (Request["event"].Trim() == "Networkinfo")
        {
            Networkinfo();
        }
        if (Request["event"].Trim() == "folderinfo")
        {
            folderinfo();
        }
    }
    protected void list()
    {
        competence Competence = new competence();
        string folder = Request["folder"].Trim();

        publicclass.mysql sql = new publicclass.mysql(class1.zhong);
        SqlDataReader get = null;
        Response.Clear();



        // "zhu" is the root level. It lists the networks joined through Network_user, each id
        // prefixed with "N" so that a double click opens it as a network.
        if (folder == "zhu")
        {
            get = sql.setcommand("select [Network].[id],[Network].[name] from [Network_user],[Network] where [Network_user].[userid]='" + userid.Replace("'", "''") + "' and [Network].[id]=[Network_user].[Networkid]");
            while (get.Read())
            {
                Response.Write("<li onmousedown=\"xuanzhong.speak(this,'N" + jsattr(get.GetValue(0).ToString().Trim()) + "','" + jsattr(get.GetValue(1).ToString().Trim()) + "','N');window.event.cancelBubble=true;\" ondblclick=\"folderpath.open('N" + jsattr(get.GetValue(0).ToString().Trim()) + "','" + jsattr(get.GetValue(1).ToString().Trim()) + "');\"><img src='ico/Network.gif' width ='37px' height ='36px' alt='双击进入局域网'/><br />" + HttpUtility.HtmlEncode(get.GetValue(1).ToString().Trim()) + "</li>");
            }
            sql.close();
            Response.End();
            return;
        }



        // Every level below the root starts with a parent entry whose double click calls
        // folderpath.up().
        Response.Write("<li onmousedown=\"xuanzhong.speak(this,null,null,'z');window.event.cancelBubble=true;\" ondblclick=\"folderpath.up();\"><img src='ico/up.gif' width ='40px' height ='36px' alt='双击进入文件夹'/><br />上级目录</li>");


        // Example: folder "N12" becomes "12", the user's access to it is checked with
        // Competence.Network, and its shared folders are written with the "NFD" tag.
        if (folder.Substring(0, 1) == "N")//查询Network_folder,wenjianjia
        {
            folder = folder.Substring(1);
            if (!Competence.Network(userid.Trim(), folder.Trim()))
            {
                return;
            }
            get = sql.setcommand("select [wenjianjia].[id],[wenjianjia].[name] from [wenjianjia],[Network_folder] where [wenjianjia].[id]=[Network_folder].[folder] and [Network_folder].[Network]='" + folder.Trim().Replace("'", "''") + "'");
            while (get.Read())
            {
                Response.Write("<li onmousedown=\"xuanzhong.speak(this,'" + jsattr(get.GetValue(0).ToString().Trim()) + "','" + jsattr(get.GetValue(1).ToString().Trim()) + "','NFD');window.event.cancelBubble=true;\" ondblclick=\"folderpath.open('" + jsattr(get.GetValue(0).ToString().Trim()) + "','" + jsattr(get.GetValue(1).ToString().Trim()) + "');\"><img src='ico/Network_folder.gif' width ='40px' height ='36px' alt='双击进入文件夹'/><br />" + HttpUtility.HtmlEncode(get.GetValue(1).ToString().Trim()) + "</li>");
            }
            sql.close();
            Response.End();
            return;
        }


        // Any other value is treated as a folder id and checked with Competence.folder using the
        // "L" argument.
        if (!Competence.folder(userid.Trim(), folder.Trim(), "L"))
        {
            return;
        }


        // folderlist returns several result sets. The first NextResult moves past the first set,
        // so the second set gives subfolders (id, name) and the third gives files (id, name,
        // type).
        get = sql.setcommand("[folderlist] '" + userid.Trim().Replace("'", "''") + "','" + folder.Trim().Replace("'", "''") + "'");

        if (get.NextResult())
        {
            while (get.Read())
            {
                Response.Write("<li onmousedown=\"xuanzhong.speak(this,'" + jsattr(get.GetValue(0).ToString().Trim()) + "','" + jsattr(get.GetValue(1).ToString().Trim()) + "','w');window.event.cancelBubble=true;\" ondblclick=\"folderpath.open('" + jsattr(get.GetValue(0).ToString().Trim()) + "','" + jsattr(get.GetValue(1).ToString().Trim()) + "');\"><img src='ico/wenjianjia.gif' width ='37px' height ='36px' alt='双击进入文件夹'/><br />" + HttpUtility.HtmlEncode(get.GetValue(1).ToString().Trim()) + "</li>");
            }
        }

        if (get.NextResult())//获取文件
        {
            while (get.Read())
            {
                // Double-clicking a file puts its id into the "file" field and submits the xiazai
                // form. The icon file name is taken from class1.type applied to the third column.
                Response.Write("<li onmousedown=\"xuanzhong.speak(this,'" + jsattr(get.GetValue(0).ToString().Trim()) + "','" + jsattr(get.GetValue(1).ToString().Trim()) + "','f');window.event.cancelBubble=true;\" ondblclick=\"document.getElementById('file').value='" + jsattr(get.GetValue(0).ToString().Trim()) + "';xiazai.submit();\"><img src='ico/" + class1.type(get.GetValue(2).ToString().Trim()) + "' width ='37px' height ='36px' alt=''/><br />" + HttpUtility.HtmlEncode(get.GetValue(1).ToString().Trim()) + "</li>");
            }
        }
        sql.close();
        Response.End();

    }
    /// <summary>
    /// Reads three result sets in order: id, name and creator, then the folder count, then the
    /// member count. For example, counts of 3 and 5 are written as "共有3文件夹,5个成员". Unlike list, this
    /// method does not call Response.End.
    /// </summary>
    protected void Networkinfo()
    {
        string ID = Request["folder"].Trim();
        ID = ID.Substring(1);
        Response.Clear();
        publicclass.mysql sql = new publicclass.mysql(class1.zhong);
        SqlDataReader result = sql.setcommand("[Networkinfo] '" + ID.Replace("'", "''") + "'");
        if (result.Read())
        {
            Response.Write("局域网ID:<br />" + HttpUtility.HtmlEncode(result.GetValue(0).ToString().Trim()) + "<br />局域网名:<br />" + HttpUtility.HtmlEncode(result.GetValue(1).ToString().Trim()) + "<br />创建者:<br />" + HttpUtility.HtmlEncode(result.GetValue(2).ToString().Trim()) + "<br />");
        }
        if (result.NextResult())
        {
            if (result.Read())
            {
                Response.Write("共有" + result.GetValue(0).ToString().Trim() + "文件夹");
            }
        }
        if (result.NextResult())
        {
            if (result.Read())
            {
                Response.Write("," + result.GetValue(0).ToString().Trim() + "个成员<br />");
            }
        }
        sql.close();
    }
    protected void folderinfo()
    {
        string FID = Request["folder"].Trim();
        publicclass.mysql sql = new publicclass.mysql(class1.zhong);

        // The owner is encoded and written first, and then the FolderClass.Folderinfo output for
        // the same id is appended before the response ends.
        SqlDataReader get = sql.setcommand("select [owner] from [wenjianjia] where [id]='" + FID.Replace("'", "''") + "'");
        Response.Clear();
        if (get.Read())
        {
            Response.Write("共享者:<br />");
            Response.Write(HttpUtility.HtmlEncode(get.GetValue(0).ToString().Trim()) + "<br />");
        }
        sql.close();

        FolderClass.Folderinfo Folderinfo = new FolderClass.Folderinfo(FID);
        Response.Write(Folderinfo.view());

        Response.End();
    }
    /// <summary>
    /// The backslash is escaped first so that backslashes added by the later replacements are not
    /// doubled. The result is then HTML-encoded because it sits inside a double-quoted attribute,
    /// and the browser decodes the entities before running the handler. Example: a"b becomes a\"b,
    /// which is written as a\&amp;quot;b.
    /// </summary>
    public static string jsattr(string s)
    {
        return HttpUtility.HtmlEncode(s.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n"));
    }


}
