<%@ Page Language="C#" AutoEventWireup="true" CodeFile="gaimi.aspx.cs" Inherits="gaimi" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>修改密码</title>
</head>
<body>
    <form id="form1" runat="server">
        <p>会员：<asp:Label ID="Label1" runat="server" /></p>
        旧密码：<asp:TextBox ID="TextBox1" runat="server" TextMode="Password" /><br />
        新密码：<asp:TextBox ID="TextBox2" runat="server" TextMode="Password" /><br />
        确认新密码：<asp:TextBox ID="TextBox3" runat="server" TextMode="Password" /><br />
        <asp:Button ID="Button1" runat="server" Text="修改密码" OnClick="Button1_Click" />
        <p><a href="user.aspx">返回</a></p>
    </form>
</body>
</html>
