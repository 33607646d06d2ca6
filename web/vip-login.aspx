<%@ Page Language="C#" AutoEventWireup="true" CodeFile="vip_login.aspx.cs" Inherits="vip_login" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>会员登录</title>
</head>
<body>
    <form id="form1" runat="server">
        <p>校验码：<asp:TextBox ID="CheckNumber" runat="server" Width="40px" />
            <img src="user/CheckNumber.aspx" alt="校验码" onclick="this.src='user/CheckNumber.aspx?'+Math.random();" style="background:#000" /></p>
        <fieldset>
            <legend>会员登录</legend>
            帐号：<asp:TextBox ID="username" runat="server" /><br />
            密码：<asp:TextBox ID="password" runat="server" TextMode="Password" /><br />
            <asp:Button ID="Button7" runat="server" Text="登录" OnClick="Button7_Click" />
        </fieldset>
        <fieldset>
            <legend>注册新会员</legend>
            帐号：<asp:TextBox ID="zhuce_userid" runat="server" /><br />
            密码：<asp:TextBox ID="zhuce_password" runat="server" TextMode="Password" /><br />
            确认密码：<asp:TextBox ID="zhuce_password1" runat="server" TextMode="Password" /><br />
            邮箱：<asp:TextBox ID="zhuce_email" runat="server" /><br />
            <asp:Button ID="zhuce_zhuce" runat="server" Text="注册" OnClick="zhuce_zhuce_Click" />
        </fieldset>
        <fieldset>
            <legend>找回密码</legend>
            <asp:DropDownList ID="DropDownList1" runat="server">
                <asp:ListItem Value="id">用户名</asp:ListItem>
                <asp:ListItem Value="email">邮箱</asp:ListItem>
            </asp:DropDownList>
            <asp:TextBox ID="TextBox1" runat="server" />
            <asp:Button ID="Button2" runat="server" Text="找回密码" OnClick="Button2_Click" />
        </fieldset>
        <p><a href="up.aspx">不登录，直接上传文件</a></p>
        <asp:Label ID="banbeng" runat="server" />
    </form>
</body>
</html>
