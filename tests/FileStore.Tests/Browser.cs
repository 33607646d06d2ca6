using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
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

    public string Read(HttpResponseMessage response)
    {
        Response = response;
        Html = response.Content.ReadAsStringAsync().Result;
        return Html;
    }
}
