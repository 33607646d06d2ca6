<%@ Page Language="C#" AutoEventWireup="true" CodeFile="guanliyuan.aspx.cs" Inherits="guanli_guanliyuan" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>管理员</title>
</head>
<body>
    <form id="form1" runat="server">
        <fieldset>
            <legend>注册新管理员</legend>
            帐号：<asp:TextBox ID="zhuce_userid" runat="server" /><br />
            密码：<asp:TextBox ID="zhuce_password" runat="server" TextMode="Password" /><br />
            确认密码：<asp:TextBox ID="zhuce_password1" runat="server" TextMode="Password" /><br />
            邮箱：<asp:TextBox ID="zhuce_email" runat="server" /><br />
            <asp:Button ID="zhuce_zhuce" runat="server" Text="注册" OnClick="zhuce_zhuce_Click" />
        </fieldset>
        <fieldset>
            <legend>给已有会员管理权限</legend>
            会员帐号：<asp:TextBox ID="TextBox1" runat="server" />
            <asp:Button ID="Button2" runat="server" Text="授权" OnClick="Button2_Click" />
        </fieldset>
        <fieldset>
            <legend>解除管理权限</legend>
            <asp:DropDownList ID="DropDownList1" runat="server" />
            <asp:Button ID="jiechu" runat="server" Text="解除" OnClick="jiechu_Click" />
        </fieldset>
        <a href="login.aspx">返回</a>
    </form>
</body>
</html>
