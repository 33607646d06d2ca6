/*
 * Manages stored files on disk and in the database: CreateFile renames a finished upload and
 * records it, Movefile and DeleteFile check the cookie user's rights through competence before
 * calling stored procedures, and the nested fileinfo loads one file's row and renders it as HTML.
 * CreateFile expects the upload at class1.save plus the given name plus ".7", the path
 * myHttpModule writes to, so it can only run after that upload has ended. Every query here builds
 * a publicclass.mysql, reads at most one row and closes it.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class FileClass
{
    publicclass class1 = new publicclass();
    public FileClass()
	{

        
    }
    /// <summary>
    /// Returns null when savename or filename is null, when filename has characters invalid in a
    /// file name, or when the extension is refused. Otherwise it returns the first column of the
    /// upfile result, or null if that gives no row.
    /// </summary>
    public string CreateFile(string filename,string savename,string userid,string password)
    {
        if(savename==null)
            return null;
        if (filename == null || filename.Trim().IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
            return null;
        /*检查非法值*/
        if (savename.IndexOf("'") != -1 || savename.IndexOf(" ") != -1 || savename.IndexOf("<") != -1 || savename.IndexOf(">") != -1 || savename.IndexOf(";") != -1) 
        {
            // A savename with a quote, space, angle bracket or semicolon replaces the whole
            // response with a fixed message and ends it, instead of only returning null.
            HttpContext.Current.Response.Clear();
            HttpContext.Current.Response.Write("文件名中不能速有引号,空格，尖括号，分号");
            HttpContext.Current.Response.End();
            return null;
        }
        /*捡查文件类型*/
        string FileExtension = System.IO.Path.GetExtension(savename);
        string Back=null;
        // GetExtension keeps the dot, so "a.JPG" gives ".jpg" and a name without an extension
        // gives "". The stored name is the current time to the millisecond (17 digits), "_", the
        // trimmed user id and this extension.
        FileExtension = FileExtension.ToLower();
        /*修改文件名*/
        string fileinfo = DateTime.Now.ToString("yyyyMMddHHmmssfff") + "_" + userid.Trim() + FileExtension; //文件名


        // A "." is appended on both sides so that only whole extensions match: ".ex." is not found
        // in ".exe.", while ".exe." is. An empty extension becomes ".", which the padded list
        // always contains, so names without an extension are always refused.
        if ((class1.ExtenName + ".").IndexOf(FileExtension + ".") >= 0)//整个扩展名相符才算
        {
            class1.showmessage("无法支持" + FileExtension + "文件");
            return null;
        }
       
        // File.Move throws if the temporary file is missing or the target name already exists, and
        // nothing is written to the database in that case.
        System.IO.File.Move(class1.save + filename.Trim() + ".7", class1.save + fileinfo.Trim());
        /*进行Sql 处理*/
        publicclass.mysql sql1 = new publicclass.mysql(class1.zhong);
        // An empty password stays empty; any other value is replaced by the result of class1.jiami
        // before it is stored.
        if (password != "")
        {
            password = class1.jiami(password);
        }

        System.IO.FileInfo fs=new System.IO.FileInfo(class1.save+fileinfo.Trim());
        // Size is stored in megabytes as a double, e.g. 1572864 bytes gives 1.5; fileinfo scales
        // it back into a readable unit.
        double size = fs.Length / 1024d / 1024d;
        fs = null;
        System.Data.SqlClient.SqlDataReader read1 = null;
        // Positional arguments to upfile: display name, size in MB, user id, stored file name,
        // extension and password.
        read1 = sql1.setcommand("[upfile] '" + savename + "'," + size + ",'" + competence.sqltext(userid) + "','" + competence.sqltext(fileinfo) + "','" + FileExtension + "','" + competence.sqltext(password.Trim()) + "'");
        if (read1.Read())
        {
            Back = read1.GetValue(0).ToString().Trim();
        }
        sql1.close();

        return Back;
    }
    /// <summary>
    /// A target of "zhu" is replaced by the user's own id, and only other targets get a folder
    /// rights check. Returns a fixed error string when a check fails, otherwise the first column of
    /// yidong, or null when it returns no row.
    /// </summary>
    public string Movefile(string file, string to)
    {
        competence choose = new competence();
        publicclass.mycookie mycookie1 = new publicclass.mycookie();
        string userid=mycookie1.value("userid");
        if (to == "zhu")
        {
            to = mycookie1.value("userid");
        }
        else if (!choose.folder(userid.Trim(),to.Trim(),""))
        {
            return "操作错误";
        }
        
        string Back = null;
        publicclass.mysql sql1 = new publicclass.mysql(class1.zhong);
        System.Data.SqlClient.SqlDataReader read1 = null;
        // The file rights check runs after the target check; either refusal has already ended the
        // response inside competence.
        if (!choose.file(userid.Trim(), file.Trim()))
        {
            return"操作错误";
        }
        read1 = sql1.setcommand("EXEC [yidong] '" + competence.sqltext(file.Trim()) + "','" + competence.sqltext(to.Trim()) + "'");
        if(read1.Read())
        {
            Back = read1.GetValue(0).ToString().Trim();
        }
        sql1.close();
        return Back;
    }
    /// <summary>
    /// Asks delete_file for the stored file name and then deletes that file under class1.save, so
    /// the disk delete depends on the database call returning a non-empty first column.
    /// </summary>
    public void DeleteFile(string FileID)
    {
        publicclass.mycookie mycookie1 = new publicclass.mycookie();
        string userid = mycookie1.value("userid");
        competence choose = new competence();
        if (!choose.file(userid.Trim(), FileID.Trim()))
        {
            return;
        }
        publicclass.mysql sql1 = new publicclass.mysql(class1.zhong);
        System.Data.SqlClient.SqlDataReader read1 = null;
        read1 = sql1.setcommand("[delete_file] '" + competence.sqltext(FileID) + "'");
        if(read1.Read())
        {
            if (read1.GetValue(0).ToString().Trim()!="")
            {
                System.IO.File.Delete(class1.save+read1.GetValue(0).ToString().Trim());
            }

        }
        sql1.close();



    }
    /// <summary>
    /// Holds one file's values as display strings. They all stay "" when read_file returns no row,
    /// because even id is set only after a row is read.
    /// </summary>
    public class fileinfo
    {
        publicclass class1 = new publicclass();
        public string id="";
        public string name="";
        public string size="";
        public string type = "";
        public string mima = "";
        public string dizhi = "";
        public string liang = "";
        public string uptime = "";
        public string owner = "";
        public fileinfo(string FileID)
        {
           publicclass.mysql  sql1 = new publicclass.mysql(class1.zhong);
            // The second argument to read_file is a fixed literal, not the client's address.
            System.Data.SqlClient.SqlDataReader read1 = sql1.setcommand("EXEC [read_file] '" + competence.sqltext(FileID) + "','127.0.0.1'");
            if (read1.Read())
            {
                id = FileID.Trim();
                name = read1.GetValue(0).ToString().Trim();
                double num;
                string dw = "MB";
                // Column 1 is in megabytes, as CreateFile stores it. Traces: 2048 becomes 2GB; 0.5
                // becomes 512KB; 0.0001 fails the KB test because 0.1024 is not above 1, then
                // becomes 104.86B; values from 1 to 1024 stay in MB.
                num = double.Parse(read1.GetValue(1).ToString().Trim());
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
                type = read1.GetValue(2).ToString().Trim();
                mima = read1.GetValue(3).ToString().Trim();
                dizhi = read1.GetValue(4).ToString().Trim();
                liang = read1.GetValue(5).ToString().Trim();
                uptime = read1.GetValue(6).ToString().Trim();
                owner = read1.GetValue(7).ToString().Trim();
            }
            sql1.close();
        }

        public string view()
        {
            string inviewcode = null;
            // An img tag pointing to file.aspx with this id is added only when class1.type returns
            // "image.gif" for the stored type.
            if (class1.type(type) == "image.gif")
            {
                inviewcode = inviewcode + "<img src=\"" + class1.up.Trim() + "file.aspx?number=" + id.Trim() + "\" style=\"width:expression(width>193?'193px':width)\" /><br />";
            }
            // Only the name is HTML-encoded here; the other fields are concatenated directly.
            inviewcode = inviewcode + HttpUtility.HtmlEncode(name.Trim()) + "<br />" + type.Trim() + "文件<br />大小:" + size.Trim() + "<br />下载次数:" + liang+"<br />"+uptime;

            return inviewcode;
        }
        
    }
   
}
