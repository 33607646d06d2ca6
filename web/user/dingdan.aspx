<%@ Page Language="C#" AutoEventWireup="true" CodeFile="dingdan.aspx.cs" Inherits="user_dingdan" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>我的定单</title>
</head>
<body>
    <form id="form1" runat="server">
        <p>会员：<asp:Label ID="Label1" runat="server" /></p>
        <asp:Table ID="dingdan" runat="server" Width="100%" />
        <p><a href="user_item.aspx">我的道具</a> <a href="user.aspx">返回</a></p>
    </form>
</body>
</html>
