<%@ Page Language="C#" AutoEventWireup="true" CodeFile="file.aspx.cs" Inherits="FileDownloadPage" ViewStateEncryptionMode="Always" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>文件下载</title>
</head>
<body>
    <form id="form1" runat="server">
        <table>
            <tr><td>文件编号：</td><td><asp:Label ID="Label1" runat="server" /></td></tr>
            <tr><td>文件名：</td><td><asp:Label ID="Label2" runat="server" /></td></tr>
            <tr><td>大小：</td><td><asp:Label ID="Label3" runat="server" /></td></tr>
            <tr><td>类型：</td><td><asp:Label ID="Label4" runat="server" /></td></tr>
            <tr><td>下载次数：</td><td><asp:Label ID="Label6" runat="server" /></td></tr>
            <tr><td>上传者：</td><td><asp:Label ID="Label7" runat="server" /></td></tr>
            <tr id="tr1" runat="server" visible="false">
                <td>下载密码：</td>
                <td id="td1" runat="server"><asp:TextBox ID="TextBox1" runat="server" TextMode="Password" />
                    <asp:Label ID="Label5" runat="server" ForeColor="Red" Visible="false" /></td>
            </tr>
            <tr><td></td><td><asp:Button ID="Button1" runat="server" Text="下载" OnClick="Button1_Click" /></td></tr>
        </table>
        <asp:Label ID="banbeng" runat="server" />
    </form>
</body>
</html>
