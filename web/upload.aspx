<%@ Page Language="C#" AutoEventWireup="true" CodeFile="upload.aspx.cs" Inherits="upload" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>上传文件</title>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <input type="hidden" id="UploadID" runat="server" />
        文件：<asp:FileUpload ID="AttachFile" runat="server" /> 最大<%= maxRequestLength() %><br />
        下载密码：<asp:TextBox ID="TextBox3" runat="server" /> (可不填)
        <asp:Button ID="Upload" runat="server" Text="上传" OnClick="Upload_Click" /> <span id="jindu"></span>
        <asp:Label ID="banbeng" runat="server" />
    </form>
    <script src="jindu.js"></script>
</body>
</html>
