/*
 * Exercises the site over HTTP: files are uploaded through up.aspx, the number is read from the
 * page's download link, and a separate Browser then loads or posts file.aspx and compares the
 * answer byte for byte with what was sent. The helpers Bytes, Upload and Press are shared by the
 * tests. One test rewrites site/web.config and restores it in a finally block, so the site
 * restarts while that test runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

// up.aspx (visitors' upload) and file.aspx (download by number).
public class UploadDownloadTests
{
    /// <summary>
    /// The length is the seed, so a given length always yields the same bytes within a run.
    /// </summary>
    static byte[] Bytes(int length)
    {
        var bytes = new byte[length];
        new Random(length).NextBytes(bytes);
        return bytes;
    }

    // Uploads through up.aspx as a visitor and returns the number the page links to ("" when it shows none).
    static string Upload(Browser browser, string name, byte[] content, string password = "")
    {
        browser.Upload("up.aspx", name, content, "TextBox3", password, "Upload", "上传");
        // Takes the first anchor whose href ends in file.aspx?number=; with no match
        // Groups[1].Value is "", which RefusedExtensionIsNotStored relies on.
        return Regex.Match(browser.Html, "<a[^>]*href=\"[^\"]*file\\.aspx\\?number=(\\w+)\"").Groups[1].Value;
    }

    // Posts file.aspx's form (the download button) and returns the raw answer.
    static HttpResponseMessage Press(Browser browser, params string[] fields)
    {
        var form = new FormUrlEncodedContent(browser.Fields(fields));
        // Posts back to the address of the last loaded page and returns the raw response without
        // loading it into Html, so binary bodies can be compared.
        return browser.Http.PostAsync(browser.Response.RequestMessage.RequestUri, form).Result;
    }

    [Fact]
    public void VisitorUploadsAndAnyoneDownloadsTheSameBytes()
    {
        var content = Bytes(3000);
        var id = Upload(new Browser(), "notes.txt", content);
        Assert.NotEqual("", id);

        // A new Browser shows that the download needs nothing kept by the uploading Browser.
        var other = new Browser();
        other.Get("file.aspx?number=" + id);
        // "2.93KB" is 3000 / 1024 = 2.9297 rounded to two places, and each value must be the whole
        // text of an element.
        foreach (var shown in new[] { id, "notes.txt", "2.93KB", ".txt", "127.0.0.1" })
            Assert.Contains(">" + shown + "<", other.Html);
        Assert.Contains("id=\"Label6\">0<", other.Html);
        // No password was set, so the page shows no password box.
        Assert.DoesNotContain("TextBox1", other.Html);

        var answer = Press(other, "Button1", "下载");
        Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
        Assert.Equal(content, answer.Content.ReadAsByteArrayAsync().Result);
    }

    [Fact]
    public void DownloadPasswordIsCheckedBeforeTheFileIsGiven()
    {
        var content = Bytes(5000);
        var id = Upload(new Browser(), "secret.zip", content, "open123");

        var other = new Browser();
        other.Get("file.aspx?number=" + id);
        Assert.Contains("name=\"TextBox1\"", other.Html);
        // the page's view state keeps the stored password from the visitor
        var state = Convert.FromBase64String(Regex.Match(other.Html, "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value);
        // The jiami form of the password must not appear in the decoded view state either.
        Assert.DoesNotContain(new publicclass().jiami("open123"), Encoding.ASCII.GetString(state));
        other.Post(null, "TextBox1", "wrong1", "Button1", "下载");
        Assert.Contains("下载密码错误，请输入正确的密码", other.Html);
        // A wrong password also marks td1 with a red border.
        Assert.Matches("id=\"td1\"[^>]*style=\"border:#ff0000 thin solid", other.Html);

        // With the right password the same form post returns the file itself.
        var answer = Press(other, "TextBox1", "open123", "Button1", "下载");
        Assert.Equal(content, answer.Content.ReadAsByteArrayAsync().Result);
    }

    [Fact]
    public void ImageWithoutPasswordIsAnsweredInline()
    {
        var content = Bytes(2000);
        var id = Upload(new Browser(), "photo.png", content);
        // A plain GET, with no button press, already returns the image bytes.
        var answer = new Browser().Http.GetAsync("file.aspx?number=" + id).Result;
        Assert.Equal(content, answer.Content.ReadAsByteArrayAsync().Result);
    }

    [Fact]
    public void RangeRequestResumesFromTheOffset()
    {
        var content = Bytes(40000);
        var id = Upload(new Browser(), "movie.avi", content);
        var request = new HttpRequestMessage(HttpMethod.Get, "file.aspx?number=" + id);
        // The open-ended range asks for everything from offset 25000, so the 206 answer holds the
        // last 15000 of the 40000 bytes.
        request.Headers.TryAddWithoutValidation("Range", "bytes=25000-");
        var answer = new Browser().Http.SendAsync(request).Result;
        Assert.Equal(HttpStatusCode.PartialContent, answer.StatusCode);
        Assert.Equal(content.Skip(25000).ToArray(), answer.Content.ReadAsByteArrayAsync().Result);
    }

    [Fact]
    public void ProgressForAnUploadIdIsNothingBeforeAndCompleteAfterTheUpload()
    {
        var browser = new Browser();
        browser.Get("up.aspx");
        // The UploadID field is read from up.aspx before uploading, so the later upload carries
        // this id.
        var uploadId = browser.Fields().Find(field => field.Key == "UploadID").Value;
        var progress = "dunhuakuang.aspx?caozuo=jindu&UploadID=" + uploadId;
        Assert.Equal("", new Browser().Get(progress));
        // The upload goes to the page already loaded in this browser, which holds that UploadID.
        browser.Upload(null, "progress.txt", Bytes(4000), "TextBox3", "", "Upload", "上传");
        Assert.Equal("100% 上传完成，已转入服务端处理请稍候", new Browser().Get(progress));
    }

    [Fact]
    public void UpAspxShowsTheDefaultLimitWhenWebConfigLeavesItOut()
    {
        // A new web.config restarts the site and a request in the restart may hang: each request gets 10 s, and the
        // limit counts once three requests in a row, a second apart, have shown it (for up to a minute).
        Func<string> limit = () =>
        {
            var shown = new List<string>();
            // Stops after 60 tries or once the last three readings agree; for example 10MB, 4MB,
            // 4MB, 4MB stops after four. On a timeout, continue still runs the iterator, so the
            // one-second sleep happens there too.
            for (int i = 0; i < 60 && (shown.Count < 3 || shown.Skip(shown.Count - 3).Distinct().Count() > 1); i++, Thread.Sleep(1000))
            {
                var browser = new Browser();
                browser.Http.Timeout = TimeSpan.FromSeconds(10);
                try { browser.Get("up.aspx"); } catch (AggregateException) { continue; }
                shown.Add(Regex.Match(browser.Html, "id=\"maxl\">([^<]*)<").Groups[1].Value);
            }
            // Null when no request succeeded.
            return shown.LastOrDefault();
        };
        var config = Browser.Run("site/web.config");
        var original = File.ReadAllText(config);
        // Drops the attribute together with its trailing space.
        File.WriteAllText(config, Regex.Replace(original, "maxRequestLength=\"\\d+\" ", ""));
        try
        {
            Assert.Equal("4MB", limit()); // ASP.NET's own default, 4096 KB
        }
        finally
        {
            File.WriteAllText(config, original);
            // Checks that the restored file brings back the 10MB limit.
            Assert.Equal("10MB", limit());
        }
    }

    [Fact]
    public void RefusedExtensionIsNotStored()
    {
        var browser = new Browser();
        var id = Upload(browser, "setup.exe", Bytes(1000));
        Assert.Contains("无法支持.exe文件", browser.Html);
        Assert.Equal("", id);
    }

    [Fact]
    public void UnknownNumberGoesToErrPage()
    {
        var browser = new Browser();
        browser.Get("file.aspx?number=nosuchfile");
        // The unknown number ends at err.htm after the redirect is followed, and that page answers
        // 200.
        Assert.EndsWith("/err.htm", browser.Response.RequestMessage.RequestUri.AbsolutePath);
        Assert.Equal(HttpStatusCode.OK, browser.Response.StatusCode);
    }
}
