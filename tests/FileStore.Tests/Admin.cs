using System;
using System.Text.RegularExpressions;

// The site's top administrator ('administrators'), made once per test run on guanli/login.aspx: a fresh database has
// none, so the page shows its first-run part and the first call registers Admin.Id there. Browser() logs a new
// browser in as it through login.aspx with the check number.
public static class Admin
{
    public const string Id = "topadmin";

    // login.aspx's answer to the first-run registration (Label1); null when the database had a top administrator already.
    public static string FirstRunAnswer { get; private set; }

    static readonly Lazy<bool> made = new Lazy<bool>(() =>
    {
        var browser = new global::Browser();
        if (browser.Get("guanli/login.aspx").Contains("zhuce_userid"))
        {
            browser.Post(null, "zhuce_userid", Id, "zhuce_password", global::Browser.Password, "zhuce_password1",
                global::Browser.Password, "zhuce_email", Id + "@example.com", "zhuce_zhuce", "注册");
            FirstRunAnswer = Regex.Match(browser.Html, "<span id=\"Label1\">([^<]*)</span>").Groups[1].Value;
        }
        return true;
    });

    // A new browser logged in as the top administrator.
    public static Browser Browser()
    {
        var unused = made.Value;
        var browser = new global::Browser();
        if (!LogIn(browser, Id, global::Browser.Password).Contains("登录成功"))
            throw new InvalidOperationException("guanli/login.aspx did not log in " + Id + ": " + browser.Html);
        return browser;
    }

    // Posts login.aspx's log-in part (checkNumber null: the right one); returns the answer page.
    public static string LogIn(Browser browser, string id, string password, string checkNumber = null)
    {
        browser.Get("guanli/login.aspx");
        return browser.Post(null, "uid", id, "PasswordBox", password, "CheckNumber", checkNumber ?? browser.CheckNumber(),
            "Button1", "登录");
    }
}
