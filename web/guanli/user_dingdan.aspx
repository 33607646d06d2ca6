<%@ Page Language="C#" AutoEventWireup="true" CodeFile="user_dingdan.aspx.cs" Inherits="user_dingdan" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>用户定单</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="DropDownList1" runat="server">
            <asp:ListItem Value="owner">用户名</asp:ListItem>
            <asp:ListItem Value="number">定单编号</asp:ListItem>
        </asp:DropDownList>
        <asp:TextBox ID="tiaojian" runat="server" />
        <asp:Button ID="chaxun" runat="server" Text="查找" />
        <asp:Table ID="dingdan" runat="server" Width="100%" />
        <a href="login.aspx">返回</a>
    </form>
</body>
</html>
