<%@ Page Language="C#" AutoEventWireup="true" Inherits="Network_Enter_Network" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>加入局域网</title>
</head>
<body>
    <form id="form1" runat="server">
        <table id="table1" runat="server">
            <tr>
                <td>局域网号：<asp:TextBox ID="NetworkID" runat="server" />
                    <asp:Button ID="Button1" runat="server" Text="查找" OnClick="Button1_Click" /></td>
            </tr>
        </table>
        <table id="table2" runat="server" visible="false">
            <tr>
                <td><asp:Label ID="Label1" runat="server" /></td>
            </tr>
            <tr>
                <td id="table2_tr1" runat="server" visible="false">密码：<asp:TextBox ID="Networkpasswork" runat="server" TextMode="Password" /></td>
            </tr>
            <tr>
                <td><asp:Button ID="Button2" runat="server" Text="上一步" OnClick="Button2_Click" />
                    <asp:Button ID="Button3" runat="server" Text="加入" OnClick="Button3_Click" /></td>
            </tr>
        </table>
        <table id="table3" runat="server" visible="false">
            <tr>
                <td><asp:Label ID="Label2" runat="server" /></td>
            </tr>
            <tr>
                <td><asp:Button ID="Button4" runat="server" Text="上一步" OnClick="Button4_Click" /></td>
            </tr>
        </table>
    </form>
</body>
</html>
