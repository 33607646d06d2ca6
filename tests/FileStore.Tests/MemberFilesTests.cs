/*
 * Exercises a member's file area through the pages behind vip-up.aspx. userfolist.aspx takes a
 * caozuo query for each action and answers with an HTML fragment. Id searches that fragment for
 * the xuanzhong.speak call that carries an item's id, name and type. Upload posts to upload.aspx
 * and then lists zhu to find the new file, and NewFolder reads the id from the list that the
 * create request returns. Later requests reuse those ids, so each step depends on the one before
 * it, and an empty id means the item is absent.
 */
using System;
using System.IO;
using System.Web;
using System.Text.RegularExpressions;
using Xunit;

// vip-up.aspx and the pages its requests go to: upload.aspx, userfolist.aspx, dunhuakuang.aspx, user/send_mail.aspx.
public class MemberFilesTests
{
    static string List(Browser b, string mulu)
    {
        return b.Get("userfolist.aspx?caozuo=liebiao&mulu=" + mulu);
    }

    // The id an item of this name and type ('f' file, 'w' folder) has in a list (its name HTML-encoded), "" when it is not there.
    static string Id(string list, string name, string type)
    {
        // The name is HTML-encoded and then regex-escaped, so R&D.txt is looked for as
        // R&amp;D\.txt. A failed match yields an empty group, which gives "".
        return Regex.Match(list, @"xuanzhong\.speak\(this,'(\w+)','" + Regex.Escape(HttpUtility.HtmlEncode(name)) + "','" + type + "'").Groups[1].Value;
    }

    // Uploads through upload.aspx (the form vip-up.aspx frames); returns the file's id in the top-level list.
    static string Upload(Browser b, string name, int length = 2048)
    {
        // The content is zeros of the given length, because only the size matters to the space and
        // size checks.
        b.Upload("upload.aspx", name, new byte[length], "TextBox3", "", "Upload", "上传");
        return Id(List(b, "zhu"), name, "f");
    }

    static string NewFolder(Browser b, string mulu, string name)
    {
        // EscapeDataString keeps & and non-ASCII characters in the name from breaking the query.
        return Id(b.Get("userfolist.aspx?caozuo=xinjian&mulu=" + mulu + "&name=" + Uri.EscapeDataString(name)), name, "w");
    }

    [Fact]
    public void UploadedFileIsListedAtTheTopWithTheUsedSpace()
    {
        var b = Browser.Member("up", out _);
        Assert.EndsWith("/vip-up.aspx", b.Response.RequestMessage.RequestUri.AbsolutePath);
        Assert.Contains("src=\"upload.aspx\"", b.Html);
        Assert.Contains("<form id=\"xiazai\" action=\"file.aspx\"", b.Html);

        // 512 * 1024 bytes is 0.5M, which a new member's report shows as 空间已用：0.5M/100M.
        var id = Upload(b, "report.txt", 512 * 1024);
        Assert.NotEqual("", id);
        // At this point b.Html is the zhu list, which passes each file's id to the xiazai form
        // posting to file.aspx.
        Assert.Contains("document.getElementById('file').value='" + id + "';xiazai.submit();", b.Html);
        Assert.Contains("空间已用：0.5M/100M", b.Get("userfolist.aspx?caozuo=rongliang"));
        // a refused extension is matched whole: .c is taken, though refused ones begin with it
        Assert.NotEqual("", Upload(b, "main.c"));
    }

    [Fact]
    public void FolderIsCreatedRenamedOpenedAndLeftByItsParentEntry()
    {
        var b = Browser.Member("dir", out _);
        Assert.Contains("xinjian(xinjian_text1.value)", b.Get("dunhuakuang.aspx?caozuo=xinjian"));
        var a = NewFolder(b, "zhu", "新建文件夹");
        Assert.NotEqual("", a);

        // The rename dialog keeps the folder id in gaiming_h1 and echoes the proposed name with &
        // encoded.
        b.Get("dunhuakuang.aspx?caozuo=gaiming&wenjianjia=" + a + "&name=" + Uri.EscapeDataString("新建&文件夹"));
        Assert.Contains("id='gaiming_h1' value='" + a + "'", b.Html);
        Assert.Contains("value='新建&amp;文件夹'", b.Html);
        // Renaming returns the updated list: the same id appears under the new name, the & only in
        // encoded form, and the old name is gone.
        Assert.Equal(a, Id(b.Get("userfolist.aspx?caozuo=cm&wenjianjia=" + a + "&name=" + Uri.EscapeDataString("照片&视频")), "照片&视频", "w"));
        Assert.DoesNotContain("照片&视频", b.Html);
        Assert.Equal("", Id(b.Html, "新建文件夹", "w"));

        // A folder made inside a appears only in a's list and not at the top level.
        var inner = NewFolder(b, a, "2024");
        Assert.Equal("", Id(List(b, "zhu"), "2024", "w"));
        // The inner list starts with a parent entry of type 'z' that points to a and goes up on
        // double-click. a's parent entry points to zhu, and zhu has no parent entry.
        Assert.Contains("xuanzhong.speak(this,'" + a + "',null,'z');window.event.cancelBubble=true;\" ondblclick=\"folderpath.up();", List(b, inner));
        Assert.Contains("xuanzhong.speak(this,'zhu',null,'z')", List(b, a));
        Assert.DoesNotContain("folderpath.up()", List(b, "zhu"));
    }

    [Fact]
    public void FilesAndFoldersAreMovedAndDeletedWithTheStoredFile()
    {
        var b = Browser.Member("mv", out _);
        var f = Upload(b, "move.txt");
        var a = NewFolder(b, "zhu", "A");
        var c = NewFolder(b, "zhu", "B");
        // Each move answers with the list of mulu=zhu, which must no longer hold the moved item.
        Assert.Equal("", Id(b.Get("userfolist.aspx?caozuo=movefile&file=" + f + "&wenjianjia=" + a + "&mulu=zhu"), "move.txt", "f"));
        Assert.Equal("", Id(b.Get("userfolist.aspx?caozuo=movefolder&folder=" + c + "&wenjianjia=" + a + "&mulu=zhu"), "B", "w"));
        var inA = List(b, a);
        Assert.Equal(f, Id(inA, "move.txt", "f"));
        Assert.Equal(c, Id(inA, "B", "w"));
        // a folder never goes into its own sub-folder
        Assert.Equal(a, Id(b.Get("userfolist.aspx?caozuo=movefolder&folder=" + a + "&wenjianjia=" + c + "&mulu=zhu"), "A", "w"));

        // Each delete answers with a's list, without the deleted item.
        Assert.Equal("", Id(b.Get("userfolist.aspx?caozuo=df&file=" + f + "&mulu=" + a), "move.txt", "f"));
        Assert.Equal("", Id(b.Get("userfolist.aspx?caozuo=dw&wenjianjia=" + c + "&mulu=" + a), "B", "w"));
        Assert.Equal("", Id(List(b, a), "B", "w"));
        // After the delete, the file's download ends on err.htm.
        b.Get("file.aspx?number=" + f);
        Assert.EndsWith("/err.htm", b.Response.RequestMessage.RequestUri.AbsolutePath);
        var userid = b.CookieValue("userid");
        // Stored files end in _<userid>; since this member's only .txt file was deleted, none may
        // remain in site/file.
        Assert.Empty(Directory.GetFiles(Browser.Run("site/file"), "*_" + userid + ".txt"));
    }

    [Fact]
    public void FileAndFolderInformationIsShown()
    {
        var b = Browser.Member("info", out _);
        var f = Upload(b, "R&D.txt");
        var a = NewFolder(b, "zhu", "docs&notes");
        b.Get("userfolist.aspx?caozuo=movefile&file=" + f + "&wenjianjia=" + a + "&mulu=zhu");
        // The default 2048 bytes is reported as 2KB, with no downloads yet.
        Assert.StartsWith("R&amp;D.txt<br />.txt文件<br />大小:2KB<br />下载次数:0<br />", b.Get("userfolist.aspx?caozuo=filexinxi&file=" + f));
        // The folder holds only the moved file: 0 folders, 1 file, 2KB in total.
        Assert.Equal("docs&amp;notes<br />文件夹<br />共有0文件夹,1文件<br />2KB", b.Get("userfolist.aspx?caozuo=wenjianjiaxinxi&mulu=" + a));
    }

    [Fact]
    public void PublishedLinkIsMailedToAFriend()
    {
        var b = Browser.Member("pub", out _);
        var f = Upload(b, "share&1.txt");
        var link = Browser.Site + "file.aspx?number=" + f;
        // The publish dialog links to the file's absolute download address, built from
        // Browser.Site.
        Assert.Contains("href='" + link + "'", b.Get("dunhuakuang.aspx?caozuo=fabu&file=" + f + "&name=" + Uri.EscapeDataString("share&1.txt")));
        Assert.Contains("你的文件share&amp;1.txt<br />", b.Html);
        // The address contains the file id, which tells this test's mail apart from the others in
        // the shared SMTP log.
        Assert.Equal("邮件发送成功", b.Get("user/send_mail.aspx?Address=friend" + f + "@example.com&file=" + f));
        var mails = Browser.Mails().Replace("=\n", "").Replace("=3D", "="); // the body is quoted-printable
        Assert.Contains("friend" + f + "@example.com", mails);
        Assert.Contains(link, mails);
    }

    [Fact]
    public void AnotherMembersFileOrFolderIsNotChanged()
    {
        var owner = Browser.Member("own", out _);
        var f = Upload(owner, "mine.txt");
        var a = NewFolder(owner, "zhu", "mine");
        var other = Browser.Member("oth", out _);
        // Every action on the owner's file or folder, listing included, must answer exactly 没有操作权限
        // to another member.
        foreach (var query in new[] { "df&file=" + f, "movefile&file=" + f + "&wenjianjia=zhu", "cm&wenjianjia=" + a + "&name=x",
            "movefolder&folder=" + a + "&wenjianjia=zhu", "dw&wenjianjia=" + a, "xinjian&name=x&mulu=" + a, "liebiao&mulu=" + a })
            Assert.Equal("没有操作权限", other.Get("userfolist.aspx?caozuo=" + query));
        // Afterwards the owner's items are unchanged, and no folder x was created inside mine.
        var list = List(owner, "zhu");
        Assert.Equal(f, Id(list, "mine.txt", "f"));
        Assert.Equal(a, Id(list, "mine", "w"));
        Assert.Equal("", Id(List(owner, a), "x", "w"));
    }
}
