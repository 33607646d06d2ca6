/*
 * Fetches the check-number image with a fresh browser and checks that it is a JPEG whose answer,
 * read back from the site's cookie, lies between 1 and 18.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

public class CheckNumberTests
{
    [Fact]
    public void CheckNumberIsAJpegAndItsAnswerIsInTheCookie()
    {
        var browser = new Browser();
        var response = browser.Http.GetAsync("user/CheckNumber.aspx").Result;
        var bytes = response.Content.ReadAsByteArrayAsync().Result;
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("image/jpeg", response.Content.Headers.ContentType.MediaType.ToLowerInvariant());
        // FF D8 is the JPEG start-of-image marker, so the body itself is checked and not only the
        // header.
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, new[] { bytes[0], bytes[1] });
        var answer = int.Parse(browser.CookieValue("cn"));
        Assert.InRange(answer, 1, 18);
    }
}
