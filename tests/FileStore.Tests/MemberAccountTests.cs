/*
 * Drives the member pages under user/ and chains helpers into longer flows. AddAndOrder has an
 * admin browser add an item, and the member then orders it. Pay has the admin mark that member's
 * unpaid order as paid on the order page. TotalSpace reads the member's total space from the
 * capacity report. Each test registers a fresh member, and Pay searches by that member's id, so it
 * only reaches that test's orders. The item tests need the calls in this order: add, order,
 * optionally pay, then use.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

// user/: the member's page and its contacts, the password, items, orders and their use.
public class MemberAccountTests
{
    // The target of the n-th "确认支付" LinkButton on the last page read.
    static string PayButton(Browser browser, int n = 0)
    {
        // The pattern accepts both a plain quote and its HTML-encoded form (&#39;) around the
        // postback target. Post sends the captured target as __EVENTTARGET to fire that
        // LinkButton.
        var m = Regex.Matches(browser.Html, @"__doPostBack\((?:'|&#39;)([^'&]+)(?:'|&#39;)[^>]*>确认支付<");
        // Fails, showing the page, when fewer than n + 1 buttons are listed. For example, n = 1
        // needs two unpaid orders on the page.
        Assert.True(m.Count > n, browser.Html);
        return m[n].Groups[1].Value;
    }

    // guanli/item.aspx adds an item; the member orders it through buy_item.aspx and updingdan.aspx.
    static void AddAndOrder(Browser member, string item, string mb)
    {
        // The item has price 5 and validity 30 days. mb reappears on the member's page as
        // 扩容<mb>MB, which the link pattern below relies on.
        Admin.Browser().Post("guanli/item.aspx", "name", item, "UsageList", "扩容", "EffectBox", mb, "jiage", "5",
            "ValidityBox", "30", "tianjia", "添加");
        member.Get("user/buy_item.aspx");
        // The fresh item name picks out this item among every item earlier tests added. The lazy
        // .*? stops at this item's own updingdan.aspx?number=N link, and it does not cross lines.
        var link = Regex.Match(member.Html, Regex.Escape(item) + "<br />扩容" + mb + @"MB<br />.*?href=""(updingdan\.aspx\?number=\d+)""");
        Assert.True(link.Success, member.Html);
        // Following the link places the order. The tests then expect the browser to end on
        // user/dingdan.aspx.
        member.Get("user/" + link.Groups[1].Value);
    }

    static void Pay(string member)
    {
        var admin = Admin.Browser();
        // The first post runs the search by owner. The second post re-sends the same search fields
        // with the postback so that PayButton(admin) fires the button on this member's first
        // unpaid order.
        admin.Post("guanli/user_dingdan.aspx", "DropDownList1", "owner", "tiaojian", member, "chaxun", "查找");
        admin.Post(null, "DropDownList1", "owner", "tiaojian", member, "__EVENTTARGET", PayButton(admin), "__EVENTARGUMENT", "");
        Assert.Contains("已付款", admin.Html);
    }

    static double TotalSpace(Browser member)
    {
        // The report reads like 空间已用：0.5M/100M, and the group captures the total after the slash,
        // here 100.
        var m = Regex.Match(member.Get("userfolist.aspx?caozuo=rongliang"), @"空间已用：[\d.]+M/([\d.]+)M");
        Assert.True(m.Success, member.Html);
        // Invariant culture makes a total such as 107.5 parse the same way on any test machine.
        return double.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
    }

    [Fact]
    public void TheMemberPageListsTheContactsByType()
    {
        var number = Browser.Fresh("tel");
        Admin.Browser().Post("guanli/kefu1.aspx", "DropDownList1", "电话", "caozuo", "RadioButton1", "TextBox1", number,
            "Button1", "确定");
        var member = new Browser();
        var id = member.Register("kefu");
        Assert.Contains("<a href=\"user/user.aspx\">会员中心</a>", member.Html);
        var html = member.Get("user/user.aspx");
        Assert.Contains(id, html);
        // The new number must follow the 电话 heading. Numbers added by earlier runs may come first,
        // and each line is indented with the same &nbsp; run.
        Assert.Matches("电话:<br />(&nbsp;&nbsp; &nbsp;&nbsp;[^<]*<br />)*&nbsp;&nbsp; &nbsp;&nbsp;" + number + "<br />", html);
    }

    [Fact]
    public void AChangedPasswordLogsIn()
    {
        var member = new Browser();
        var id = member.Register("pw");
        member.Post("user/gaimi.aspx", "TextBox1", Browser.Password, "TextBox2", "newpw7", "TextBox3", "newpw7", "Button1", "修改密码");
        Assert.Contains("密码修改成功", member.Html);
        // A fresh browser has no session or cookies, so a successful log-in proves that the new
        // password itself is accepted.
        var again = new Browser();
        again.Get("vip-login.aspx");
        again.Post(null, "CheckNumber", again.CheckNumber(), "username", id, "password", "newpw7", "Button7", "登录");
        Assert.EndsWith("/vip-up.aspx", again.Response.RequestMessage.RequestUri.AbsolutePath);
        Assert.Equal(id, again.CookieValue("userid"));
    }

    [Fact]
    public void APasswordChangeIsRefusedWithTheCodesMessages()
    {
        var member = new Browser();
        member.Register("pwno");
        Func<string, string, string, string> change = (old, new1, new2) => member.Post("user/gaimi.aspx",
            "TextBox1", old, "TextBox2", new1, "TextBox3", new2, "Button1", "修改密码");
        // None of the refused changes alters the password, which is why the final change still
        // gives Browser.Password as the old one.
        Assert.Contains("原密码错误", change("wrong", "newpw7", "newpw7"));
        Assert.Contains("密码和确认密码不符", change(Browser.Password, "newpw7", "newpw8"));
        Assert.Contains("所有项目不能为空", change(Browser.Password, "", "newpw7"));
        Assert.Contains("密码修改成功", change(Browser.Password, "newpw9", "newpw9"));
    }

    [Fact]
    public void AnOrderedItemIsUnpaidAndTheGatewaySaysSo()
    {
        var member = new Browser();
        member.Register("buy");
        AddAndOrder(member, Browser.Fresh("item"), "10");
        Assert.EndsWith("/user/dingdan.aspx", member.Response.RequestMessage.RequestUri.AbsolutePath);
        Assert.Contains("扩容10MB", member.Html);
        Assert.Contains("未支付定单", member.Html);
        // A second order puts a second 确认支付 button on the page, so the loop can use n = 1.
        AddAndOrder(member, Browser.Fresh("item"), "20");
        // each button, after another's answer, asks the gateway again (three asks: the answers are closed)
        foreach (var n in new[] { 0, 1, 0 })
        {
            member.Post(null, "__EVENTTARGET", PayButton(member, n), "__EVENTARGUMENT", "");
            Assert.Contains("<script>alert(\"支付平台无信息，请联系客服\")</script>", member.Html);
            Assert.Contains("未支付定单", member.Html);
        }
    }

    [Fact]
    public void APaidItemIsUsedAndRaisesTheSpace()
    {
        var member = new Browser();
        var id = member.Register("use");
        AddAndOrder(member, Browser.Fresh("item"), "7");
        var before = TotalSpace(member);
        // While the order is unpaid, the item has no 立即使用 link.
        Assert.DoesNotContain("立即使用", member.Get("user/user_item.aspx"));
        Pay(id);
        var use = Regex.Match(member.Get("user/user_item.aspx"), @"user_item\.aspx\?number=\d+");
        Assert.True(use.Success, member.Html);
        member.Get("user/" + use.Value);
        var end = Regex.Match(member.Html, @"扩容7MB<br />到期日：(\d{4}-\d\d-\d\d)");
        Assert.True(end.Success, member.Html);
        // The item is valid for 30 days from today. The window of 29 to 31 days allows a day
        // either way around a date boundary.
        Assert.InRange((DateTime.Parse(end.Groups[1].Value) - DateTime.Today).TotalDays, 29, 31);
        // For example, a total of 100 before becomes 107 once the 7MB item is used.
        Assert.Equal(before + 7, TotalSpace(member));
    }

    [Fact]
    public void OnlyItsOwnerUsesAPaidOrder()
    {
        var member = new Browser();
        var id = member.Register("own");
        AddAndOrder(member, Browser.Fresh("item"), "3");
        // The order number is the first all-digit table cell on the order page where the member
        // lands.
        var number = Regex.Match(member.Html, @"<td[^>]*>(\d+)</td>").Groups[1].Value;
        // This use is tried before payment. The final check shows that the order is still usable,
        // so this early attempt must not use it up.
        member.Get("user/user_item.aspx?number=" + number);
        Pay(id);
        var other = new Browser();
        other.Register("other");
        other.Get("user/user_item.aspx?number=" + number);
        Assert.Contains("user_item.aspx?number=" + number, member.Get("user/user_item.aspx"));
    }
}
