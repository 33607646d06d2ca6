using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;

// A browser for the started site (SITE_URL, default http://127.0.0.1:8080/): keeps cookies,
// follows redirects and posts a page's forms with its hidden fields (view state, event validation).
public class Browser
{
    public static readonly Uri Site = new Uri(Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080/");
    public readonly CookieContainer Cookies = new CookieContainer();
    public readonly HttpClient Http;
    public HttpResponseMessage Response;
    public string Html = "";

    public Browser()
    {
        Http = new HttpClient(new HttpClientHandler { CookieContainer = Cookies }) { BaseAddress = Site };
    }

    public string Get(string path)
    {
        return Read(Http.GetAsync(path).Result);
    }

    // Posts the form of the last page read (or of `path`, read first) with its hidden fields and these name/value pairs.
    public string Post(string path, params string[] fields)
    {
        if (path != null) Get(path);
        var form = Fields(fields);
        return Read(Http.PostAsync(Response.RequestMessage.RequestUri, new FormUrlEncodedContent(form)).Result);
    }

    public List<KeyValuePair<string, string>> Fields(params string[] fields)
    {
        var form = new Dictionary<string, string>();
        foreach (Match m in Regex.Matches(Html, "<input[^>]*type=[\"']hidden[\"'][^>]*>", RegexOptions.IgnoreCase))
        {
            var name = Regex.Match(m.Value, "name=[\"']([^\"']*)[\"']");
            var value = Regex.Match(m.Value, "value=[\"']([^\"']*)[\"']");
            if (name.Success) form[name.Groups[1].Value] = WebUtility.HtmlDecode(value.Groups[1].Value);
        }
        for (int i = 0; i + 1 < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
        return new List<KeyValuePair<string, string>>(form);
    }

    // Posts the last page's form (or `path`'s) as a browser's multipart upload: hidden fields and these pairs first,
    // then the file as AttachFile (myHttpModule looks for UploadID before it).
    public string Upload(string path, string fileName, byte[] content, params string[] fields)
    {
        if (path != null) Get(path);
        var boundary = "----FileStoreTest" + Guid.NewGuid().ToString("N");
        var body = new MemoryStream();
        Action<string> write = text => { var bytes = Encoding.UTF8.GetBytes(text); body.Write(bytes, 0, bytes.Length); };
        foreach (var field in Fields(fields))
            write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + field.Key + "\"\r\n\r\n" + field.Value + "\r\n");
        write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"AttachFile\"; filename=\"" + fileName
            + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
        body.Write(content, 0, content.Length);
        write("\r\n--" + boundary + "--\r\n");
        var request = new ByteArrayContent(body.ToArray());
        request.Headers.TryAddWithoutValidation("Content-Type", "multipart/form-data; boundary=" + boundary);
        return Read(Http.PostAsync(Response.RequestMessage.RequestUri, request).Result);
    }

    public const string Password = "pw2026";

    // A name no test used before: the prefix and 8 random characters.
    public static string Fresh(string prefix)
    {
        return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
    }

    // Registers a new member through vip-login.aspx; the browser is then logged in as it.
    public string Register(string prefix)
    {
        var id = Fresh(prefix);
        Get("vip-login.aspx");
        Post(null, "CheckNumber", CheckNumber(), "zhuce_userid", id, "zhuce_password", Password,
            "zhuce_password1", Password, "zhuce_email", id + "@example.com", "zhuce_zhuce", "注册");
        return id;
    }

    // A new browser logged in as a new member (Register); id is the member's id.
    public static Browser Member(string prefix, out string id)
    {
        var browser = new Browser();
        id = browser.Register(prefix);
        return browser;
    }

    // Reads the check number the way the site stores it: the cookie publicclass.mycookie writes for "cn".
    public string CheckNumber()
    {
        Http.GetAsync("user/CheckNumber.aspx").Result.Dispose();
        return CookieValue("cn");
    }

    public string CookieValue(string item)
    {
        var site = new publicclass();
        var cookie = Cookies.GetCookies(Site)[site.jiami(item)];
        if (cookie == null) return "";
        var value = Regex.Match(cookie.Value, "(?:^|&)value=([^&]*)").Groups[1].Value;
        return WebUtility.UrlDecode(site.jiemi(value));
    }

    // A path under the folder where scripts/start keeps this run (RUN_DIR, set by scripts/test).
    public static string Run(string path)
    {
        return Path.Combine(Environment.GetEnvironmentVariable("RUN_DIR"), path);
    }

    // What the SMTP stand-in received so far.
    public static string Mails()
    {
        using (var log = new FileStream(Run("log/smtp.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            return new StreamReader(log).ReadToEnd();
    }

    public string Read(HttpResponseMessage response)
    {
        Response = response;
        Html = response.Content.ReadAsStringAsync().Result;
        return Html;
    }
}
