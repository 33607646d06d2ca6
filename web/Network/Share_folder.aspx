<%@ Page Language="C#" AutoEventWireup="true" Inherits="Network_Share_folder" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>共享文件夹</title>
</head>
<body>
    <form id="form1" runat="server">
        <table id="table1" runat="server">
            <tr>
                <td><asp:RadioButton ID="RadioButton1" runat="server" GroupName="share" Text="共享到局域网" Checked="true" /></td>
                <td><asp:DropDownList ID="DropDownList1" runat="server" /></td>
            </tr>
            <tr>
                <td><asp:RadioButton ID="RadioButton2" runat="server" GroupName="share" Text="从局域网取消共享" /></td>
                <td><asp:DropDownList ID="DropDownList2" runat="server" /></td>
            </tr>
            <tr>
                <td colspan="2"><asp:Button ID="table1_next" runat="server" Text="确定" OnClick="table1_next_Click" /></td>
            </tr>
        </table>
        <table id="table2" runat="server" visible="false">
            <tr>
                <td>操作完成</td>
            </tr>
        </table>
    </form>
</body>
</html>
