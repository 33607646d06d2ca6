<%@ Page Language="C#" AutoEventWireup="true" CodeFile="UploadPage.cs" Inherits="UploadPage" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>文件上传</title>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <input type="hidden" id="UploadID" runat="server" />
        <div id="file" runat="server">
            文件：<asp:FileUpload ID="AttachFile" runat="server" /> 最大<asp:Label ID="maxl" runat="server" /><br />
            下载密码：<asp:TextBox ID="TextBox3" runat="server" /> (可不填)<br />
            <asp:Button ID="Upload" runat="server" Text="上传" OnClick="Upload_Click" /> <span id="jindu"></span>
        </div>
        <table id="ResultTable" runat="server" visible="false">
            <tr><td>下载地址：<a id="ResultLink" runat="server" target="_blank"></a></td></tr>
            <tr><td><asp:TextBox ID="TextBox1" runat="server" Width="400px" /></td></tr>
        </table>
        <asp:Label ID="banbeng" runat="server" />
    </form>
    <script src="jindu.js"></script>
</body>
</html>
