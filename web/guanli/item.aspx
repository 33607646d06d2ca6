<%@ Page Language="C#" AutoEventWireup="true" CodeFile="item.aspx.cs" Inherits="guanli_item" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>道具</title>
</head>
<body>
    <form id="form1" runat="server">
        <ul id="rongqi" runat="server"></ul>
        <fieldset>
            <legend>添加道具</legend>
            名称：<asp:TextBox ID="name" runat="server" /><br />
            作用：<asp:DropDownList ID="UsageList" runat="server"><asp:ListItem>扩容</asp:ListItem></asp:DropDownList><br />
            效果(MB)：<asp:TextBox ID="EffectBox" runat="server" /><br />
            价格(元)：<asp:TextBox ID="jiage" runat="server" /><br />
            有效期(天)：<asp:TextBox ID="ValidityBox" runat="server" /><br />
            <asp:Button ID="tianjia" runat="server" Text="添加" OnClick="tianjia_Click" />
        </fieldset>
        <a href="login.aspx">返回</a>
    </form>
</body>
</html>
