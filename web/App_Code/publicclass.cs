/*
 * Gathers the site's shared helpers: settings read from Web.config's appSettings and httpRuntime,
 * a reversible position-dependent character encoding (jiami/jiemi), file-extension icon lookup and
 * request input screening. It also nests small helpers for database access, tagged-string storage
 * and HMAC-checked cookies. userclass builds on them: each account method opens a
 * publicclass.mysql on the decoded connection string zhong, runs a stored procedure or
 * parameterized statement, and on success may write the userid cookie through mycookie. mysql
 * reuses one connection, so a reader from one setcommand must be finished before the next
 * setcommand on the same object. downjindu separately averages a running total over elapsed
 * seconds.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;//用于html的编译
using System.Net;//用于email的使用
using System.Net.Mail;//用于email的使用
using System.Data;
using System.Data.SqlClient;
using System.Configuration;//用于.net中的配置文件
using System.Web.Security;
using System.Xml;
public class publicclass
{
    /// <summary>
    /// 返回paykey的值
    /// </summary>
    public string paykey
    {
        get
        {
            // The appSettings indexer returns null for a missing key, so ToString throws; the key
            // must exist.
            return System.Configuration.ConfigurationManager.AppSettings["paykey"].ToString();
        }
    }
    public string reg_userid
    {
        get
        {
            return System.Configuration.ConfigurationManager.AppSettings["reg_userid"].ToString();
        }
    }
    public string servername
    {
        get
        {
            return System.Configuration.ConfigurationManager.AppSettings["servername"].ToString();
        }
    }
    /// <summary>
    /// 返回用户的最大储存空间
    /// </summary>
    public int maxsize
    {
        get
        {
            // int.Parse throws if the key is missing or not a whole number; userclass.Registered
            // passes this value as the new account's @size.
            return int.Parse(System.Configuration.ConfigurationManager.AppSettings["maxsize"]);
        }
    }
    /// <summary>
    /// 返回用户上传时最大使用的容量
    /// </summary>
    public int maxRequestLength
    {
        get
        {
            // Stays 0 when Web.Config has no httpRuntime element, so callers can get 0 rather than
            // the 4096 default.
            int length = 0;
            string xmlPath = "/configuration/system.web/httpRuntime";
            XmlDocument xmlDoc = new XmlDocument();
            // Reads the root Web.Config file as plain XML instead of going through the
            // configuration API, so only that one file is consulted.
            xmlDoc.Load(HttpContext.Current.Server.MapPath("~/Web.Config"));

            XmlNodeList xmlNode = xmlDoc.SelectNodes(xmlPath);
            XmlNodeReader xmlRead = null;
            int count = 0;
            // Each matching node overwrites length, so if several httpRuntime elements exist the
            // last one wins.
            for (count = 0; count < xmlNode.Count; count++)
            {
                xmlRead = new XmlNodeReader(xmlNode[count]);
                // Read moves the reader onto the element itself, which GetAttribute needs before
                // it can see the element's attributes.
                if (xmlRead.Read())
                {
                    length = int.Parse(xmlRead.GetAttribute("maxRequestLength") ?? "4096");//没有写时为ASP.NET的默认值4096KB
                }
            }
            return length;
        }
    }
    /// <summary>
    /// 返回最大上传宽带
    /// </summary>
    public int maxspeed
    {
        get
        {
            return int.Parse(System.Configuration.ConfigurationManager.AppSettings["maxspeed"]);
        }
    }
    /// <summary>
    /// 返回数据库连接字符串
    /// </summary>
    public string zhong
    {
        get
        {
            // The setting is stored in jiami form and decoded here on every access.
            return jiemi(System.Configuration.ConfigurationManager.AppSettings["sqlconn"]);
        }
    }
    public string ExtenName
    {
        get
        {
            return jiemi(System.Configuration.ConfigurationManager.AppSettings["ExtenName"]);
        }
    }
    public string save
    {
        get
        {
            // An empty setting falls back to the site's file folder mapped to a disk path. A
            // missing key gives null, which is not equal to "", so it goes to jiemi and yields "".
            if (System.Configuration.ConfigurationManager.AppSettings["save"] == "")
                return HttpContext.Current.Server.MapPath("~/file/");
            else
                return jiemi(System.Configuration.ConfigurationManager.AppSettings["save"]);
        }
    }
    /// <summary>
    /// 获取网上上一个目录的位置
    /// </summary>
    public string up
    {
        get
        {

            string url = HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Path);//不含查询串，其中的/不算
            int psi = 0;
            for (; url.IndexOf("/", psi) > 0;
                psi = url.IndexOf("/", psi), psi++) ;
            /*这个循环用于取url的长度*/
            return url.Remove(psi);
        }
    }
    /// <summary>
    /// Shifts one character forward by i places in the 36-symbol ring of digits then lowercase
    /// letters; jiami passes the character's index as i.
    /// </summary>
    private string yiwei1(string zifu, int i)
    {
        #region 这段代码位进行判断程序 对照的的位置加i
        // duizhao returns 1024 for any character outside 0-9 and a-z, and such characters pass
        // through unshifted.
        int sum = duizhao(zifu);

        if (sum != 1024)
        {
            sum = sum + i;
            // Wraps around the ring, e.g. "z" (35) at index 3 gives 38 % 36 = 2, so "2".
            sum = sum % 36;
            zifu = duizhao(sum);
        }
        #endregion
        return zifu;
    }
    private string yiwei2(string zifu, int i)
    {
        int sum = duizhao(zifu);

        if (sum != 1024)
        {
            sum = sum - i;
            // Adds 36 until the value is non-negative, undoing yiwei1's wrap; for "2" at index 3,
            // 2-3 = -1 becomes 35, so "z".
            for (; sum < 0; sum = sum + 36) ;
            sum = sum % 36;
            zifu = duizhao(sum);
        }
        return zifu;
    }
    /// <summary>
    /// Maps 0-9 to digit characters and 10-35 to "a"-"z"; anything else returns "kk".
    /// </summary>
    private string duizhao(int a)
    {
        #region 这是一个进数字与字母的对照表
        if (a == 0)
            return "0";
        else if (a == 1)
            return "1";
        else if (a == 2)
            return "2";
        else if (a == 3)
            return "3";
        else if (a == 4)
            return "4";
        else if (a == 5)
            return "5";
        else if (a == 6)
            return "6";
        else if (a == 7)
            return "7";
        else if (a == 8)
            return "8";
        else if (a == 9)
            return "9";
        else if (a == 10)
            return "a";
        else if (a == 11)
            return "b";
        else if (a == 12)
            return "c";
        else if (a == 13)
            return "d";
        else if (a == 14)
            return "e";
        else if (a == 15)
            return "f";
        else if (a == 16)
            return "g";
        else if (a == 17)
            return "h";
        else if (a == 18)
            return "i";
        else if (a == 19)
            return "j";
        else if (a == 20)
            return "k";
        else if (a == 21)
            return "l";
        else if (a == 22)
            return "m";
        else if (a == 23)
            return "n";
        else if (a == 24)
            return "o";
        else if (a == 25)
            return "p";
        else if (a == 26)
            return "q";
        else if (a == 27)
            return "r";
        else if (a == 28)
            return "s";
        else if (a == 29)
            return "t";
        else if (a == 30)
            return "u";
        else if (a == 31)
            return "v";
        else if (a == 32)
            return "w";
        else if (a == 33)
            return "x";
        else if (a == 34)
            return "y";
        else if (a == 35)
            return "z";
        #endregion
        return "kk";
    }
    /// <summary>
    /// Inverse of the int overload; uppercase letters, other symbols and strings longer than one
    /// character all return the 1024 sentinel.
    /// </summary>
    private int duizhao(string a)
    {
        #region 这是一个进数字与字母的对照表
        if (a == "0")
            return 0;
        else if (a == "1")
            return 1;
        else if (a == "2")
            return 2;
        else if (a == "3")
            return 3;
        else if (a == "4")
            return 4;
        else if (a == "5")
            return 5;
        else if (a == "6")
            return 6;
        else if (a == "7")
            return 7;
        else if (a == "8")
            return 8;
        else if (a == "9")
            return 9;
        else if (a == "a")
            return 10;
        else if (a == "b")
            return 11;
        else if (a == "c")
            return 12;
        else if (a == "d")
            return 13;
        else if (a == "e")
            return 14;
        else if (a == "f")
            return 15;
        else if (a == "g")
            return 16;
        else if (a == "h")
            return 17;
        else if (a == "i")
            return 18;
        else if (a == "j")
            return 19;
        else if (a == "k")
            return 20;
        else if (a == "l")
            return 21;
        else if (a == "m")
            return 22;
        else if (a == "n")
            return 23;
        else if (a == "o")
            return 24;
        else if (a == "p")
            return 25;
        else if (a == "q")
            return 26;
        else if (a == "r")
            return 27;
        else if (a == "s")
            return 28;
        else if (a == "t")
            return 29;
        else if (a == "u")
            return 30;
        else if (a == "v")
            return 31;
        else if (a == "w")
            return 32;
        else if (a == "x")
            return 33;
        else if (a == "y")
            return 34;
        else if (a == "z")
            return 35;
        #endregion
        return 1024;
    }
    /// <summary>
    /// Expands one character into a distinct two-letter code, so jiemi1 can map each code back.
    /// Characters without a code become "k" plus the character, which also keeps the output at two
    /// characters.
    /// </summary>
    private string jiami1(string a)
    {
        #region 用于把字符串变成加密字符串
        if (a == "0")
            return "aa";
        else if (a == "1")
            return "ab";
        else if (a == "2")
            return "bb";
        else if (a == "3")
            return "bc";
        else if (a == "4")
            return "cc";
        else if (a == "5")
            return "cd";
        else if (a == "6")
            return "da";
        else if (a == "7")
            return "db";
        else if (a == "8")
            return "dc";
        else if (a == "9")
            return "dd";
        else if (a == "a")
            return "fa";
        else if (a == "b")
            return "fb";
        else if (a == "c")
            return "fc";
        else if (a == "d")
            return "fd";
        else if (a == "e")
            return "ff";
        else if (a == "f")
            return "ga";
        else if (a == "g")
            return "gb";
        else if (a == "h")
            return "gc";
        else if (a == "i")
            return "gd";
        else if (a == "j")
            return "ge";
        else if (a == "k")
            return "gf";
        else if (a == "l")
            return "gg";
        else if (a == "m")
            return "ha";
        else if (a == "n")
            return "hb";
        else if (a == "o")
            return "hc";
        else if (a == "p")
            return "hd";
        else if (a == "q")
            return "he";
        else if (a == "r")
            return "hf";
        else if (a == "s")
            return "hg";
        else if (a == "t")
            return "hh";
        else if (a == "u")
            return "ia";
        else if (a == "v")
            return "ib";
        else if (a == "w")
            return "ic";
        else if (a == "x")
            return "id";
        else if (a == "y")
            return "ie";
        else if (a == "z")
            return "if";
        #endregion 
        return "k" + a;
    }
    /// <summary>
    /// Shifts each character by its own index with yiwei1, then expands it with jiami1. "ab"
    /// becomes "a" then "fa", and "b" shifted by 1 becomes "c" then "fc", giving "fafc". Unlike
    /// jiemi it has no null check, so null input throws.
    /// </summary>
    public string jiami(string yuanwen)
    {
        #region 用加密过程
        int i;
        string zifu;
        string miwen = "";
        // Every input character yields exactly two output characters, so the result is twice the
        // input length.
        for (i = 0; i <= yuanwen.Length - 1; i++)
        {
            zifu = yuanwen.Substring(i, 1);
            zifu = yiwei1(zifu, i);
            zifu = jiami1(zifu);
            miwen = miwen + zifu;
        }
        #endregion
        return miwen;
    }
    /// <summary>
    /// The fallback takes the second character, which reverses jiami1's "k" plus character form.
    /// </summary>
    private string jiemi1(string a)
    {
        #region 加密过程中消除乱子
        if (a == "aa")
            return "0";
        else if (a == "ab")
            return "1";
        else if (a == "bb")
            return "2";
        else if (a == "bc")
            return "3";
        else if (a == "cc")
            return "4";
        else if (a == "cd")
            return "5";
        else if (a == "da")
            return "6";
        else if (a == "db")
            return "7";
        else if (a == "dc")
            return "8";
        else if (a == "dd")
            return "9";
        else if (a == "fa")
            return "a";
        else if (a == "fb")
            return "b";
        else if (a == "fc")
            return "c";
        else if (a == "fd")
            return "d";
        else if (a == "ff")
            return "e";
        else if (a == "ga")
            return "f";
        else if (a == "gb")
            return "g";
        else if (a == "gc")
            return "h";
        else if (a == "gd")
            return "i";
        else if (a == "ge")
            return "j";
        else if (a == "gf")
            return "k";
        else if (a == "gg")
            return "l";
        else if (a == "ha")
            return "m";
        else if (a == "hb")
            return "n";
        else if (a == "hc")
            return "o";
        else if (a == "hd")
            return "p";
        else if (a == "he")
            return "q";
        else if (a == "hf")
            return "r";
        else if (a == "hg")
            return "s";
        else if (a == "hh")
            return "t";
        else if (a == "ia")
            return "u";
        else if (a == "ib")
            return "v";
        else if (a == "ic")
            return "w";
        else if (a == "id")
            return "x";
        else if (a == "ie")
            return "y";
        else if (a == "if")
            return "z";
        #endregion 
        return a.Substring(1, 1);
    }
    /// <summary>
    /// Reverses jiami pair by pair, e.g. "fafc" gives "a" unshifted at index 0 and "c" shifted back
    /// by 1 to "b", so "ab". Null returns "".
    /// </summary>
    public string jiemi(string miwen)
    {
        #region 用解密过程

        int i;
        string zifu;
        string yuanwen = "";
        if (miwen == null)
            return "";
        // Integer division drops a trailing odd character.
        for (i = 0; i <= miwen.Length / 2 - 1; i++)
        {
            zifu = miwen.Substring(i * 2, 2);
            zifu = jiemi1(zifu);
            // The pair index equals the original character's index, which is why the same i undoes
            // yiwei1's shift.
            zifu = yiwei2(zifu, i);
            yuanwen = yuanwen + zifu;
        }
    #endregion
        return yuanwen;
    }
    /// <summary>
    /// Picks an icon file name from an extension such as ".mp3", tested against the image, audio,
    /// archive and video lists in that order. Anything unmatched gets file.gif.
    /// </summary>
    public string type(string a)
    {

        a = a.ToLower();
        string s = ".gif.jpg.png.swf.bmp";
        // Appending "." to both the extension and the list makes only whole extensions match.
        // ".mp" becomes ".mp." and does not match inside ".mp3.", while ".mp3." does.
        a = a + ".";//整个扩展名相符才算
        if ((s + ".").IndexOf(a) != -1)
        {
            return "image.gif";
        }
        s = "";
        // ".mp4", ".wma", ".ogg" and ".mp2" are also in the video list, but this audio test runs
        // first, so they return mp3.gif.
        s = s + ".mp1.mp2.mp3.wma.wav.ogg.mp4.m4a.aac.aa.ape.m3u.flac.cue.cda.kec";
        //音频

        if ((s + ".").IndexOf(a) != -1)
        {
            return "mp3.gif";
        }
        s = ".rar.zip.cab.arj.lzh.ace.7z.tar.gzip.uue.bz2.jar.iso.z";
        //压缩包
        if ((s + ".").IndexOf(a) != -1)
        {
            return "rar.gif";

        }
        s = "";
        s = s + ".avi.mkv.ogm.mp4.m4v.m4p.m4b.mpg.tp.ts.tpr.pva.pss.vob.mpe.wv.m2ts.evo";
        //识频  vidio.gif
        s = s + ".ra.ram.rm.rmvb.rpm.rt.smi.smil.scm";
        s = s + ".aif.aiff.aifc.amr.3gp.3gpp.3g2.3gp2.qt.mov";
        s = s + ".wmv.wmp.wm.wma.asf";
        s = s + ".flv";
        s = s + ".amv.au.acc.ac3.dsa.dsm.dts.dsv.dss.mp2.m1v.m2v.ogg.pmp.smk.bik.vg2.ivf.vp6.d2v.mod.m2p.vid.pmp2.act.mis.amv.dsm.pmp.csf";
        s = s + ".flic.fli.flc";
        s = s + ".asx.m3u.pls.wvx.wax.wmx.mpcpl.smpl";
        if ((s + ".").IndexOf(a) != -1)
        {
            return "vidio.gif";
        }
        return "file.gif";
    }
    public void showmessage(string msg)
    {
        // msg is placed verbatim inside a double-quoted JavaScript string, so the caller must pass
        // text that stays valid there.
        HttpContext.Current.Response.Write("<script>alert(\"" + msg + "\")</script>");
    }
    public string banbeng()
    {
        return "<iframe src=\"http://www.update.example/n-save/banbeng.aspx?number=20090101\" allowTransparency=\"true\"  width =\"300px\" height =\"22px\" frameborder=\"0\" scrolling=\"no\"></iframe>";
    }
    /// <summary>
    /// 取出会话中的校验码并使其作废，没有时返回null
    /// </summary>
    public string jiaoyanma()
    {
        // The "as" cast gives null both when the key is absent and when it holds a non-string.
        // Removing it right after reading makes the value single-use, so a second call returns
        // null.
        string cn = HttpContext.Current.Session["cn"] as string;
        HttpContext.Current.Session.Remove("cn");
        return cn;
    }
    public void input_check()
    {
        // the URL-encoded text of the form and query string, as ASP.NET's Request.Form.ToString() gives it
        System.Collections.Specialized.NameValueCollection input = HttpUtility.ParseQueryString("");
        input.Add(HttpContext.Current.Request.Form);
        input.Add(HttpContext.Current.Request.QueryString);
        // Whether an apostrophe arrives encoded as %27 or literally, it ends up as ' before the
        // test below.
        string returnstr = input.ToString().Replace("%27", "'");
        // In the encoded text "+" stands for a space and %3c, %3e and %3b for the angle brackets
        // and semicolon. Any of these, or a quote, in any form or query value rejects the request.
        if (returnstr.IndexOf("+") >= 0 || returnstr.IndexOf("%3c") >= 0
            || returnstr.IndexOf("%3e") >= 0 || returnstr.IndexOf("%3b") >= 0
            || returnstr.IndexOf("'") >= 0)
        {
            HttpContext.Current.Response.Clear();
            HttpContext.Current.Response.Write("检测到输入了危险字符,危险字符包括引号,空格,尖括号,分号");
            // Ending the response stops the page here, so nothing after input_check runs for a
            // rejected request.
            HttpContext.Current.Response.End();
        }
    }
    /// <summary>
    /// Wraps one SqlConnection. Each setcommand closes the connection if it is open and reopens it,
    /// so any reader returned by an earlier call on the same object is cut off.
    /// </summary>
    public class mysql
    {
        //通过sql指令通过conn连接符修改数据库，临时保存的数据都放在data里
        private SqlConnection conn1;
        public mysql(string conn)
        {
            conn1 = new SqlConnection(conn);
        }
        public SqlDataReader setcommand(string mycom)//进行数据库的操作
        {
            // Compares the ConnectionState enum by its name "Open"; closing first lets the same
            // object run a new command.
            if (conn1.State.ToString() == "Open")
            {
                conn1.Close();
            }
            conn1.Open();
            //creat sql command from constring and string
            SqlCommand myCommand = new SqlCommand(mycom, conn1);
       

            //get teh results in to direaer
            return myCommand.ExecuteReader();
        }
        /// <summary>
        /// Same as the plain overload, but the values travel as SqlParameters; userclass passes the
        /// one user-supplied column name through bracket quoting instead.
        /// </summary>
        public SqlDataReader setcommand(string mycom, params SqlParameter[] parameters)//带参数的数据库操作
        {
            if (conn1.State.ToString() == "Open")
            {
                conn1.Close();
            }
            conn1.Open();
            SqlCommand myCommand = new SqlCommand(mycom, conn1);
            // A SqlParameter can sit in only one command's collection, so callers create new
            // parameter objects for each call.
            myCommand.Parameters.AddRange(parameters);
            return myCommand.ExecuteReader();
        }
        public void close()//用于关闭数据库
        {
            if (conn1.State.ToString() == "Open")
            {
                conn1.Close();
            }
        }
    }
    /// <summary>
    /// Keeps named values in one string, each stored as &lt;item&gt;value&lt;item&gt;, for example
    /// "&lt;a&gt;1&lt;a&gt;&lt;b&gt;2&lt;b&gt;".
    /// </summary>
    public class biaoji //用于提取数据库中数据
    {
        private string yuanchuan;
        public biaoji(string mydata)
        {
            if (mydata == null)
            {
                mydata = "";
            }
            yuanchuan = mydata;
        }
        protected string getvalue(string item)
        {
            // Trimming here changes the stored string itself, not just this lookup.
            yuanchuan = yuanchuan.Trim();
            item = item.Trim();
            item = "<" + item.Trim() + ">";
            if (yuanchuan.IndexOf(item) < 0)
            {
                return null;
            }
            int number1 = yuanchuan.IndexOf(item);
            int number2 = yuanchuan.IndexOf(item, number1 + 1);
            // With "<a>1<a><b>2<b>" and item "a", number1 is 0 and number2 is 4, so the substring
            // starts at 3 with length 1, giving "1". This needs the marker to appear twice, as add
            // writes it.
            return yuanchuan.Substring(number1 + item.Length, number2 - number1 - item.Length);
        }
        public string delete(string item)
        {
            item = "<" + item + ">";
            if (yuanchuan.IndexOf(item) >= 0)
            {
                int number1 = yuanchuan.IndexOf(item);
                int number2 = yuanchuan.IndexOf(item, number1 + 1);
                // Cuts from the first marker through the end of the second, e.g. deleting "a" from
                // "<a>1<a><b>2<b>" leaves "<b>2<b>".
                yuanchuan = yuanchuan.Substring(0, number1) + yuanchuan.Substring(number2 + item.Length, yuanchuan.Length - (number2 + item.Length));
            }
            return yuanchuan;
        }
        public string add(string item, string value)
        {
            if (yuanchuan.IndexOf("<" + item + ">") >= 0)
            {
                yuanchuan = delete(item);
            }
            // An existing item is removed first, so a re-added item moves to the end and appears
            // only once.
            yuanchuan = yuanchuan + "<" + item + ">" + value + "<" + item + ">";
            return yuanchuan;
        }
    }
    /// <summary>
    /// The cookie name and both subkeys are stored in jiami form. The "md5" subkey holds an HMAC of
    /// the value, which value() recomputes to spot a changed cookie.
    /// </summary>
    public class mycookie
        //用于cookie操作，会把cookie进行加密
    {
        public string myc;
        private publicclass class1 = new publicclass();
        #region cookies
        public void addcookie(string item, string value)
        {
            // The HMAC covers the URL-encoded value plus a fixed suffix, trimmed; value() must
            // rebuild exactly this input for the check to pass.
            string md5 = qianming(HttpUtility.UrlEncode(value + "李明").Trim());

            if (HttpContext.Current.Request.Cookies[class1.jiami(item)] != null)
            {
                // Removes the entry only from the incoming request's collection; the browser's
                // cookie is replaced by the response cookie set below.
                HttpContext.Current.Request.Cookies.Remove(class1.jiami(item));
            }
            // The value is URL-encoded before jiami, so characters like spaces become % sequences,
            // which jiami1 carries as "k" plus the character.
            HttpContext.Current.Response.Cookies[class1.jiami(item)]["value"] = class1.jiami(HttpUtility.UrlEncode(value));
            HttpContext.Current.Response.Cookies[class1.jiami(item)]["md5"] = class1.jiami(md5);
        }
        public string value(string item)
        {

            if (HttpContext.Current.Request.Cookies[class1.jiami(item)] == null)
            {
                return "";
            }
            string returnstring = HttpUtility.UrlDecode(class1.jiemi(HttpContext.Current.Request.Cookies[class1.jiami(item)]["value"]));
            // The screening runs on the decoded value before the HMAC check; a hit ends the
            // response, so callers never receive such a value.
            if (returnstring.IndexOf(" ") >= 0 || returnstring.IndexOf("<") >= 0
            || returnstring.IndexOf(">") >= 0 || returnstring.IndexOf(";") >= 0
            || returnstring.IndexOf("'") >= 0)
            {
                HttpContext.Current.Response.Clear();
                HttpContext.Current.Response.Write("用户名检测到危检字付,危险字符包括引号,空格,尖括号,分号");
                HttpContext.Current.Response.End();
            }
            string md5 = HttpUtility.UrlDecode(class1.jiemi(HttpContext.Current.Request.Cookies[class1.jiami(item)]["md5"]));
            // A mismatch, including a missing or edited md5 subkey, ends the response instead of
            // returning a value.
            if (qianming(HttpUtility.UrlEncode(returnstring + "李明").Trim()) != md5)
            {
                HttpContext.Current.Response.Clear();
                HttpContext.Current.Response.Write("MD5校验失败,您须要重新登录");
                HttpContext.Current.Response.End();
            }

            return returnstring;
        }
        // 用站点密钥(Web.config的cookiekey)算的HMAC，没有密钥的人算不出
        private string qianming(string s)
        {
            // Encoding.GetBytes throws ArgumentNullException if cookiekey is missing. The 32-byte
            // hash becomes 64 uppercase hex characters once the dashes are removed.
            System.Security.Cryptography.HMACSHA256 hmac = new System.Security.Cryptography.HMACSHA256(Encoding.UTF8.GetBytes(ConfigurationManager.AppSettings["cookiekey"]));
            return BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(s))).Replace("-", "");
        }
        #endregion
    }
}
/// <summary>
/// Measures an average rate from construction onward: callers add amounts with addil and read speed
/// as total per elapsed second.
/// </summary>
public class downjindu
{
    //用于计算带宽
    private DateTime start;
    private long il;
    public downjindu()
    {
        start = System.DateTime.Now;
    }
    public void addil(long num)
    {
        il = il + num;
    }
    public long speed()
    {
        TimeSpan ts = System.DateTime.Now.Subtract(start);
        // Truncates to whole seconds, and 0 is raised to 1 to avoid dividing by zero. 5000 added
        // after 2.7 s gives 5000 / 2 = 2500, and after 0.4 s gives 5000.
        int sec = (int)ts.TotalSeconds;
        if (sec==0)
            sec=1;
        return il / sec;
    }
}

public class userclass
{
    //用于用户的相关操作
    private publicclass class1 = new publicclass();
    /// <summary>
    /// Returns null on success and an error message otherwise. The password is compared in jiami
    /// form, so stored passwords must be in that form too.
    /// </summary>
    public string Login(string userid, string password)
    {
        //用户登入
        string back = null;
        publicclass.mysql sql = new publicclass.mysql(class1.zhong);
        SqlDataReader dr = sql.setcommand("EXEC [denglu] @userid,@password,@ip",
            new SqlParameter("@userid", userid.Trim()),
            new SqlParameter("@password", class1.jiami(password.Trim())),
            new SqlParameter("@ip", HttpContext.Current.Request.UserHostAddress ?? ""));
        // Success means the procedure's first row has "ok" in its first column. Only then is the
        // userid cookie written, which later requests read through mycookie.value.
        if (dr.Read() == true && dr.GetValue(0).ToString().Trim() == "ok")
        {
            publicclass.mycookie cookie = new publicclass.mycookie();
            cookie.addcookie("userid", userid.Trim());
            sql.close();
            return back;
        }
        else
        {
            back = "帐号或密码错误";
        }
        sql.close();
        return back;
    }
    /// <summary>
    /// Returns null on success, or the procedure's own message. If the procedure returns no row at
    /// all, back also stays null.
    /// </summary>
    public string Registered(string userid, string password, string type, string email, bool login)
    {
        //用户注册
        string back = null;
        publicclass.mysql sql = new publicclass.mysql(class1.zhong);
        SqlDataReader dr = sql.setcommand("EXEC [zhuce] @userid,@password,@email,@size",
            new SqlParameter("@userid", userid.Trim()),
            new SqlParameter("@password", class1.jiami(password.Trim())),
            new SqlParameter("@email", email.Trim()),
            new SqlParameter("@size", class1.maxsize));
        if (dr.Read() == true)
        {
            if (dr.GetValue(0).ToString().Trim() == "注册成功")
            {
                // This second setcommand closes the connection under dr, which is fine because dr
                // is not read again on this branch. The new account's type is set by this separate
                // update.
                sql.setcommand("update [user] set type=@type where id=@id",
                    new SqlParameter("@type", type.Trim()),
                    new SqlParameter("@id", userid.Trim()));
                if (login == true)
                {
                    publicclass.mycookie cookie = new publicclass.mycookie();
                    cookie.addcookie("userid", userid.Trim());
                }
              
            }
            else
            {
                // Any first-column text other than the success string is handed back to the caller
                // as the failure message.
                back = dr.GetValue(0).ToString().Trim();
            }
        }
        sql.close();
        return back;
    }
    public string RetrievePassword(string Conditions, string type)
    {
        //找回用户密码
        string back = "";
        string password = "";
        string email = "";
        // type becomes a column name. Doubling "]" keeps it inside one bracketed identifier, while
        // the searched value goes in as a parameter.
        string myread = "select password,email,id from [user] where [" + (type ?? "").Replace("]", "]]") + "]=@conditions";
        publicclass.mysql sql = new publicclass.mysql(class1.zhong);
        SqlDataReader dr = sql.setcommand(myread, new SqlParameter("@conditions", Conditions ?? ""));
        if (dr.Read() == true)
        {
            // The stored password is decoded from jiami form so that readable text is mailed.
            password = class1.jiemi(dr.GetValue(0).ToString().Trim());
            email = dr.GetValue(1).ToString().Trim();
        }
        else
        {
            back = "查不到相关用户信息，请在用户名称中输入正确的用户id";
            sql.close();
            return back;
        }
        MailAddress from = new MailAddress("user@mail.site.example", "N-SAVE用户管理组");
        MailAddress to = new MailAddress(email.Trim());
        MailMessage mymessage = new MailMessage(from, to);
        mymessage.Subject = "密码找回";
        mymessage.Body = "用户名:" + dr.GetValue(2).ToString().Trim() + ",密码:" + password + "，请在<a href='" + class1.up + "vip-login.aspx'>" + class1.up + "vip-login.aspx</a>登陆";
        mymessage.SubjectEncoding = System.Text.Encoding.GetEncoding("gb2312");
        mymessage.BodyEncoding = System.Text.Encoding.GetEncoding("gb2312");
        mymessage.IsBodyHtml = true;
        mymessage.Priority = MailPriority.Normal;
        // the important part -- configuring the SMTP client
        SmtpClient client = new SmtpClient();
        // The parameterless SmtpClient takes its host and port from the application's mail
        // configuration; only the credentials are set here, from appSettings.
        client.UseDefaultCredentials = false;
        client.Credentials = new System.Net.NetworkCredential(ConfigurationManager.AppSettings["smtpuser"], ConfigurationManager.AppSettings["smtppassword"]);  //SMTP的用户名与密码在Web.config中
        client.DeliveryMethod = SmtpDeliveryMethod.Network;
        // send it....     
        try { client.Send(mymessage); }
        catch { sql.close(); throw; }
        // clean up
        mymessage.Dispose();

        // dr is still readable because no other setcommand ran on sql since the select.
        back = "您的密码已发到你的邮箱(" + dr.GetValue(1).ToString().Trim() + ")";
        sql.close();
        return back;
    }
    /// <summary>
    /// Returns null when the account exists and its type was updated, otherwise the not-found
    /// message.
    /// </summary>
    public string Update_usertype(string userid, string type)
    {
        string back = null;
        publicclass.mysql sql = new publicclass.mysql(class1.zhong);
        SqlDataReader dr = sql.setcommand("select id from [user] where id=@id", new SqlParameter("@id", userid ?? ""));
        if (dr.Read() == true)
        {
            // Runs only after the existence check; reopening the connection ends dr, which is not
            // used again.
            sql.setcommand("update [user] set type=@type where id=@id",
                new SqlParameter("@type", type ?? ""),
                new SqlParameter("@id", userid ?? ""));
        }
        else
        {
            back = "帐号不存在";
        }
        sql.close();
        return back;
    }
}

public struct jiben
{
    /// <summary>
    /// 用戸食份ID
    /// </summary>
    public string public_id;
    public string lid;
    public string xiaoyan;
    public string guanli;

}
