<%@ Page Language="C#" AutoEventWireup="true" Inherits="Network_set_Network" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>局域网设置</title>
</head>
<body>
    <form id="form1" runat="server">
        <table id="table1" runat="server">
            <tr><td><asp:RadioButton ID="RadioButton1" runat="server" GroupName="set" ToolTip="rename" Text="重命名局域网" Visible="false" /></td></tr>
            <tr><td><asp:RadioButton ID="RadioButton2" runat="server" GroupName="set" ToolTip="password" Text="修改密码" Visible="false" /></td></tr>
            <tr><td><asp:RadioButton ID="RadioButton3" runat="server" GroupName="set" ToolTip="close_Network" Text="关闭局域网" Visible="false" /></td></tr>
            <tr><td><asp:RadioButton ID="RadioButton4" runat="server" GroupName="set" ToolTip="exit_Network" Text="退出局域网" Visible="false" /></td></tr>
            <tr><td><asp:Button ID="table1_next" runat="server" Text="下一步" OnClick="table1_next_Click" /></td></tr>
        </table>
        <table id="rename" runat="server" visible="false">
            <tr><td>新名称：<asp:TextBox ID="Networkname" runat="server" /></td></tr>
            <tr><td><asp:Button ID="rename_back" runat="server" Text="上一步" ToolTip="table1" OnClick="button_Click" />
                <asp:Button ID="rename_next" runat="server" Text="确定" OnClick="rename_next_Click" /></td></tr>
        </table>
        <table id="rename1" runat="server" visible="false">
            <tr><td><asp:Label ID="rename1_tishi" runat="server" Text="局域网已重命名" /></td></tr>
        </table>
        <table id="password" runat="server" visible="false">
            <tr><td><asp:RadioButton ID="RadioButton5" runat="server" GroupName="pw" Text="不设密码" Checked="true" /></td></tr>
            <tr><td><asp:RadioButton ID="RadioButton6" runat="server" GroupName="pw" Text="设置密码" /></td></tr>
            <tr><td>密码：<asp:TextBox ID="TextBox1" runat="server" TextMode="Password" /></td></tr>
            <tr><td>确认密码：<asp:TextBox ID="TextBox2" runat="server" TextMode="Password" /></td></tr>
            <tr><td><asp:Button ID="password_back" runat="server" Text="上一步" ToolTip="table1" OnClick="button_Click" />
                <asp:Button ID="password_next" runat="server" Text="确定" OnClick="password_next_Click" /></td></tr>
        </table>
        <table id="password1" runat="server" visible="false">
            <tr><td><asp:Label ID="Label1" runat="server" Text="密码已修改" /></td></tr>
        </table>
        <table id="close_Network" runat="server" visible="false">
            <tr><td>确定要关闭这个局域网吗？</td></tr>
            <tr><td><asp:Button ID="Button3" runat="server" Text="上一步" ToolTip="table1" OnClick="button_Click" />
                <asp:Button ID="Button4" runat="server" Text="确定" OnClick="Button4_Click" /></td></tr>
        </table>
        <table id="close_Network1" runat="server" visible="false">
            <tr><td><asp:Label ID="Label3" runat="server" Text="局域网已关闭" /></td></tr>
        </table>
        <table id="exit_Network" runat="server" visible="false">
            <tr><td>确定要退出这个局域网吗？</td></tr>
            <tr><td><asp:Button ID="Button6" runat="server" Text="上一步" ToolTip="table1" OnClick="button_Click" />
                <asp:Button ID="Button7" runat="server" Text="确定" OnClick="Button7_Click" /></td></tr>
        </table>
        <table id="exit_Network1" runat="server" visible="false">
            <tr><td><asp:Label ID="Label4" runat="server" Text="已退出局域网" /></td></tr>
        </table>
    </form>
</body>
</html>
