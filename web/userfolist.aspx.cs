/*
 * Handles folder-browser requests for the user in the userid cookie, choosing the action by the
 * caozuo query value. Most actions change data through FileClass or FolderClass and then answer
 * with liebiao's refreshed listing. That listing has a recycle-bin target, an optional parent
 * entry, folders and files, each wired to client-side select, drag and open handlers. Other
 * branches write folder or file details or a storage-usage bar.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

public partial class FolderListPage : System.Web.UI.Page
{
    publicclass Helpers = new publicclass();
    private string userid = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        Helpers.input_check();

        //客户端缓存的关闭程序
        Response.Buffer = true;
        Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1);
        Response.Cache.SetExpires(System.DateTime.Now.AddDays(-1));
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
        Response.Cache.SetNoStore();

        //关闭程序结束
        publicclass.mysql sql = new publicclass.mysql(Helpers.zhong);
        publicclass.mycookie user = new publicclass.mycookie();
        // Read before any branch runs; it is "" when the cookie has no userid.
        userid = user.value("userid");
        FileClass file=new FileClass();
        FolderClass folder = new FolderClass();
        string caozuo = Request.QueryString["caozuo"];


        //载入列表1
        if (caozuo == "liebiao")
        {
            liebiao(Request.QueryString["mulu"]);
        }
        //文件夹信息2
        if (caozuo == "wenjianjiaxinxi")
        {
            ShowFolderInfo(Request.QueryString["mulu"]);
        }

        //文件信息3
        if (caozuo == "filexinxi")
        {
            filexinxi(Request.QueryString["file"]);
        }

        //新建文件夹4
        if (caozuo == "xinjian")
        {
            xinjian(Server.UrlDecode(Request.QueryString["name"]));
        }
        //重命名文件夹5
        if (caozuo == "cm")
        {
            RenameFolderAction(Request.QueryString["wenjianjia"], Server.UrlDecode(Request.QueryString["name"]));
        }
        //移动文件6
        if (caozuo == "movefile")
        {
            file.Movefile(Request.QueryString["file"], Request.QueryString["wenjianjia"]);
            liebiao(Request.QueryString["mulu"]);
        }
        //移动文件夹7
        if (caozuo == "movefolder")
        {
            // Takes folder and wenjianjia from Request, so form or cookie values are accepted as
            // well as the query string.
            folder.MoveFolder(Request["folder"], Request["wenjianjia"]);
            liebiao(Request.QueryString["mulu"]);
        }
        //删除文件8
        if (caozuo == "df")
        {
            DeleteFileAction(Request.QueryString["file"]);
        }
        //删除文件夹9
        if (caozuo == "dw")
        {
            DeleteFolderAction(Request.QueryString["wenjianjia"]);
        }
        if (caozuo == "rongliang")
        {
            rongliang();
        }
    }
    //列表
    protected void liebiao(string mulu)
    {
        Response.Clear();
        // The recycle-bin entry is written before the permission check, so a refused folder still
        // returns this entry.
        Response.Write("<li onmousedown=\"xuanzhong.speak(this,'回收站','0000','h');xinxi.innerHTML='拖入回收站删除<br />删除后不能恢复';window.event.cancelBubble=true;\" onmouseup =\"tuodong.style.display='none';d();\"><img src='ico/huishouzhan.gif' width ='28px' height ='36px' alt='拖入回收站，删除文件'/><br />回收站</li>");
        publicclass.mysql sql = new publicclass.mysql(Helpers.zhong);
        SqlDataReader dr = null;
        // The root value "zhu" skips the check; any other folder needs c.folder(userid, mulu, "L")
        // to pass.
        if (mulu.Trim() != "zhu")
        {
            competence c = new competence();
            if (!c.folder(userid.Trim(), mulu.Trim(), "L"))
            {
                return;
            }
        }
        // folderlist returns three result sets, read in order: the parent path, then folders, then
        // files.
        dr = sql.setcommand("[folderlist] '" + userid.Trim().Replace("'", "''") + "','" + mulu.Trim().Replace("'", "''") + "'");
        //列表-判断是否有返回上级目录
        if (dr.Read() && dr.GetValue(0).ToString().Trim() != "")
        {
            string fid = dr.GetValue(0).ToString().Trim();
            string id = "";
            int zfc = fid.Length;
            // Walks back from the second-to-last character to the previous backslash, taking the
            // last path segment. For example, "\12\34\" gives "34".
            for (int zs = zfc - 2; zs >= 0 && fid.Substring(zs, 1) != "\\"; zs--)
            {
                id = fid.Substring(zs, 1) + id;
            }
            // Dropping a selected file or folder onto the parent entry calls yidong, unless the
            // selection is the parent itself.
            Response.Write("<li onmousedown=\"xuanzhong.speak(this,'" + id + "',null,'z');window.event.cancelBubble=true;\" ondblclick=\"folderpath.up();\" onmouseup =\"tuodong.style.display='none';if((xuanzhong.type=='f' || xuanzhong.type=='w') && xuanzhong.id!='"+id.Trim()+"')yidong(xuanzhong.id,'"+id+"',xuanzhong.type);\"><img src='ico/up.gif' width ='31px' height ='36px' alt='双击回到上级目录'/><br />上级目录</li>");
        }
        //列表-文件夹
        if (dr.NextResult())
        {
            while (dr.Read())
            {
                // Column 0 is the id and column 1 the name. The name goes through jsattr inside
                // script strings and HtmlEncode in the visible text.
                Response.Write("<li onmousedown=\"xuanzhong.speak(this,'" + dr.GetValue(0).ToString().Trim() + "','" + Network_Network.jsattr(dr.GetValue(1).ToString().Trim()) + "','w');window.event.cancelBubble=true;\" ondblclick=\"folderpath.open('" + dr.GetValue(0).ToString().Trim() + "','" + Network_Network.jsattr(dr.GetValue(1).ToString().Trim()) + "');\" onmouseup =\"tuodong.style.display='none';if((xuanzhong.type=='f' || xuanzhong.type=='w') && xuanzhong.id!='" + dr.GetValue(0).ToString().Trim() + "')yidong(xuanzhong.id,'"+dr.GetValue(0).ToString().Trim()+"',xuanzhong.type)\"><img src='ico/wenjianjia.gif' width ='37px' height ='36px' alt='双击进入文件夹'/><br />" + HttpUtility.HtmlEncode(dr.GetValue(1).ToString().Trim()) + "</li>");
            }
        }
        //列表-文件
        if (dr.NextResult())
        {

            while (dr.Read())
            {
                // Double-clicking a file puts its id in the 'file' field and submits the xiazai
                // form.
                Response.Write("<li onmousedown=\"xuanzhong.speak(this,'" + dr.GetValue(0).ToString().Trim() + "','" + Network_Network.jsattr(dr.GetValue(1).ToString().Trim()) + "','f');window.event.cancelBubble=true;\" ondblclick=\"document.getElementById('file').value='" + dr.GetValue(0).ToString().Trim() + "';xiazai.submit();\"><img src='ico/");

                // Helpers.type of column 2 becomes the icon file name under ico/. This is the same
                // call file.aspx compares with "image.gif".
                Response.Write(Helpers.type(dr.GetValue(2).ToString().Trim()));
                Response.Write("' width ='37px' height ='36px' alt=''/><br />" + HttpUtility.HtmlEncode(dr.GetValue(1).ToString().Trim()) + "</li>");
            }
        }
        // Closed before End, because End stops the request.
        sql.close();
        Response.End();
    }
    //删除文件
    protected void DeleteFileAction(string file)
    {
        FileClass f = new FileClass();
        f.DeleteFile(file);
        liebiao(Request.QueryString["mulu"]);

    }
    //新建文件夹
    protected void xinjian(string name)
    {
        FolderClass f = new FolderClass();
        // mulu is required here; both the creation and the refreshed listing use it.
        f.CreateFolder(name, userid.Trim(), (Request.QueryString["mulu"].Trim()));
        liebiao(Request.QueryString["mulu"].Trim());
    }
  
    //修改文件夹名
    protected void RenameFolderAction(string w,string name)
    {
        FolderClass f = new FolderClass();
        f.RenameFolder(name.Trim(), w.Trim());
      
        // After a rename the listing always returns to the root, whatever folder was open.
        liebiao("zhu");
    }
    
    //删除文件夹
    protected void DeleteFolderAction(string wenjianjia)
    {
        FolderClass f = new FolderClass();
        f.DeleteFolder(wenjianjia);
        
        liebiao(Request.QueryString["mulu"]);

    }
    //文件夹信息
    protected void ShowFolderInfo(string mulu)
    {
        Response.Clear();

        FolderClass.Folderinfo f = new FolderClass.Folderinfo(mulu);
        Response.Write(f.view());
        Response.End();
    }
    //文件信息
    protected void filexinxi(string file)
    {
        FileClass.fileinfo f=new FileClass.fileinfo(file);
        Response.Clear();
        Response.Write(f.view());
        Response.End();
    }
    //空间
    protected void rongliang()
    {
        publicclass.mysql sql = new publicclass.mysql(Helpers.zhong);
        SqlDataReader dr = null;
        // rongliang gives used space, total space and a percentage, and column 2 becomes the bar
        // image width. Unlike the listing, this neither clears nor ends the response.
        dr = sql.setcommand("EXEC rongliang '" + userid.Trim().Replace("'", "''") + "'");
        if (dr.Read())
        {
            Response.Write("<div style='position:absolute ; width : 190px ; height : 22px ; text-align : center ; font-size : 14px'>空间已用："+dr.GetValue(0).ToString().Trim()+"M/"+dr.GetValue(1).ToString().Trim()+"M</div><img src='images/jd.jpg' width ='"+dr.GetValue(2).ToString().Trim()+"%' height ='14px' alt=''/>");
        }
        sql.close();
    }
}
