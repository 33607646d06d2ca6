/*
 * On first load, shows the upload size limit and issues a GUID upload ID; on submit, passes that
 * ID, the file name, client address and a text box value to FileClass.CreateFile and, if a number
 * returns, shows links to file.aspx for it.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class UploadPage : System.Web.UI.Page
{
    public string id = "";
    public publicclass Helpers = new publicclass();

    protected void Upload_Click(object sender, EventArgs e)
    {
        Helpers.input_check();
        FileClass class2 = new FileClass();
        string number = class2.CreateFile(UploadID.Value.Trim(), AttachFile.FileName.Trim(), Request.UserHostAddress.Trim(), TextBox3.Text.Trim());
        ResultTable.Visible = true;
        file.Style.Add("display","none");
        // A null number still shows the result table, but with no link filled in.
        if (number != null)
        {
            id = number;
            ResultLink.HRef = Helpers.up + "file.aspx?number=" + number;
            ResultLink.InnerHtml = Helpers.up + "file.aspx?number=" + number;
            TextBox1.Text = Helpers.up + "file.aspx?number=" + number;
        }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!this.Page.IsPostBack)
        {
            int max = Helpers.maxRequestLength;
            maxl.Text = max.ToString() + "KB";
            // The limit is in KB; integer division turns 2048 into 2MB and 1500 into 1MB, and
            // below 1024 the KB text stays.
            if (max / 1024 > 0)
            {
                maxl.Text = (max / 1024).ToString() + "MB";
            }
            UploadID.Value = System.Guid.NewGuid().ToString();
            Cache.Remove(UploadID.Value);
        }
        banbeng.Text = Helpers.banbeng();
        Page.Title = Helpers.servername + "-文件上传";
    }
}
