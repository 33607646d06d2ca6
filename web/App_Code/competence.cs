/*
 * Checks rights: file, folder and Network each call a stored procedure with the trimmed user id
 * and target. A first column other than "ok" counts as a refusal: its text becomes the whole
 * response, the response is ended and false is returned. An "ok" result or no row at all gives
 * true. sqltext prepares values for the quoted literals these command strings use.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class competence
{
    publicclass class1 = new publicclass();

    public competence()
	{

    }
    /// <summary>
    /// Doubles each single quote so a value stays inside a quoted SQL literal: "it's" becomes
    /// "it''s". Null is returned as null.
    /// </summary>
    internal static string sqltext(string value)
    {
        if (value == null)
            return null;
        return value.Replace("'", "''");
    }
    public bool file(string userid,string fileid)
    {
        publicclass.mysql sql1 = new publicclass.mysql(class1.zhong);
        System.Data.SqlClient.SqlDataReader read1 = sql1.setcommand("[file_competence] '" + sqltext(userid.Trim()) + "','" + sqltext(fileid.Trim()) + "'");
        // An empty result counts as allowed, just like "ok".
        if (read1.Read() && read1.GetValue(0).ToString().Trim() != "ok")
        {
            string message = read1.GetValue(0).ToString().Trim();
            // The connection is closed before the response is written, because Response.End stops
            // the request and code after it does not run.
            sql1.close();
            HttpContext.Current.Response.Clear();
            HttpContext.Current.Response.Write(message);
            HttpContext.Current.Response.End();
            return false;
        }
        sql1.close();
        return true;
    }
    public bool folder(string userid,string folder,string type)
    {
        publicclass.mysql sql1 = new publicclass.mysql(class1.zhong);
        // type is passed untrimmed; every caller shown passes "".
        System.Data.SqlClient.SqlDataReader read1 = sql1.setcommand("[folder_competence] '" + sqltext(userid.Trim()) + "','" + sqltext(folder.Trim()) + "','" + sqltext(type) + "'");
        if (read1.Read() && read1.GetValue(0).ToString().Trim() != "ok")
        {
            string message =  read1.GetValue(0).ToString().Trim();
            sql1.close();
            HttpContext.Current.Response.Clear();
            HttpContext.Current.Response.Write(message);
            HttpContext.Current.Response.End();
            return false;
        }
        sql1.close();

        return true; 

    }
    public bool Network(string userid,string Network)
    {
        publicclass.mysql sql1 = new publicclass.mysql(class1.zhong);
        System.Data.SqlClient.SqlDataReader read1 = sql1.setcommand("[Network_competence] '" + sqltext(userid.Trim()) + "','" + sqltext(Network.Trim()) + "'");
        if (read1.Read() && read1.GetValue(0).ToString().Trim() != "ok")
        {
            string message = read1.GetValue(0).ToString().Trim();
            sql1.close();
            HttpContext.Current.Response.Clear();
            HttpContext.Current.Response.Write(message);
            HttpContext.Current.Response.End();
            return false;
        }
        sql1.close();

        return true; 
    }
    
}
