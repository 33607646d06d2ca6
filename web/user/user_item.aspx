<%@ Page Language="C#" AutoEventWireup="true" CodeFile="user_item.aspx.cs" Inherits="user_user_item" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>我的道具</title>
</head>
<body>
    <form id="form1" runat="server">
        <p>会员：<asp:Label ID="Label1" runat="server" /></p>
        <ul id="rongqi" runat="server"></ul>
        <p><a href="buy_item.aspx">购买道具</a> <a href="user.aspx">返回</a></p>
    </form>
</body>
</html>
