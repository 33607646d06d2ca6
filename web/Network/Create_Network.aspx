<%@ Page Language="C#" AutoEventWireup="true" Inherits="Network_Create_Network" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>创建局域网</title>
</head>
<body>
    <form id="form1" runat="server">
        <table id="table1" runat="server">
            <tr>
                <td>局域网名：</td>
                <td id="td1" runat="server"><asp:TextBox ID="Network_name" runat="server" />
                    <asp:Label ID="Label2" runat="server" ForeColor="Red" Visible="false" /></td>
            </tr>
            <tr>
                <td colspan="2"><asp:CheckBox ID="CheckBox1" runat="server" Text="设置密码" AutoPostBack="true" /></td>
            </tr>
            <tr id="tr1" runat="server">
                <td>密码：</td>
                <td><asp:TextBox ID="password1" runat="server" TextMode="Password" /></td>
            </tr>
            <tr id="tr2" runat="server">
                <td>确认密码：</td>
                <td id="td2" runat="server"><asp:TextBox ID="password2" runat="server" TextMode="Password" />
                    <asp:Label ID="Label3" runat="server" ForeColor="Red" Visible="false" Text="密码和确认密码不符" /></td>
            </tr>
            <tr>
                <td colspan="2"><asp:Button ID="Button1" runat="server" Text="创建" OnClick="Button1_Click" /></td>
            </tr>
        </table>
        <table id="table2" runat="server" visible="false">
            <tr>
                <td>局域网已创建，局域网号：<asp:Label ID="Label1" runat="server" /></td>
            </tr>
        </table>
    </form>
</body>
</html>
