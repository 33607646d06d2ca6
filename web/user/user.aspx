<%@ Page Language="C#" AutoEventWireup="true" CodeFile="user.aspx.cs" Inherits="user_user" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>会员中心</title>
</head>
<body>
    <form id="form1" runat="server">
        <p>会员：<asp:Label ID="userid" runat="server" /></p>
        <ul>
            <li><a href="gaimi.aspx">修改密码</a></li>
            <li><a href="buy_item.aspx">购买道具</a></li>
            <li><a href="dingdan.aspx">我的定单</a></li>
            <li><a href="user_item.aspx">我的道具</a></li>
            <li><a href="../vip-up.aspx">我的文件</a></li>
        </ul>
        <p>客服：<br /><%= kefu() %></p>
    </form>
</body>
</html>
