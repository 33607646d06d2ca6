/*
 * Drives the sign-up, log-in and forgotten-password forms of vip-login.aspx with fresh browsers.
 * Each post needs the check number, whose answer the site leaves in a cookie. The tests therefore
 * read CheckNumber() after loading the page and before posting. The one exception re-sends a used
 * number on purpose.
 */
using System;
using Xunit;

// vip-login.aspx: sign-up, log-in and the forgotten-password mail.
public class MemberLoginTests
{
    [Fact]
    public void ANewMemberIsLoggedInAndSentToTheFilePage()
    {
        var browser = new Browser();
        var id = browser.Register("reg");
        Assert.EndsWith("/vip-up.aspx", browser.Response.RequestMessage.RequestUri.AbsolutePath);
        Assert.Equal(id, browser.CookieValue("userid"));
    }

    [Fact]
    public void SignUpIsRefusedWithTheCodesMessages()
    {
        var browser = new Browser();
        // A member registered first supplies a taken id. The new browser starts without that
        // member's login.
        var taken = browser.Register("taken");
        browser = new Browser();
        Func<string, string, string, string, string> signUp = (check, id, password1, email) =>
        {
            browser.Get("vip-login.aspx");
            var number = browser.CheckNumber();
            // check overrides the answer, and null sends the right one, so each later case fails
            // only on its own field.
            return browser.Post(null, "CheckNumber", check ?? number, "zhuce_userid", id, "zhuce_password", Browser.Password,
                "zhuce_password1", password1, "zhuce_email", email, "zhuce_zhuce", "注册");
        };
        // 99 lies outside the possible answers of 1 to 18, so it is always wrong.
        Assert.Contains("校验码不符", signUp("99", "new" + taken, Browser.Password, "a@example.com"));
        Assert.Contains("所有项目均不能为空", signUp(null, "new" + taken, Browser.Password, ""));
        Assert.Contains("密码和确认密码必须相同", signUp(null, "new" + taken, "other", "a@example.com"));
        Assert.Contains("帐号已存在", signUp(null, taken, Browser.Password, "a@example.com"));
        // None of the refused sign-ups left the browser logged in.
        Assert.Equal("", browser.CookieValue("userid"));
    }

    [Fact]
    public void AMemberLogsInAgainAndAWrongPasswordIsRefused()
    {
        var id = new Browser().Register("login");
        var browser = new Browser();
        browser.Get("vip-login.aspx");
        var number = browser.CheckNumber();
        browser.Post(null, "CheckNumber", number, "username", id, "password", "wrong", "Button7", "登录");
        Assert.Contains("帐号或密码错误", browser.Html);
        // a check number is good for one try: sent again, it is refused
        browser.Post(null, "CheckNumber", number, "username", id, "password", "wrong", "Button7", "登录");
        Assert.Contains("校验码不符", browser.Html);
        Assert.Equal("", browser.CookieValue("userid"));
        // After the refusal, a freshly fetched check number lets the right password log in.
        browser.Post(null, "CheckNumber", browser.CheckNumber(), "username", id, "password", Browser.Password, "Button7", "登录");
        Assert.EndsWith("/vip-up.aspx", browser.Response.RequestMessage.RequestUri.AbsolutePath);
        Assert.Equal(id, browser.CookieValue("userid"));
    }

    [Theory]
    [InlineData("id")]
    [InlineData("email")]
    public void AForgottenPasswordIsMailedByIdOrByEmail(string by)
    {
        var id = new Browser().Register("mail" + by);
        var browser = new Browser();
        browser.Get("vip-login.aspx");
        // DropDownList1 chooses lookup by id or by email, and both must name the same registered
        // address.
        browser.Post(null, "CheckNumber", browser.CheckNumber(), "DropDownList1", by,
            "TextBox1", by == "id" ? id : id + "@example.com", "Button2", "找回密码");
        Assert.Contains("您的密码已发到你的邮箱(" + id + "@example.com)", browser.Html);
        var mails = Browser.Mails();
        // The log holds every earlier test's mail, so LastIndexOf finds this member's latest one.
        var mail = mails.LastIndexOf("To: " + id + "@example.com");
        Assert.True(mail >= 0);
        // The password follows a colon in the part of the log from that mail onward.
        Assert.Contains(":" + Browser.Password, mails.Substring(mail));
    }
}
