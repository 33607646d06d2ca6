/*
 * Creates, renames, moves and deletes folders through stored procedures or a direct update of
 * wenjianjia. Rename, move and delete first check competence.folder for the "userid" cookie value,
 * and a refusal has already ended the response. CreateFolder takes the user and owner as
 * parameters and does no check. None of these methods reads a result row. The nested Folderinfo
 * loads counts and size for one folder and renders them as HTML.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class FolderClass
{
    publicclass class1 = new publicclass();
    public FolderClass()
	{

    }
    /// <summary>
    /// No rights check; the caller supplies both the user id and the owner.
    /// </summary>
    public void CreateFolder(string Foldername,string userid,string Folderowner)
    {
        publicclass.mysql sql1 = new publicclass.mysql(class1.zhong);
        System.Data.SqlClient.SqlDataReader read1 = null;
        read1 = sql1.setcommand("EXEC [xinjian_wenjianjia] '" + competence.sqltext(Foldername.Trim()) + "','" + competence.sqltext(userid.Trim()) + "','" + competence.sqltext(Folderowner.Trim())+"'");
        sql1.close();
    }
    public void RenameFolder(string FolderName, string FolderID)
    {
        publicclass.mycookie mycookie1 = new publicclass.mycookie();
        string userid = mycookie1.value("userid");
        competence choose = new competence();
        if (!choose.folder(userid.Trim(), FolderID.Trim(), ""))
        {
           return;
        }
        publicclass.mysql sql1 = new publicclass.mysql(class1.zhong);
        System.Data.SqlClient.SqlDataReader read1 = null;
        // The folder is renamed with a plain update on wenjianjia by id instead of a stored
        // procedure.
        read1 = sql1.setcommand("update [wenjianjia] set name='"+competence.sqltext(FolderName.Trim())+"' where id='" + competence.sqltext(FolderID.Trim()) + "'");
        sql1.close();
    }

    /// <summary>
    /// Both the moved folder and the target must pass competence.folder. The only exception is
    /// "zhu", which is passed to movefolder unchanged, whereas FileClass.Movefile swaps it for the
    /// user id.
    /// </summary>
    public void MoveFolder(string FolderID, string to)
    {
        publicclass.mycookie mycookie1 = new publicclass.mycookie();
        string userid = mycookie1.value("userid");
        competence choose = new competence();
        if (!choose.folder(userid.Trim(), FolderID.Trim(), ""))
        {
            return;
        }
        if (to != "zhu")
        {
            if (!choose.folder(userid.Trim(), to.Trim(), ""))
            {
                return;
            }
        }
        publicclass.mysql sql1 = new publicclass.mysql(class1.zhong);
        System.Data.SqlClient.SqlDataReader read1 = null;
        read1 = sql1.setcommand("[movefolder] '" + competence.sqltext(FolderID.Trim()) + "','" + competence.sqltext(to.Trim()) + "'");
        sql1.close();
    }
    public void DeleteFolder(string FolderID)
    {


        publicclass.mycookie mycookie1 = new publicclass.mycookie();
        string userid = mycookie1.value("userid");
        competence choose = new competence();
        if (!choose.folder(userid.Trim(), FolderID.Trim(), ""))
        {
            return;
        }

        publicclass.mysql sql1 = new publicclass.mysql(class1.zhong);
        sql1.setcommand("EXEC [shanchuwenjianjia] '"+competence.sqltext(FolderID)+"'");
        sql1.close();
    }

    /// <summary>
    /// Holds one folder's summary as strings. id is set before the query, so it is kept even when
    /// folderinfo returns no row.
    /// </summary>
    public class Folderinfo
    {
        publicclass class1 = new publicclass();
        public string id="";
        public string name="";
        public string filecount="";
        public string Foldercount="";
        public string size="";
        public Folderinfo(string FolderID)
        {
            id = FolderID.Trim();
            publicclass.mysql sql1 = new publicclass.mysql(class1.zhong);
            System.Data.SqlClient.SqlDataReader read1 = null;
            // The column order is name, folder count, file count, then size in MB, which differs
            // from read_file.
            read1 = sql1.setcommand("[folderinfo] '" + competence.sqltext(FolderID) + "'");
            if (read1.Read())
            {
                name = read1.GetValue(0).ToString().Trim();
                double num;
                string dw = "MB";
                // The size is scaled exactly as in fileinfo: 0.5 MB becomes 512KB and 3072 MB
                // becomes 3GB.
                num = double.Parse(read1.GetValue(3).ToString().Trim());
                if (num > 1024)
                {
                    num = num / 1024;
                    dw = "GB";
                }
                if (num * 1024 > 1 && num * 1024 < 1024)
                {
                    num = num * 1024;
                    dw = "KB";
                }
                if (num * 1024 * 1024 > 1 && num * 1024 * 1024 < 1024)
                {
                    num = num * 1024 * 1024;
                    dw = "B";
                }
                size = System.Math.Round(num, 2).ToString().Trim() + dw;
                Foldercount =read1.GetValue(1).ToString().Trim();
                filecount = read1.GetValue(2).ToString().Trim();
            }
            sql1.close();

        }
        public string view()
        {
            // Only the name is HTML-encoded; the counts and size are appended as strings.
            string inviewcode =HttpUtility.HtmlEncode(name.Trim())+"<br />文件夹<br />";
            inviewcode = inviewcode + "共有" + Foldercount+"文件夹,";
            inviewcode = inviewcode + filecount+"文件<br />" + size;
            return inviewcode;
        }

    }
}
