/*
 * Drives the guanli administration pages through Browser, mostly as the top administrator obtained
 * from Admin.Browser(), and checks what each page answers. Small helpers scrape values out of the
 * returned HTML with regular expressions: script-call arguments, file numbers and item numbers.
 * Later posts then feed those values back as form fields. Several tests first create their own
 * data (uploaded files, shop items, members, orders) under Browser.Fresh names so they can find it
 * again. Names containing "&" are used to check that pages write them HTML-encoded.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Xunit;

// guanli/: the administration pages, used by the top administrator (Admin) as a browser does.
public class AdminTests
{
    // The first argument of the call function('X','name') the page wrote for name.
    static string Arg(string html, string function, string name)
    {
        // The name is regex-escaped but the function is not. For example, for the page text
        // shanchuwenjian('42','a&amp;co.txt') and the name a&amp;co.txt, the result is "42". When
        // nothing matches, Groups[1].Value is "".
        return Regex.Match(html, function + @"\('([^']*)','" + Regex.Escape(name) + "'").Groups[1].Value;
    }

    static string Upload(Browser browser, string page, string name, byte[] content)
    {
        // Returns the digits of the first file.aspx?number= link on the upload answer, or "" when
        // the page shows none.
        return Regex.Match(browser.Upload(page, name, content, "Upload", "上传"), @"file\.aspx\?number=(\d+)").Groups[1].Value;
    }

    // Adds an item on item.aspx; returns its number from the list ("" when it is not listed).
    static string AddItem(Browser admin, string name, string price = "8")
    {
        admin.Post("guanli/item.aspx", "name", name, "UsageList", "扩容", "EffectBox", "50", "jiage", price, "ValidityBox", "30", "tianjia", "添加");
        // The pattern hard-codes the price 8 (listed as 8 or 8.00), so any other price always
        // yields "", whether or not the item was added.
        return Regex.Match(admin.Html, name + "<br />扩容50MB<br />价格:8(?:\\.00)?元\\|有效期:30天<br /><a href=\"item.aspx\\?caozuo=shanchu&number=(\\d+)").Groups[1].Value;
    }

    [Fact]
    public void FirstRunMakesTheTopAdministratorThenAdministratorsLogInWithTheCheckNumber()
    {
        // This makes sure the first-run registration has happened. FirstRunAnswer is set only when
        // this run began on a database without a top administrator, so the next assertion needs a
        // fresh database.
        Admin.Browser();
        Assert.Equal("已注册新帐号:" + Admin.Id + ",该帐号已有了顶级权限,并自动登录", Admin.FirstRunAnswer);
        var browser = new Browser();
        Assert.DoesNotContain("zhuce_userid", browser.Get("guanli/login.aspx"));
        // "99" stands in for a wrong check number. The later calls pass null, so Admin.LogIn reads
        // the right one from the page.
        Assert.Contains("校验码不符", Admin.LogIn(browser, Admin.Id, Browser.Password, "99"));
        Assert.Contains("登录不成功", Admin.LogIn(browser, Admin.Id, "wrong"));
        // A freshly registered ordinary account has a valid password but no administrator rights,
        // so its login is refused as well.
        Assert.Contains("登录不成功", Admin.LogIn(browser, browser.Register("plain"), Browser.Password));
        Assert.Contains("登录成功", Admin.LogIn(browser, Admin.Id, Browser.Password));
    }

    [Fact]
    public void OnceThereIsATopAdministratorLoginAspxMakesNoOther()
    {
        Admin.Browser();
        var member = Browser.Member("grab", out var id);
        // The member posts the grant button of login.aspx's first-run part. Since a top
        // administrator now exists, guanliyuan.aspx must still refuse it.
        member.Post("guanli/login.aspx", "TextBox1", id, "Button2", "授权");
        Assert.Equal("管理员信息不正确", member.Get("guanli/guanliyuan.aspx"));
    }

    [Fact]
    public void EveryPageButLoginRefusesAMemberWhoIsNoAdministrator()
    {
        var member = Browser.Member("nosy", out _);
        foreach (var page in "chazhao gg gonggong guanliyuan item kefu1 server user_dingdan user_file vip-file".Split(' '))
        {
            Assert.Equal("管理员信息不正确", member.Get("guanli/" + page + ".aspx"));
            // a bare answer names its charset, that a browser reads it as UTF-8
            Assert.Equal("utf-8", member.Response.Content.Headers.ContentType.CharSet);
        }
    }

    [Fact]
    public void GuanliyuanRegistersAdministratorsAndGivesAndTakesTheType()
    {
        var admin = Admin.Browser();
        var added = Browser.Fresh("adm");
        // The top administrator registers a second administrator. That account can log in, but
        // guanliyuan.aspx is kept for the top administrator only, as the next asserts check.
        admin.Post("guanli/guanliyuan.aspx", "zhuce_userid", added, "zhuce_password", Browser.Password,
            "zhuce_password1", Browser.Password, "zhuce_email", added + "@example.com", "zhuce_zhuce", "注册");
        Assert.Contains("注册并授权成功", admin.Html);
        var browser = new Browser();
        Assert.Contains("登录成功", Admin.LogIn(browser, added, Browser.Password));
        Assert.Equal("管理员信息不正确", browser.Get("guanli/guanliyuan.aspx"));
        // Granting rights to the top administrator's own account must be refused rather than
        // demoting it.
        admin.Post(null, "TextBox1", Admin.Id, "Button2", "授权");
        Assert.Contains("顶级帐号不能变为一般管理帐号", admin.Html);

        var member = Browser.Member("made", out var id);
        admin.Post(null, "TextBox1", id, "Button2", "授权");
        Assert.Contains("授权成功，" + id + "已有了管理权限", admin.Html);
        Assert.Contains("rongqi", member.Get("guanli/item.aspx"));
        // The revoke form names the account by its dropdown option value, which is read from the
        // list next to the member's id.
        var option = Regex.Match(admin.Html, "<option value=\"([^\"]*)\">" + id + "<").Groups[1].Value;
        Assert.Contains("解除权限成功", admin.Post(null, "DropDownList1", option, "jiechu", "解除"));
        Assert.Equal("管理员信息不正确", member.Get("guanli/item.aspx"));
    }

    [Fact]
    public void ItemAspxAddsListsAndDeletesItems()
    {
        var admin = Admin.Browser();
        var name = Browser.Fresh("item");
        Assert.Equal("", AddItem(admin, name, "x"));
        Assert.Contains("效果，价格，有效期，必须是数字", admin.Html);
        var number = AddItem(admin, name);
        Assert.NotEqual("", number);
        // a delete link without the page's token, as another site could make, deletes nothing
        admin.Get("guanli/item.aspx?caozuo=shanchu&number=" + number);
        Assert.Contains(name, admin.Html);
        // The only delete link that works is the one carrying the page's token, so it is copied
        // from the page rather than built.
        admin.Get("guanli/" + Regex.Match(admin.Html, "item.aspx\\?caozuo=shanchu&number=" + number + "&token=\\w+").Value);
        Assert.DoesNotContain(name, admin.Html);
    }

    [Fact]
    public void Kefu1AddsAContactOfATypeOnceAndDeletesIt()
    {
        var admin = Admin.Browser();
        // An 8-digit random number keeps repeated runs from meeting a contact left behind by an
        // earlier run.
        var number = new Random().Next(10000000, 99999999).ToString();
        admin.Get("guanli/kefu1.aspx");
        // This postback selects the contact type first, which the page needs before the add form
        // is posted.
        admin.Post(null, "__EVENTTARGET", "DropDownList1", "DropDownList1", "电话", "caozuo", "RadioButton1");
        Func<string> add = () => admin.Post(null, "DropDownList1", "电话", "caozuo", "RadioButton1", "TextBox1", number, "Button1", "确定");
        Assert.Contains("添加成功", add());
        Assert.Contains("<option value=\"" + number + "\">", admin.Html);
        Assert.Contains("此客服已存在", add());
        Assert.Contains("删除成功", admin.Post(null, "DropDownList1", "电话", "caozuo", "RadioButton2", "DropDownList2", number, "Button1", "确定"));
        Assert.DoesNotContain("<option value=\"" + number + "\">", admin.Html);
    }

    [Fact]
    public void ServerAspxRewritesTheSettingsAndShowsThemOnTheNextVisit()
    {
        // Each save restarts the site: the old one may answer once more, and a request in the restart may hang;
        // so a request gets 10 s and each step is tried for up to a minute.
        Admin.Browser();
        var admin = new Browser();
        admin.Http.Timeout = TimeSpan.FromSeconds(10);
        Admin.LogIn(admin, Admin.Id, Browser.Password);
        // Tries a step up to 60 times, one second apart, and stops at the first success. An
        // AggregateException thrown by a request counts as a failed try; any other exception ends
        // the test.
        Func<Func<bool>, bool> soon = done => Enumerable.Range(0, 60).Any(i =>
        {
            try { if (done()) return true; } catch (AggregateException) { }
            Thread.Sleep(1000);
            return false;
        });
        var names = new[] { "servername", "TextBox1", "TextBox2", "TextBox3", "TextBox4", "reg_userid", "paykey" };
        Func<string[]> shown = () =>
        {
            var html = admin.Get("guanli/server.aspx");
            // The lookahead finds the input carrying that name whatever the attribute order, and
            // its value is HTML-decoded. A missing input gives "".
            return names.Select(n => WebUtility.HtmlDecode(Regex.Match(html, "<input (?=[^>]*name=\"" + n + "\")[^>]*value=\"([^\"]*)\"").Groups[1].Value)).ToArray();
        };
        Func<string[], bool> saved = values => admin.Post("guanli/server.aspx",
            names.Zip(values, (n, v) => new[] { n, v }).SelectMany(p => p).Concat(new[] { "gaoji", "保存" }).ToArray()).Contains("设置成功");
        var original = shown();
        // These are in the same order as names; the numeric settings are given digits.
        var changed = new[] { Browser.Fresh("站点"), "20", "15", "7", "300", "12345", Browser.Fresh("key") };
        try
        {
            Assert.True(soon(() => saved(changed)));
            Assert.True(soon(() => shown().SequenceEqual(changed)));
        }
        finally
        {
            // The original settings are written back even when the checks above fail, so the site
            // is left as it was found.
            Assert.True(soon(() => saved(original)));
        }
        Assert.True(soon(() => shown().SequenceEqual(original)));
    }

    [Fact]
    public void ChazhaoFindsAFileByIdAndDeletesItAndItsStoredFile()
    {
        var content = Encoding.UTF8.GetBytes(Browser.Fresh("content"));
        // The "&" forces the pages to HTML-encode the name, which the DoesNotContain checks below
        // rely on.
        var name = Browser.Fresh("find") + "&co.txt";
        var shown = HttpUtility.HtmlEncode(name);
        var id = Upload(new Browser(), "up.aspx", name, content);
        var files = Browser.Run("site/file");
        // The content is a fresh unique string, so a stored file with exactly these bytes can only
        // be this upload.
        Func<bool> stored = () => Directory.GetFiles(files).Any(f => File.ReadAllBytes(f).SequenceEqual(content));
        Assert.True(stored());
        var admin = Admin.Browser();
        Assert.Contains(shown + "[" + id + "]", admin.Post("guanli/chazhao.aspx", "TextBox1", id, "Button1", "查找"));
        Assert.DoesNotContain(name, admin.Html); // the name is written as HTML text, in the link and in the script call
        // TextBox3 takes the first argument the page wrote in the shanchuwenjian call for this
        // file.
        admin.Post(null, "TextBox1", id, "TextBox3", Arg(admin.Html, "shanchuwenjian", shown), "Button4", "删除");
        Assert.DoesNotContain(shown, admin.Html);
        Assert.False(stored());
    }

    [Fact]
    public void GgListsUploadDaysAndGonggongShowsAndDeletesThatDaysFiles()
    {
        var name = Browser.Fresh("day") + "&co.txt";
        var shown = HttpUtility.HtmlEncode(name);
        var id = Upload(new Browser(), "up.aspx", name, Encoding.UTF8.GetBytes(name));
        var admin = Admin.Browser();
        // The local date must match the date the site gives the upload; q is then the query string
        // gg.aspx uses to open that day on gonggong.aspx.
        var q = Regex.Match(admin.Get("guanli/gg.aspx"), "f1_s\\('([^']*)','gonggong.aspx'\\)\"/>" + DateTime.Now.ToString("yyyy-MM-dd")).Groups[1].Value;
        // Parses the file total from 共有N个文件. The call also leaves that page in admin.Html for the
        // asserts that follow.
        Func<int> count = () => int.Parse(Regex.Match(admin.Get("guanli/gonggong.aspx?q=" + q), "共有(\\d+)个文件").Groups[1].Value);
        var before = count();
        Assert.Contains(shown + "[" + id + "]", admin.Html);
        Assert.DoesNotContain(name, admin.Html);
        admin.Post(null, "TextBox3", Arg(admin.Html, "shanchuwenjian", shown), "Button4", "删除");
        Assert.DoesNotContain(shown, admin.Html);
        Assert.Equal(before - 1, count());
    }

    [Fact]
    public void UserFileShowsAMembersFilesMovesAndDeletesThemAndSetsTheSpace()
    {
        var name = Browser.Fresh("mine") + "&co.txt";
        var shown = HttpUtility.HtmlEncode(name);
        Upload(Browser.Member("files", out var id), "upload.aspx", name, Encoding.UTF8.GetBytes(name));
        var admin = Admin.Browser();
        // The "&" is escaped in the URL, and the not-found message must show it HTML-encoded.
        Assert.Contains("用户名no&amp;body不存在", admin.Get("guanli/user_file.aspx?q1=" + Uri.EscapeDataString("no&body")));
        var q = Regex.Match(admin.Get("guanli/vip-file.aspx"), "f1_s\\('([^']*)','user_file.aspx'\\)\"/>" + id + "<").Groups[1].Value;
        Assert.Contains(shown, admin.Get("guanli/user_file.aspx?q=" + q));
        admin.Post(null, "xinjian_name", "box&co", "Button2", "新建");
        Assert.DoesNotContain(name, admin.Html);
        Assert.DoesNotContain("box&co", admin.Html);
        // The folder is looked up by its encoded name, because the script call carries it as HTML
        // text.
        var folder = Arg(admin.Html, "shanchuwenjianja", "box&amp;co");
        admin.Post(null, "TextBox1", Arg(admin.Html, "yidongzhi", shown), "DropDownList1", folder, "Button1", "移动");
        // After the move, the file's name must come after the first folder call in the page, which
        // is how a file inside a folder is listed here.
        Assert.True(admin.Html.IndexOf(shown) > admin.Html.IndexOf("shanchuwenjianja('"));
        admin.Post(null, "TextBox3", Arg(admin.Html, "shanchuwenjian", shown), "Button4", "删除文件");
        Assert.DoesNotContain(shown, admin.Html);
        admin.Post(null, "TextBox2", folder, "Button3", "删除文件夹");
        Assert.DoesNotContain("shanchuwenjianja('", admin.Html);
        // The answer must show the new space of 321 MB.
        Assert.Contains("共321MB", admin.Post(null, "rongliang_shezhi", "321", "Button5", "设置空间"));
    }

    [Fact]
    public void UserDingdanFindsAMembersOrdersAndMarksOnePaid()
    {
        var admin = Admin.Browser();
        var number = AddItem(admin, Browser.Fresh("order"));
        var buyer = Browser.Member("buyer", out var id);
        // Two visits make two unpaid orders, so each click below must mark exactly one more order
        // as paid.
        buyer.Get("user/updingdan.aspx?number=" + number);
        buyer.Get("user/updingdan.aspx?number=" + number);
        Assert.Contains("未支付定单", admin.Post("guanli/user_dingdan.aspx", "DropDownList1", "owner", "tiaojian", id, "chaxun", "查找"));
        for (int paid = 1; paid <= 2; paid++) // the second click is made on the page the first one answered
        {
            // Takes the first __doPostBack target on the page, whose quote may be written as ' or
            // &#39;.
            var button = Regex.Match(admin.Html, "__doPostBack\\((?:'|&#39;)([^'&]+)").Groups[1].Value;
            admin.Post(null, "DropDownList1", "owner", "tiaojian", id, "__EVENTTARGET", button);
            Assert.Equal(paid, Regex.Matches(admin.Html, "已付款").Count);
        }
        Assert.DoesNotContain("未支付定单", admin.Html);
    }
}
