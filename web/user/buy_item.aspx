<%@ Page Language="C#" AutoEventWireup="true" CodeFile="buy_item.aspx.cs" Inherits="user_buy_item" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>购买道具</title>
</head>
<body>
    <form id="form1" runat="server">
        <p>会员：<asp:Label ID="Label1" runat="server" /></p>
        <ul id="rongqi" runat="server"></ul>
        <p><a href="dingdan.aspx">我的定单</a> <a href="user.aspx">返回</a></p>
    </form>
</body>
</html>
