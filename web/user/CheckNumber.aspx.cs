/*
 * Serves a small arithmetic challenge as an image. Two random digits from 1 to 9 become "c-d="
 * when the first is larger, or "c+d=" otherwise. The answer goes under "cn" into both a cookie and
 * session state, so either can be compared with what the user types. The expression is drawn in
 * white on an 18-pixel-high bitmap and written out as JPEG bytes.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web.SessionState;

public partial class user_CheckNumber : System.Web.UI.Page
{
    publicclass class1 = new publicclass();

    protected void Page_Load(object sender, EventArgs e)
    {
        class1.input_check();
        
        String Code;

        System.Random  rm = new System.Random();
        // Next(1, 10) yields 1 through 9, so the subtraction branch never goes negative and a sum
        // is at most 18; equal digits such as 5 and 5 take the addition branch and give "5+5="
        // with answer 10.
        int  c = rm.Next(1, 10); 
        int d = rm.Next(1, 10);

        

        //随机生成验证码
        if (c > d)
        {
            Code = c.ToString().Trim() + "-" + d.ToString().Trim() + "=";
            publicclass.mycookie mc = new publicclass.mycookie();
            mc.addcookie("cn",(c - d).ToString().Trim());
            Session["cn"] = (c - d).ToString().Trim();
        }
        else
        {
            Code = c.ToString().Trim() + "+" + d.ToString().Trim() + "=";
            publicclass.mycookie mc = new publicclass.mycookie();
            mc.addcookie("cn", (c + d).ToString().Trim());
            Session["cn"] = (c + d).ToString().Trim();
        }


        //生成图片
        Bitmap b = null;
        Graphics g = null;
        MemoryStream m = null;

        // Each character gets 12 pixels; "7-3=" has length 4, so the image is 48 by 18.
        int span = Code.Length * 12;//图片宽度

        b = new Bitmap(span, 18);
        g = Graphics.FromImage(b);


        //把验证码转换成图片的过程
        Font F = new Font("Arial Black", 10.0f);
        SolidBrush SB = new SolidBrush(Color.White);
        g.DrawString(Code, F, SB, 0, 0);

   
       
        m = new MemoryStream();
        b.Save(m, ImageFormat.Jpeg);

        // ClearContent drops any buffered page output, so the body holds only the JPEG bytes, and
        // Response.End stops the page before markup can follow.
        Response.ClearContent();
        Response.ContentType = "image/Jpeg";
        Response.BinaryWrite(m.ToArray());
        g.Dispose();
        b.Dispose();
        F.Dispose();
        SB.Dispose();
        Response.End();
    }
}
