/*
 * Tests the network pages under Network/ with two or more freshly registered members. Create posts
 * back CheckBox1 on its own first when a password is wanted, then sends it again with both
 * password boxes, and reads the new number from Label1. Enter looks the number up, fills the
 * password box only when the page shows one, and returns Label2's message. Folder and List read
 * ids and listings, and SetStep opens set_Network.aspx for folder N<number> and moves to the step
 * of the chosen radio button.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

// Network/*.aspx: members share folders through networks (局域网).
public class NetworkTests
{
    // Creates a network through Create_Network.aspx and returns the number it shows ("" when none).
    static string Create(Browser b, string name, string password = null, string confirm = null)
    {
        b.Get("Network/Create_Network.aspx");
        var fields = new List<string> { "Network_name", name, "Button1", "创建" };
        if (password != null)
        {
            // The checkbox postback comes first so the final post carries the hidden fields of the
            // page it returns.
            b.Post(null, "__EVENTTARGET", "CheckBox1", "CheckBox1", "on");
            fields.AddRange(new[] { "CheckBox1", "on", "password1", password, "password2", confirm ?? password });
        }
        b.Post(null, fields.ToArray());
        // A refused create leaves no digits in Label1, which gives "".
        return Regex.Match(b.Html, "id=\"Label1\">(\\d+)<").Groups[1].Value;
    }

    // Looks the network up and joins it through Enter_Network.aspx; returns Label2's message.
    static string Enter(Browser b, string number, string password = "")
    {
        b.Get("Network/Enter_Network.aspx");
        b.Post(null, "NetworkID", number, "Button1", "查找");
        // Button3 is posted either way. The password box is only answered when the page shows it.
        if (b.Html.Contains("name=\"Networkpasswork\"")) b.Post(null, "Networkpasswork", password, "Button3", "加入");
        else b.Post(null, "Button3", "加入");
        return Regex.Match(b.Html, "id=\"Label2\">([^<]*)<").Groups[1].Value;
    }

    static string Folder(Browser b, string name)
    {
        b.Get("userfolist.aspx?caozuo=xinjian&mulu=zhu&name=" + name);
        // Names here are plain ASCII without special characters, so neither the query nor the
        // pattern needs escaping.
        return Regex.Match(b.Html, "speak\\(this,'([^']+)','" + name + "','w'").Groups[1].Value;
    }

    static string List(Browser b, string folder)
    {
        return b.Get("Network/Network.aspx?event=list&folder=" + folder);
    }

    // Opens set_Network.aspx as a browser does, picks a radio button and goes to its step.
    static void SetStep(Browser b, string number, string radio)
    {
        // A network is addressed as folder N<number>, here and in members' lists.
        b.Get("Network/set_Network.aspx?folder=N" + number);
        b.Post(null, "set", radio, "table1_next", "下一步");
    }

    [Fact]
    public void MembersCreateNetworksWithAndWithoutPassword()
    {
        var b = new Browser();
        b.Register("nc");
        Create(b, "");
        Assert.Contains("局域网名不能为空", b.Html);
        Assert.DoesNotContain("id=\"table2\"", b.Html);
        // Mismatched passwords yield no number, and Label3 appears on the page instead.
        Assert.Equal("", Create(b, "pw", "abc1", "abc2"));
        Assert.Contains("id=\"Label3\"", b.Html);

        var open = Create(b, "open");
        var closed = Create(b, "closed", "abc1");
        Assert.NotEqual("", open);
        Assert.NotEqual("", closed);
        // Each network gets its own number.
        Assert.NotEqual(open, closed);

        // Enter_Network asks for a password only for the network made with one
        b.Get("Network/Enter_Network.aspx");
        b.Post(null, "NetworkID", open, "Button1", "查找");
        Assert.DoesNotContain("Networkpasswork", b.Html);
        // Button2 returns to the lookup form, so a second number can be searched from the same
        // page.
        b.Post(null, "Button2", "上一步");
        b.Post(null, "NetworkID", closed, "Button1", "查找");
        Assert.Contains("name=\"Networkpasswork\"", b.Html);
    }

    [Fact]
    public void AMemberEntersANetworkByNumberWithItsPassword()
    {
        var owner = new Browser();
        var ownerId = owner.Register("no");
        var number = Create(owner, "team", "key42");

        var member = new Browser();
        member.Register("nm");
        member.Get("Network/Enter_Network.aspx");
        member.Post(null, "NetworkID", number, "Button1", "查找");
        Assert.Contains("您想要加入由" + ownerId + "创建的team", member.Html);
        // A wrong password is refused and adds nothing to the member's top-level list. The right
        // one adds an entry of type 'N' named after the network.
        Assert.Equal("密码错误", Enter(member, number, "key43"));
        Assert.DoesNotContain("'N" + number + "'", List(member, "zhu"));
        Assert.Equal("加入成功", Enter(member, number, "key42"));
        Assert.Contains("speak(this,'N" + number + "','team','N')", List(member, "zhu"));

        member.Get("Network/Enter_Network.aspx");
        // A number that no network has is reported on the lookup page.
        member.Post(null, "NetworkID", "999999999", "Button1", "查找");
        Assert.Contains("无法查到此网络号对应的网络信息", member.Html);
    }

    [Fact]
    public void TheOwnerSharesAFolderThatMembersListAndTakesItBack()
    {
        var owner = new Browser();
        var ownerId = owner.Register("so");
        var number = Create(owner, "share");
        var shared = Folder(owner, "docs");
        var other = Folder(owner, "private");
        owner.Upload("upload.aspx", "plan.txt", Encoding.UTF8.GetBytes("plan"), "TextBox3", "", "Upload", "上传");
        owner.Get("userfolist.aspx?caozuo=liebiao&mulu=zhu");
        var file = Regex.Match(owner.Html, "speak\\(this,'([^']+)','plan.txt','f'").Groups[1].Value;
        // Moving plan.txt into docs lets a member see it later through the shared folder.
        owner.Get("userfolist.aspx?caozuo=movefile&mulu=zhu&file=" + file + "&wenjianjia=" + shared);

        owner.Get("Network/Share_folder.aspx?folder=" + shared);
        // RadioButton1 with DropDownList1 shares the folder into the network numbered in the
        // drop-down.
        owner.Post(null, "share", "RadioButton1", "DropDownList1", number, "table1_next", "确定");
        Assert.Contains("操作完成", owner.Html);

        var member = new Browser();
        member.Register("sm");
        Assert.Equal("加入成功", Enter(member, number));
        // The counts include the one shared folder and both members, the owner among them.
        Assert.Equal("局域网ID:<br />" + number + "<br />局域网名:<br />share<br />创建者:<br />" + ownerId
            + "<br />共有1文件夹,2个成员<br />", member.Get("Network/Network.aspx?event=Networkinfo&folder=N" + number));
        // Inside the network, the shared folder shows with type NFD and its contents list for
        // members. The owner's unshared folder is refused.
        Assert.Contains("speak(this,'" + shared + "','docs','NFD')", List(member, "N" + number));
        Assert.Contains("speak(this,'" + file + "','plan.txt','f')", List(member, shared));
        Assert.StartsWith("共享者:<br />" + ownerId + "<br />docs<br />", member.Get("Network/Network.aspx?event=folderinfo&folder=" + shared));
        Assert.Equal("没有操作权限", List(member, other));

        // a member can't share a folder that isn't theirs
        member.Get("Network/Share_folder.aspx?folder=" + other);
        Assert.Equal("没有操作权限", member.Html);

        owner.Get("Network/Share_folder.aspx?folder=" + shared);
        Assert.Contains("<option value=\"" + number + "\">share</option>", owner.Html);
        // RadioButton2 with DropDownList2 takes the folder back, after which the member loses both
        // its entry and its contents.
        owner.Post(null, "share", "RadioButton2", "DropDownList2", number, "table1_next", "确定");
        Assert.Contains("操作完成", owner.Html);
        Assert.DoesNotContain("'NFD'", List(member, "N" + number));
        Assert.Equal("没有操作权限", List(member, shared));
    }

    [Fact]
    public void TheOwnerRenamesChangesPasswordAndClosesAndAMemberLeaves()
    {
        var owner = new Browser();
        owner.Register("to");
        var number = Create(owner, "old");
        var member = new Browser();
        member.Register("tm");
        Assert.Equal("加入成功", Enter(member, number));

        member.Get("Network/set_Network.aspx?folder=N" + number);
        // A member's settings page has no rename option; RadioButton4 leads that member to the
        // leave step.
        Assert.DoesNotContain("RadioButton1", member.Html);
        SetStep(member, number, "RadioButton4");
        member.Post(null, "Button7", "确定");
        Assert.Contains("已退出局域网", member.Html);
        Assert.DoesNotContain("'N" + number + "'", List(member, "zhu"));

        SetStep(owner, number, "RadioButton1");
        // The rename step is prefilled with the network's current name.
        Assert.Contains("value=\"old\"", owner.Html);
        owner.Post(null, "Networkname", "renamed", "rename_next", "确定");
        Assert.Contains("局域网已重命名", owner.Html);
        Assert.Contains("speak(this,'N" + number + "','renamed','N')", List(owner, "zhu"));

        SetStep(owner, number, "RadioButton2");
        // RadioButton6 sets a password from the two boxes. The mismatch is refused first, then the
        // matching pair is saved, so the member's empty password now fails.
        owner.Post(null, "pw", "RadioButton6", "TextBox1", "new1", "TextBox2", "new2", "password_next", "确定");
        Assert.Contains("密码和确认密码不符", owner.Html);
        owner.Post(null, "pw", "RadioButton6", "TextBox1", "new1", "TextBox2", "new1", "password_next", "确定");
        Assert.Contains("密码已修改", owner.Html);
        Assert.Equal("密码错误", Enter(member, number, ""));

        // 不设密码 takes the password away, whatever the boxes still hold
        SetStep(owner, number, "RadioButton2");
        owner.Post(null, "pw", "RadioButton5", "TextBox1", "stale", "TextBox2", "", "password_next", "确定");
        Assert.Contains("密码已修改", owner.Html);
        Assert.Equal("加入成功", Enter(member, number));

        // RadioButton3 and then Button4 close the network, which disappears from both the owner's
        // and the rejoined member's lists.
        SetStep(owner, number, "RadioButton3");
        owner.Post(null, "Button4", "确定");
        Assert.Contains("局域网已关闭", owner.Html);
        Assert.DoesNotContain("'N" + number + "'", List(owner, "zhu"));
        Assert.DoesNotContain("'N" + number + "'", List(member, "zhu"));
    }
}
