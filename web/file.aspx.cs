/*
 * Shows one stored file's details and delivers its bytes, with an optional password, resumable
 * ranges and a speed limit. On first load Page_Load finds the record from the number or file query
 * value, trying the cache before building a new record, and fills the labels. It keeps the stored
 * path and password in view state so they survive the button postback. Unprotected image-type
 * files are streamed at once, and unprotected requests with a Range header resume directly.
 * Otherwise the page renders and Button1_Click checks the password before streaming through
 * responfile, whose loop feeds a per-client cache entry that maxspeed reads to pause it.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

public partial class FileDownloadPage : System.Web.UI.Page
{
    public publicclass Helpers = new publicclass();
    /// <summary>
    /// Set only on first load and restored from view state on postback, which Button1_Click depends
    /// on. Returns "" when unset, so "" means the file has no password.
    /// </summary>
    private string mima
    {
        get
        {
            if (ViewState["mima"] == null)
                return "";
            else
                return (string)ViewState["mima"];
        }
        set
        {
            ViewState["mima"] = value;
        }
    }
    /// <summary>
    /// The stored path under Helpers.save, kept in view state so responfile can still open the file
    /// during the postback.
    /// </summary>
    private string dizhi
    {
        get
        {
            if (ViewState["dizhi"] == null)
                return "";
            else
                return (string)ViewState["dizhi"];
        }
        set
        {
            ViewState["dizhi"] = value;
        }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        Helpers.input_check();

        FileClass.fileinfo f = null;
        banbeng.Text = Helpers.banbeng();
        if (!Page.IsPostBack)
        {
            string number = "";
            if (Request.QueryString["number"] != null)
            {
                number = Request.QueryString["number"];
            }
            // When both parameters are present, file wins because it is assigned second.
            if (Request.QueryString["file"] != null)
            {
                number = Request.QueryString["file"];
            }
            // The lookup uses the trimmed number, while entries are stored under f.id, so a cache
            // hit happens only when the two match exactly.
            if (Cache[number.Trim()] != null)
            {
                f = (FileClass.fileinfo)Cache[number.Trim()];
            }
            else
            {
                f = new FileClass.fileinfo(number);
                if (f.id != "")
                {
                    // Absolute expiry is DateTime.MaxValue with a three-minute sliding window, so
                    // the record stays cached while it is read at least every three minutes.
                    Cache.Insert(f.id.Trim(), f, null, DateTime.MaxValue, TimeSpan.FromMinutes(3));
                }
                else
                {
                    // Redirect(string) ends the response, so the label code below never runs for
                    // an empty record.
                    Response.Redirect("err.htm");
                }

            }
            Label1.Text = f.id.Trim();
            Label2.Text = f.name.Trim();
            Label3.Text = f.size.Trim();
            Label4.Text = f.type.Trim();

            Label6.Text = f.liang.Trim();
            Label7.Text = f.owner.Trim();
            dizhi = f.dizhi.Trim();
            mima = f.mima.Trim();
            if (mima != "")
            {
                tr1.Visible = true;
            }
            // The read_file procedure gets the id and the client address with single quotes
            // doubled. The file is then written whole, without rendering the page.
            if (Helpers.type(Label4.Text.Trim()) == "image.gif" && mima == "")
            {
                publicclass.mysql sql = new publicclass.mysql(Helpers.zhong);
                sql.setcommand("EXEC [read_file] '" + Label1.Text.Trim().Replace("'", "''") + "','" + Request.UserHostAddress.Trim().Replace("'", "''") + "'");
                sql.close();
                responfile(false);
                return;
            }
            // A protected file never reaches this path; it always goes through the password
            // postback.
            if (mima == "" && Request.Headers["Range"] != null)
            {
                responfile(true);
                return;
            }
            Page.Title = Label2.Text + " in " + Helpers.servername;

        }


    }
    //输出文件
    protected void responfile(bool duan)
    {
        // duan=false writes the whole file in one WriteFile call and ends the response.
        if (!duan)
        {
            Response.WriteFile(Helpers.save + dizhi);
            Response.End();
        }
        else
        {
            Response.AddHeader("Accept-Ranges", "bytes");
            Response.AppendHeader("ETag", "\"" + Label1.Text.Trim() + "\"");
            long startpos = 0;
            if (Request.Headers["Range"] != null)
            {
                Response.StatusCode = 206;
                // A header such as "bytes=1000-" splits into "bytes", "1000" and "", so startpos
                // becomes 1000. The end bound is ignored and everything from startpos is sent. A
                // header with nothing after '=' makes Convert.ToInt64 throw.
                string[] range = Request.Headers["Range"].Split(new char[] { '=', '-' });
                startpos = Convert.ToInt64(range[1]);
            }
            Response.ContentType = "application/octet-stream";
            Response.AddHeader("content-disposition", "attachment;filename=" + Server.UrlEncode(Label2.Text));
            System.IO.FileStream fs = new System.IO.FileStream(Helpers.save + dizhi, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            // Length of the remaining bytes: a 5000-byte file resumed at 1000 reports 4000.
            Response.AddHeader("Content-length", (fs.Length - startpos).ToString().Trim());
            byte[] buffer = new byte[10240];
            int count = 0;
            fs.Position = startpos;
            downjindu node;
            // Stops at end of file or as soon as the client disconnects; each 10 KB chunk is
            // flushed before the speed bookkeeping.
            while ((count = fs.Read(buffer, 0, buffer.Length)) > 0 && Response.IsClientConnected)
            {
                Response.OutputStream.Write(buffer, 0, count);
                Response.Flush();

                // The per-client node is keyed by the client address alone and gains count/1024
                // whole kilobytes, so a final chunk under 1024 bytes adds 0. Re-inserting with a
                // one-second sliding expiry keeps the node alive only while chunks keep flowing.
                if (Cache[Request.UserHostAddress.Trim()] == null)
                {
                    node = new downjindu();
                    node.addil(count / 1024);
                    Cache.Insert(Request.UserHostAddress.Trim(), node, null, DateTime.MaxValue, TimeSpan.FromSeconds(1));
                }
                else
                {
                    node = (downjindu)Cache[Request.UserHostAddress.Trim()];
                    node.addil(count / 1024);
                    Cache.Insert(Request.UserHostAddress.Trim(), node, null, DateTime.MaxValue, TimeSpan.FromSeconds(1));
                }
                // A second key, address_id, holds "1" with an absolute expiry two seconds ahead
                // and no sliding window, refreshed on every chunk.
                Cache.Insert(Request.UserHostAddress.Trim() + "_" + Label1.Text.Trim(), "1", null, DateTime.Now.AddSeconds(2), TimeSpan.FromSeconds(0));
                // Waits in one-second steps until maxspeed no longer reports this client over the
                // limit.
                while (maxspeed())
                {
                    System.Threading.Thread.Sleep(1000);
                }
            }
            fs.Close();
            Response.Close();
        }

    }
    //下载按钮
    protected void Button1_Click(object sender, EventArgs e)
    {
            // Helpers.jiami of the typed text must equal the stored mima. On a mismatch, td1 gets
            // a red border, Label5 shows the error and nothing is streamed.
            if (Helpers.jiami(TextBox1.Text) != mima)
            {
                this.td1.Style.Add("border", "#ff0000 thin solid");
                Label5.Text = "下载密码错误，请输入正确的密码";
                Label5.Visible = true;
                return;
            }
            else
            {
                publicclass.mysql sql = new publicclass.mysql(Helpers.zhong);
                sql.setcommand("EXEC [read_file] '" + Label1.Text.Trim().Replace("'", "''") + "','" + Request.UserHostAddress.Trim().Replace("'", "''") + "'");
                sql.close();
            }
            // A passing check always streams through the ranged branch, which adds the
            // Accept-Ranges and ETag headers.
            responfile(true);
    }

    //下载限速判断
    protected bool maxspeed()
    {
        // A limit of 0 turns throttling off.
        if (Helpers.maxspeed == 0)
        {
            return false;
        }
       
        // A missing node, for example one that expired after a second with no chunks, counts as
        // under the limit.
        if (Cache[Request.UserHostAddress.Trim()] != null)
        {
            downjindu node = (downjindu)Cache[Request.UserHostAddress.Trim()];
            if (node.speed() > Helpers.maxspeed)
            {
             
                return true;
            }
        }
        return false;
    }
}
