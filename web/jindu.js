// up.aspx and upload.aspx: once the upload is submitted, reads its progress once a second
// (dunhuakuang.aspx?caozuo=jindu, what myHttpModule keeps for UploadID) into the element "jindu".
document.getElementById('form1').addEventListener('submit', function () {
    var id = document.getElementById('UploadID').value;
    setInterval(function () {
        fetch('dunhuakuang.aspx?caozuo=jindu&UploadID=' + id).then(function (r) { return r.text(); })
            .then(function (text) { document.getElementById('jindu').innerHTML = text; });
    }, 1000);
});
