<%@ Page Language="C#" AutoEventWireup="true" CodeFile="kefu1.aspx.cs" Inherits="guanli_kefu1" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>客服</title>
</head>
<body>
    <form id="form1" runat="server">
        类型：<asp:DropDownList ID="DropDownList1" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownList1_SelectedIndexChanged">
            <asp:ListItem>QQ</asp:ListItem>
            <asp:ListItem>电话</asp:ListItem>
            <asp:ListItem>邮箱</asp:ListItem>
        </asp:DropDownList><br />
        <asp:RadioButton ID="RadioButton1" runat="server" GroupName="caozuo" Text="添加" Checked="true" />
        <asp:TextBox ID="TextBox1" runat="server" /><br />
        <asp:RadioButton ID="RadioButton2" runat="server" GroupName="caozuo" Text="删除" />
        <asp:DropDownList ID="DropDownList2" runat="server" /><br />
        <asp:Button ID="Button1" runat="server" Text="确定" OnClick="Button1_Click" />
        现有<asp:Label ID="Label1" runat="server" />客服见上列表
        <br /><a href="login.aspx">返回</a>
    </form>
</body>
</html>
