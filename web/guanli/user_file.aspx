<%@ Page Language="C#" AutoEventWireup="true" CodeFile="user_file.aspx.cs" Inherits="user_file" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>用户文件</title>
    <script type="text/javascript">
        function jiedian(img, rowId) {
            var row = document.getElementById(rowId);
            row.style.display = row.style.display == 'none' ? '' : 'none';
        }
        function shanchuwenjian(id, name) {
            if (confirm('删除文件' + name + '?')) {
                document.getElementById('TextBox3').value = id;
                document.getElementById('Button4').click();
            }
        }
        function shanchuwenjianja(id, name) {
            if (confirm('删除文件夹' + name + '?')) {
                document.getElementById('TextBox2').value = id;
                document.getElementById('Button3').click();
            }
        }
        function yidongzhi(id, name) {
            document.getElementById('TextBox1').value = id;
            document.getElementById('yidongming').textContent = name;
            document.getElementById('yidong').style.display = '';
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="Label1" runat="server" />，<asp:Label ID="Label2" runat="server" />，<asp:Label ID="Label3" runat="server" /><br />
        空间(MB)：<asp:TextBox ID="rongliang_shezhi" runat="server" />
        <asp:Button ID="Button5" runat="server" Text="设置空间" OnClick="Button5_Click" /><br />
        新文件夹：<asp:TextBox ID="xinjian_name" runat="server" />
        <asp:Button ID="Button2" runat="server" Text="新建" OnClick="Button2_Click" />
        <div id="yidong" style="display:none">
            把<span id="yidongming"></span>移动至<asp:DropDownList ID="DropDownList1" runat="server" />
            <asp:Button ID="Button1" runat="server" Text="移动" OnClick="Button1_Click" />
        </div>
        <asp:Table ID="Table1" runat="server" />
        <div style="display:none">
            <asp:TextBox ID="TextBox1" runat="server" />
            <asp:TextBox ID="TextBox2" runat="server" />
            <asp:Button ID="Button3" runat="server" Text="删除文件夹" OnClick="Button3_Click" />
            <asp:TextBox ID="TextBox3" runat="server" />
            <asp:Button ID="Button4" runat="server" Text="删除文件" OnClick="Button4_Click" />
        </div>
    </form>
</body>
</html>
