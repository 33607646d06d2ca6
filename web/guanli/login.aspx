<%@ Page Language="C#" AutoEventWireup="true" CodeFile="login.aspx.cs" Inherits="guanli_login" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>管理员登录</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Panel ID="denglu" runat="server">
            <fieldset>
                <legend>管理员登录</legend>
                帐号：<asp:TextBox ID="uid" runat="server" /><br />
                密码：<asp:TextBox ID="PasswordBox" runat="server" TextMode="Password" /><br />
                校验码：<asp:TextBox ID="CheckNumber" runat="server" Width="40px" />
                <img src="../user/CheckNumber.aspx" alt="校验码" onclick="this.src='../user/CheckNumber.aspx?'+Math.random();" style="background:#000" /><br />
                <asp:Button ID="Button1" runat="server" Text="登录" OnClick="Button1_Click" />
            </fieldset>
        </asp:Panel>
        <asp:Panel ID="zhuce" runat="server" Visible="false">
            <fieldset>
                <legend>还没有顶级管理员：注册一个</legend>
                帐号：<asp:TextBox ID="zhuce_userid" runat="server" /><br />
                密码：<asp:TextBox ID="zhuce_password" runat="server" TextMode="Password" /><br />
                确认密码：<asp:TextBox ID="zhuce_password1" runat="server" TextMode="Password" /><br />
                邮箱：<asp:TextBox ID="zhuce_email" runat="server" /><br />
                <asp:Button ID="zhuce_zhuce" runat="server" Text="注册" OnClick="zhuce_zhuce_Click" />
            </fieldset>
            <fieldset>
                <legend>或让已有会员成为顶级管理员</legend>
                会员帐号：<asp:TextBox ID="TextBox1" runat="server" />
                <asp:Button ID="Button2" runat="server" Text="授权" OnClick="Button2_Click" />
            </fieldset>
        </asp:Panel>
        <asp:Label ID="Label1" runat="server" />
        <p>
            <a href="guanliyuan.aspx">管理员</a> |
            <a href="server.aspx">站点设置</a> |
            <a href="item.aspx">道具</a> |
            <a href="kefu1.aspx">客服</a> |
            <a href="chazhao.aspx">查找文件</a> |
            <a href="gg.aspx">公共区文件</a> |
            <a href="vip-file.aspx">用户文件</a> |
            <a href="user_dingdan.aspx">用户定单</a>
        </p>
    </form>
</body>
</html>
