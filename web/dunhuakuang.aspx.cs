/*
 * Serves small HTML fragments for a client-side dialog, choosing one by the "caozuo" request
 * value. Page_Load first calls Helpers.input_check and turns off client and proxy caching. It then
 * compares caozuo with each known value, and the matching branch clears the response, writes its
 * markup and ends the request. The folder-name and publish dialogs put request values,
 * HTML-encoded, into inputs whose buttons call script functions on the parent page. The network
 * and share cases wrap pages under Network/ in a full-size iframe, and the "jindu" case writes a
 * progress pair read from the cache.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class dunhuakuang : System.Web.UI.Page
{
    publicclass Helpers = new publicclass();
    protected void Page_Load(object sender, EventArgs e)
    {
        Helpers.input_check();


        //客户端缓存的关闭程序
        Response.Buffer = true;
        // A backdated expiry together with the no-cache and no-store headers stops browsers and
        // proxies from reusing a fragment, so every dialog request reaches the server again.
        Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1);
        Response.Cache.SetExpires(System.DateTime.Now.AddDays(-1));
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
        Response.Cache.SetNoStore();

        //关闭程序结束

        string caozuo = Convert.ToString(Request["caozuo"]);

        //新建文件夹1
        if (caozuo == "xinjian")
        {
            xinjian();
        }
        //修改文件夹2
        if (caozuo == "gaiming")
        {
            // Both the wenjianjia value and the query-string name must be present; if either is
            // missing, Trim runs on null and throws before any dialog is written.
            gaiming(Request["wenjianjia"].Trim(), Server.UrlDecode(Request.QueryString["name"]).Trim());
        }
        //文件发布3
        if (caozuo == "fabu")
        {
            // Needs both file and name; the id from file is what the publish links below are built
            // from.
            ShowPublishDialog(Request["file"].Trim(), Server.UrlDecode(Request.QueryString["name"]).Trim());
        }
        //建立 内网4
        if (caozuo == "Create_Network")
        {
            Create_Network();
        }
        //进入 内网5
        if (caozuo == "Enter_Network")
        {
            Enter_Network();
        }

        //设置内网6
        if (caozuo == "set_Network")
        {
            set_Network();
        }

        //共享文件夹7
        if (caozuo == "Share_folder")
        {
            Share_folder();
        }

        //上传进度8 (myHttpModule 记在 Cache[UploadID]，没有时不写)
        if (caozuo == "jindu")
        {
            // The key is the UploadID the client sends, so that value is required. The as cast
            // yields null when no entry exists, in which case the response body stays empty. When
            // an entry exists, the two values are written separated by a single space.
            jindu jinduinfo = Cache[Request["UploadID"].Trim()] as jindu;
            if (jinduinfo != null)
                Response.Write(jinduinfo.getbili() + " " + jinduinfo.getbiaozhun());
        }
    }
    //新建文件夹
    protected void xinjian()
    {
        // Clear discards anything already buffered so this fragment is the whole body. The OK
        // button closes the dialog and hands the text box value to the client-side xinjian
        // function.
        Response.Clear();
        Response.Write("<table border='0' cellpadding ='0' cellspacing ='0' style =' width : 100% ; height : 100% ; text-align : center ; vertical-align : middle '>");
        Response.Write("<tr><td style='color : #000000'>请输入新文件夹名：<input id='xinjian_text1' type='text' maxlength='50' value='新建文件夹'/></td></tr>");
        Response.Write("<tr><td style='background-color : #f0f0f0 ;'>");
        Response.Write("<input type='button' value='确定' onclick=\"yingyong_close();xinjian(xinjian_text1.value);\"/>" +
                       "<input type='button' value='取消' onclick=\"yingyong_close();\"/>");
        Response.Write("</td></tr></table>");
        Response.End();
    }
    //修改文件夹
    protected void gaiming(string id, string name)
    {
        Response.Clear();
        Response.Write("<table border='0' cellpadding ='0' cellspacing ='0' style =' width : 100% ; height : 100% ; text-align : center ; vertical-align : middle '>");
        // Both values are HTML-encoded because they sit inside single-quoted attributes. The
        // hidden field carries the folder id, so OK can pass the id and the edited name together
        // to cm.
        Response.Write("<tr><td style='color : #000000'><input type='hidden' id='gaiming_h1' value='" + HttpUtility.HtmlEncode(id.Trim()) + "' />请输入新文件夹名：<input id='gaiming_text1' type='text' maxlength='50' value='" + HttpUtility.HtmlEncode(name.Trim()) + "'/></td></tr>");
        Response.Write("<tr><td style='background-color : #f0f0f0 ;'>");
        Response.Write("<input type='button' value='确定' onclick=\"yingyong_close();cm(gaiming_h1.value,gaiming_text1.value);\"/>" +
                       "<input type='button' value='取消' onclick=\"yingyong_close();\"/>");
        Response.Write("</td></tr></table>");
        Response.End();
    }
    //文件发布
    protected void ShowPublishDialog(string id, string name)
    {
        Response.Clear();
        Response.Write("你的文件" + HttpUtility.HtmlEncode(name.Trim()) + "<br />的网络地址为:<br />");
        // The link target and its visible text are the same address, Helpers.up +
        // "file.aspx?number=" + id. For example, id 42 gives {up}file.aspx?number=42, which
        // FileDownloadPage reads from its number parameter.
        Response.Write("<a href='" + Helpers.up + "file.aspx?number=" + HttpUtility.HtmlEncode(id.Trim()) + "' target ='_blank'>" + Helpers.up + "file.aspx?number=" + HttpUtility.HtmlEncode(id.Trim()) + "</a><br />");
        Response.Write("复制以下地址，进行发布:<br />");
        Response.Write("<input type='text' value='" + Helpers.up + "file.aspx?number=" + HttpUtility.HtmlEncode(id.Trim()) + "' style='width:400px'/><br />");
        // The typed address is escaped in the browser. The id goes through Network_Network.jsattr
        // because it sits inside a script string within an attribute. The reply is shown in the
        // email_huifu div written just after.
        Response.Write("<input type =\"text\" value=\"在此输入邮箱地址,发送邮件提醒好友\" id=\"Address\" style=\"width: 256px\" onmousedown=\"document.getElementById('Address').value='';\"" +
        "/><input type =\"button\" value=\"发送\" onclick=\"email_huifu.innerHTML='正在发送邮件...';makeRequest('"+Helpers.up+"user/send_mail.aspx?Address='+escape(document.getElementById('Address').value)+'&file="+Network_Network.jsattr(id.Trim())+"',email_huifu);\"/>");
        Response.Write("<div id=\"email_huifu\"></div>");
        Response.End();
    }
    //创建内网
    protected void Create_Network()
    {
        Response.Clear();
        Response.Write("<iframe src=\"Network/Create_Network.aspx\" allowTransparency=\"true\"  width =\"100%\" height =\"100%\" frameborder=\"0\"></iframe>");
        Response.End();
    }
    //进入内网
    protected void Enter_Network()
    {
        Response.Clear();
        Response.Write("<iframe src=\"Network/Enter_Network.aspx\" allowTransparency=\"true\"  width =\"100%\" height =\"100%\" frameborder=\"0\"></iframe>");
        Response.End();
    }

    //设置内网
    protected void set_Network()
    {
        Response.Clear();
        // The folder value is URL-encoded so it stays a single query parameter of the framed page;
        // a missing folder makes Trim throw.
        Response.Write("<iframe src=\"Network/set_Network.aspx?folder=" + HttpUtility.UrlEncode(Request["folder"].Trim()) + "\" allowTransparency=\"true\"  width =\"100%\" height =\"100%\" frameborder=\"0\"></iframe>");
        Response.End();
    }

    //共享文件夹
    protected void Share_folder()
    {
        Response.Clear();
        Response.Write("<iframe src=\"Network/Share_folder.aspx?folder=" + HttpUtility.UrlEncode(Request["folder"].Trim()) + "\" allowTransparency=\"true\"  width =\"100%\" height =\"100%\" frameborder=\"0\"></iframe>");
        Response.End();
    }
}
