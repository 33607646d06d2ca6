/*
 * Upload page for signed-in users. Page_Load sends visitors with no userid cookie value to
 * vip-login.aspx, disables caching and creates a fresh UploadID on first load. The click passes
 * that ID and the user id to FileClass.CreateFile. maxRequestLength formats
 * Helpers.maxRequestLength for display.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;

public partial class upload : System.Web.UI.Page
{
    public publicclass Helpers = new publicclass();
    public string userid="";
    protected void Page_Load(object sender, EventArgs e)
    {
        Helpers.input_check();

        publicclass.mycookie user = new publicclass.mycookie();
        userid = user.value("userid");
        if (userid == "")
        {
            // Redirect with true ends the response here.
            Response.Redirect("vip-login.aspx", true);
            return;
        }


        //客户端缓存的关闭程序
        Response.Buffer = true;
        Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1);
        Response.Cache.SetExpires(System.DateTime.Now.AddDays(-1));
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
        Response.Cache.SetNoStore();
        
        //关闭程序结束
        if (!Page.IsPostBack)
        {
            UploadID.Value = Guid.NewGuid().ToString();
            // The progress branch in dunhuakuang reads Cache[UploadID], so any entry under the new
            // ID is removed first.
            Cache.Remove(UploadID.Value);
        }
        banbeng.Text = Helpers.banbeng();
    }

    protected void Upload_Click(object sender, EventArgs e)
    {
        FileClass up = new FileClass();
        // Page_Load runs before click handlers on postback, so userid already holds the cookie
        // value here.
        up.CreateFile(UploadID.Value.Trim(), AttachFile.FileName.Trim(), userid.Trim(),TextBox3.Text.Trim());
    }
    public string maxRequestLength()
    {
        string unit ="";
        int max = Helpers.maxRequestLength;
      
        unit=max.ToString()+"KB";
        // Integer division picks the unit: 2048 gives "2MB", 1536 gives "1MB" with the fraction
        // dropped, and 500 stays "500KB".
        if ((max/1024) > 0)
        {
            unit = (max / 1024).ToString() + "MB";
        }
        
        return unit;
    }
}
