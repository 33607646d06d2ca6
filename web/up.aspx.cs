/*
 * Anonymous upload page. First load stores a new GUID in UploadID and fills the version label. The
 * click passes that ID, the file name, the client address and the TextBox3 text to
 * FileClass.CreateFile.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class UploadPage : System.Web.UI.Page
{
    public publicclass Helpers = new publicclass();
   
    protected void Upload_Click(object sender, EventArgs e)
    {
        Helpers.input_check();

        FileClass up = new FileClass();
        string id=null;
        // The result panel is shown even when CreateFile returns null; only a non-null id fills
        // TextBox1 with the file.aspx link.
        id=up.CreateFile(UploadID.Value.Trim(), AttachFile.FileName.Trim(), Request.UserHostAddress.Trim(), TextBox3.Text.Trim());
        t1.Visible = true;
        file.Style.Add("display", "none");
        if (id != null)
        {
            TextBox1.Text = Helpers.up + "file.aspx?number=" + id;
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            UploadID.Value = Guid.NewGuid().ToString();
            banbeng.Text = Helpers.banbeng();
        }
    }
}
