/*
 * Edits web.config for an administrator: upload limit, request timeout, speed, space and three
 * text settings. On first load the boxes are filled from class1 values and from httpRuntime,
 * converting kilobytes to megabytes and seconds to minutes. gaoji_Click validates the numbers,
 * rewrites five appSettings entries and the httpRuntime element in memory, then saves the file
 * once. The admin check at the end of Page_Load ends the response before the filled page is
 * rendered.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Xml;

public partial class guanli_server : System.Web.UI.Page
{
    publicclass class1 = new publicclass();
    private static string SqlText(object value)
    {
        return Convert.ToString(value).Replace("'", "''");
    }
    protected void gaoji_Click(object sender, EventArgs e)
    {
        try
        {
            // Round-tripping through int.Parse normalises each box, so " 007 " becomes "7"; any
            // non-integer stops the handler before anything is written.
            TextBox1.Text = int.Parse(TextBox1.Text).ToString().Trim();
            TextBox2.Text = int.Parse(TextBox2.Text).ToString().Trim();
            TextBox3.Text = int.Parse(TextBox3.Text).ToString().Trim();
            TextBox4.Text = int.Parse(TextBox4.Text).ToString().Trim();
        }
        catch (Exception)
        {
            class1.showmessage("上传大小，时间，下载速度，用户空间大小必须为纯数字");
            return;
        }

        // 2047 MB becomes 2096128 KB once multiplied by 1024. The box is reset to the limit, but
        // nothing is saved until the button is pressed again.
        if (int.Parse(TextBox1.Text) > 2047)
        {
            class1.showmessage("上传文件最大值不能大于2047MB");
            TextBox1.Text = "2047";
            return;
        }

        try
        {
            XmlDocument xmldoc = new XmlDocument();
            XmlNode xmlnode = null;
            XmlNode xmlnodes = null;
            XmlElement item = null;

            xmldoc.Load(Server.MapPath("~/web.config"));

            // Each setting is replaced, not edited: the add element with that key is removed and a
            // new one is appended at the end of appSettings. If a key is absent the removal fails,
            // and the catch below reports failure. Nothing has been saved at that point, because
            // every change is still only in memory.
            xmlnode = xmldoc.SelectSingleNode("/configuration/appSettings/add[@key='maxspeed']");
            xmlnodes = xmldoc.SelectSingleNode("/configuration/appSettings");
            xmlnodes.RemoveChild(xmlnode);
            item = xmldoc.CreateElement("add");
            item.SetAttribute("key", "maxspeed");
            item.SetAttribute("value", TextBox3.Text);
            xmlnodes.AppendChild(item);

            xmlnode = xmldoc.SelectSingleNode("/configuration/appSettings/add[@key='maxsize']");
            xmlnodes = xmldoc.SelectSingleNode("/configuration/appSettings");
            xmlnodes.RemoveChild(xmlnode);
            item = xmldoc.CreateElement("add");
            item.SetAttribute("key", "maxsize");
            item.SetAttribute("value", TextBox4.Text);
            xmlnodes.AppendChild(item);

            xmlnode = xmldoc.SelectSingleNode("/configuration/appSettings/add[@key='servername']");
            xmlnodes = xmldoc.SelectSingleNode("/configuration/appSettings");
            xmlnodes.RemoveChild(xmlnode);
            item = xmldoc.CreateElement("add");
            item.SetAttribute("key", "servername");
            item.SetAttribute("value", servername.Text.Trim());
            xmlnodes.AppendChild(item);

            xmlnode = xmldoc.SelectSingleNode("/configuration/appSettings/add[@key='reg_userid']");
            xmlnodes = xmldoc.SelectSingleNode("/configuration/appSettings");
            xmlnodes.RemoveChild(xmlnode);
            item = xmldoc.CreateElement("add");
            item.SetAttribute("key", "reg_userid");
            item.SetAttribute("value", reg_userid.Text.Trim());
            xmlnodes.AppendChild(item);

            xmlnode = xmldoc.SelectSingleNode("/configuration/appSettings/add[@key='paykey']");
            xmlnodes = xmldoc.SelectSingleNode("/configuration/appSettings");
            xmlnodes.RemoveChild(xmlnode);
            item = xmldoc.CreateElement("add");
            item.SetAttribute("key", "paykey");
            item.SetAttribute("value", paykey.Text.Trim());
            xmlnodes.AppendChild(item);

            // The whole httpRuntime element is rebuilt, so only these three attributes remain.
            // Units follow the config: maxRequestLength is in kilobytes and executionTimeout in
            // seconds, e.g. 100 MB and 5 minutes are written as 102400 and 300.
            xmlnode = xmldoc.SelectSingleNode("/configuration/system.web/httpRuntime");
            xmlnodes = xmldoc.SelectSingleNode("/configuration/system.web");
            xmlnodes.RemoveChild(xmlnode);
            item = xmldoc.CreateElement("httpRuntime");
            item.SetAttribute("maxRequestLength", (int.Parse(TextBox1.Text) * 1024).ToString());
            item.SetAttribute("executionTimeout", (int.Parse(TextBox2.Text) * 60).ToString());
            item.SetAttribute("useFullyQualifiedRedirectUrl", "true");
            xmlnodes.AppendChild(item);

            // Saving web.config makes ASP.NET restart the application, which is when the new
            // values are read.
            xmldoc.Save(Server.MapPath("~/web.config"));

        }
        catch (Exception)
        {
            // Any failure from loading to saving lands here, and the success message below is
            // skipped.
            class1.showmessage("设置失败，可能您的服务器不支持fso权限");
            return;
        }
        class1.showmessage("设置成功");

    }
    protected void Page_Load(object sender, EventArgs e)
    {
        class1.input_check();
        if (!Page.IsPostBack)
        {
            
                    servername.Text = class1.servername;
                    reg_userid.Text = class1.reg_userid;
                    paykey.Text = class1.paykey;
             
                    string xPath = "/configuration/system.web/httpRuntime";

                    XmlDocument doc = new XmlDocument();
                    doc.Load(Server.MapPath("~/Web.Config"));
                        XmlNodeList nodeList = doc.SelectNodes(xPath);
                        XmlNodeReader reader1 = null;
                        int num = 0;
                        // Every httpRuntime element is read; if there are several, the boxes keep
                        // the last one's values.
                        for (num = 0; num < nodeList.Count; num++)
                        {
                             reader1 = new XmlNodeReader(nodeList[num]);
                            if (reader1.Read())
                            {
                                // A missing maxRequestLength falls back to 4096 KB, shown as 4;
                                // integer division drops fractions, so 10000 KB shows as 9.
                                TextBox1.Text = (int.Parse(reader1.GetAttribute("maxRequestLength") ?? "4096") / 1024).ToString().Trim();
                                TextBox2.Text = (int.Parse(reader1.GetAttribute("executionTimeout")) / 60).ToString().Trim();
                            }
                       }
                   
                    TextBox3.Text = class1.maxspeed.ToString();
                    TextBox4.Text = class1.maxsize.ToString();

          }
        publicclass.mycookie mycookie = new publicclass.mycookie();
        publicclass.mysql mysql = new publicclass.mysql(class1.zhong);
        // This check is outside the first-load block, so every postback is checked before its
        // click handler runs.
        if (mysql.setcommand("select id from [user] where (type='administrator' or type='administrators') and id='" + SqlText(mycookie.value("userid")) + "'").HasRows == false)
        {
            Response.Write("管理员信息不正确");
            mysql.close();
            Response.End();
        }
        mysql.close();
    }
}
