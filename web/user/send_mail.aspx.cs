/*
 * Emails a file-sharing notice. Page_Load passes the URL-decoded Address and the file query values
 * to send_mail, which looks up the file name by id and builds a gb2312 HTML message with links
 * based on class1.up. The message is sent over SMTP using the smtpfile and smtppassword app
 * settings, and a short plain-text result is written. A missing query value makes Trim throw
 * before anything is sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Net;
using System.Net.Mail;
using System.Data.SqlClient;


public partial class user_send_mail : System.Web.UI.Page
{
    publicclass class1 = new publicclass();

    protected void Page_Load(object sender, EventArgs e)
    {
        class1.input_check();

        
        send_mail(Server.UrlDecode(Request.QueryString["Address"].Trim()), Request.QueryString["file"].Trim());
    }

    protected void send_mail(String Address,String file)
    {
        string mci_up = class1.up;
        
        //处理地址
        mci_up = mci_up.Trim();
        int m = mci_up.Length - 2;
        while (m >= 0 && mci_up.Substring(m, 1) != "/")
        {
            m--;
        }
        m++;
        mci_up = mci_up.Remove(m);

        publicclass.mysql sql = new publicclass.mysql(class1.zhong);
        SqlDataReader dr = sql.setcommand("select [name] from [file] where [id]='" + file.Trim().Replace("'", "''") + "'");

        // Mail is sent only when the id matches a row; otherwise the failure text is written
        // instead.
        if (dr.Read())
        {
            MailAddress from = new MailAddress("file@mail.filestore.example", "N-SAVE文件管理组");
            MailAddress to = new MailAddress(Address.Trim());

            MailMessage mm = new MailMessage(from, to);
            mm.Subject = "文件共享通知";
            mm.Body = "此邮箱为系统邮箱，不支持回复<br /><br />";
            mm.Body = mm.Body + "您的好友向您共享了一个文件：" + dr.GetValue(0).ToString().Trim() + "<br />";
            mm.Body = mm.Body + "文件被存储于<a href=\"" + mci_up + "file.aspx?number=" + file.Trim() + "\" target=\"_blank\">" + mci_up + "file.aspx?number=" + file.Trim() + "</a><br />";
            mm.Body = mm.Body + "您可以通过迅雷，快车等下载工具下载<br />";
            mm.Body = mm.Body + "如果您也想使用此文件服务，可以访问<a href=\"" + mci_up + "up.aspx\" target=\"_blank\">" + mci_up + "up.aspx</a><br />";
            mm.Body = mm.Body + "如果您成为注册用户，可以得到更好的文件上传，管理服务，注册地址:<br /><a href=\"" + mci_up + "vip-login.aspx\" target=\"_blank\">" + mci_up + "vip-login.aspx</a><br />";
            // The subject and body are both encoded as gb2312 so the Chinese text arrives intact.
            mm.SubjectEncoding = System.Text.Encoding.GetEncoding("gb2312");
            mm.BodyEncoding = System.Text.Encoding.GetEncoding("gb2312");
            mm.IsBodyHtml = true;
            mm.Priority = MailPriority.Normal;
            SmtpClient client = new SmtpClient();
            client.UseDefaultCredentials = false;
            client.Credentials = new NetworkCredential(System.Configuration.ConfigurationManager.AppSettings["smtpfile"], System.Configuration.ConfigurationManager.AppSettings["smtppassword"]);
            client.DeliveryMethod = SmtpDeliveryMethod.Network;
            // On a send failure, the message and reader are released before the exception is
            // rethrown, so the success text is never written.
            try { client.Send(mm); }
            catch { mm.Dispose(); sql.close(); throw; }
            mm.Dispose();
            sql.close();

            // Response.End ends the request right after the plain-text result, in both branches.
            Response.Clear();
            Response.Write("邮件发送成功");
            Response.End();
        }
        else
        {
            sql.close();
            Response.Clear();
            Response.Write("邮件发送件败");
            Response.End();
        }
    }
}
