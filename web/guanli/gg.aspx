<%@ Page Language="C#" AutoEventWireup="true" CodeFile="gg.aspx.cs" Inherits="DateListPage" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>公共区文件</title>
    <script type="text/javascript">
        function f1_s(q, page) { document.getElementById('f1').src = page + '?q=' + q; }
    </script>
</head>
<body>
    <table style="width:100%"><tr>
        <td style="width:200px;vertical-align:top">
            <table>
                <tr><td colspan="2">上传日期</td></tr>
                <% LoadDateList(); %>
            </table>
            <a href="login.aspx">返回</a>
        </td>
        <td><iframe id="f1" name="f1" src="about:blank" style="width:100%;height:600px" frameborder="0"></iframe></td>
    </tr></table>
</body>
</html>
