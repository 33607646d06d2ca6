<%@ Page Language="C#" AutoEventWireup="true" CodeFile="server.aspx.cs" Inherits="guanli_server" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>站点设置</title>
</head>
<body>
    <form id="form1" runat="server">
        站点名称：<asp:TextBox ID="servername" runat="server" /><br />
        上传文件最大(MB)：<asp:TextBox ID="TextBox1" runat="server" /><br />
        上传时间最长(分钟)：<asp:TextBox ID="TextBox2" runat="server" /><br />
        下载速度(0不限)：<asp:TextBox ID="TextBox3" runat="server" /><br />
        用户空间(MB)：<asp:TextBox ID="TextBox4" runat="server" /><br />
        支付网关商户号：<asp:TextBox ID="reg_userid" runat="server" /><br />
        支付网关密钥：<asp:TextBox ID="paykey" runat="server" /><br />
        <asp:Button ID="gaoji" runat="server" Text="保存" OnClick="gaoji_Click" />
        <br /><a href="login.aspx">返回</a>
    </form>
</body>
</html>
