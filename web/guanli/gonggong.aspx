<%@ Page Language="C#" AutoEventWireup="true" CodeFile="gonggong.aspx.cs" Inherits="gonggong" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>公共区文件</title>
    <script type="text/javascript">
        function jiaruover(row, color) { row.style.backgroundColor = color; }
        function jiaruout(row, color) { row.style.backgroundColor = color; }
        function shanchuwenjian(id, name) {
            if (confirm('删除文件' + name + '?')) {
                document.getElementById('TextBox3').value = id;
                document.getElementById('Button4').click();
            }
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="Label1" runat="server" />
        <asp:Table ID="Table1" runat="server" Width="100%" />
        <div style="display:none">
            <asp:TextBox ID="TextBox3" runat="server" />
            <asp:Button ID="Button4" runat="server" Text="删除" OnClick="Button4_Click" />
        </div>
    </form>
</body>
</html>
