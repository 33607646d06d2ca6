<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>我的文件</title>
    <style>
        ul { min-height: 90px; border: 1px solid #999; padding: 4px; user-select: none; }
        li { display: inline-block; width: 90px; margin: 4px; text-align: center; vertical-align: top; word-break: break-all; }
        #tuodong { position: absolute; display: none; pointer-events: none; background: #ffc; }
        #yingyong { position: absolute; left: 150px; top: 100px; width: 480px; height: 260px; background: #fff; border: 1px solid #666; display: none; }
    </style>
    <script>
        function makeRequest(url, element, then) {
            var x = new XMLHttpRequest();
            x.open('GET', url, true);
            x.onreadystatechange = function () {
                if (x.readyState != 4) return;
                if (element) element.innerHTML = x.responseText;
                if (then) then(x.responseText);
            };
            x.send(null);
        }
        // the selected (or dragged) item: xuanzhong.speak(element, id, name, type)
        var xuanzhong = {
            el: null, id: null, name: null, type: null,
            speak: function (el, id, name, type) {
                if (this.el) this.el.style.background = '';
                this.el = el; this.id = id; this.name = name; this.type = type;
                el.style.background = '#cde';
                xinxi.innerHTML = '';
                var inNetwork = wangluo.contains(el);
                if (type == 'f') makeRequest('userfolist.aspx?caozuo=filexinxi&file=' + id, xinxi);
                if (type == 'w' && !inNetwork) makeRequest('userfolist.aspx?caozuo=wenjianjiaxinxi&mulu=' + id, xinxi);
                if ((type == 'w' && inNetwork) || type == 'NFD') makeRequest('Network/Network.aspx?event=folderinfo&folder=' + id, xinxi);
                if (type == 'N') makeRequest('Network/Network.aspx?event=Networkinfo&folder=' + id, xinxi);
                tuodong.textContent = name;
            }
        };
        // open folders: [id, name] from the top ('zhu') down, one path per list
        var wenjianPath = [['zhu', '']], wangluoPath = [['zhu', '']];
        var folderpath = {
            open: function (id, name) {
                if (wangluo.contains(xuanzhong.el)) { wangluoPath.push([id, name]); wangluo_liebiao(); }
                else { wenjianPath.push([id, name]); liebiao(); }
            },
            up: function () {
                if (wangluo.contains(xuanzhong.el)) { wangluoPath.pop(); wangluo_liebiao(); }
                else { wenjianPath.pop(); liebiao(); }
            }
        };
        function mulu() { return wenjianPath[wenjianPath.length - 1][0]; }
        function names(path) { var s = ''; for (var i = 1; i < path.length; i++) s += '/' + path[i][1]; return s || '/'; }
        function liebiao() {
            xuanzhong.type = null;
            xinxi.innerHTML = '';
            wenjian_lujing.textContent = names(wenjianPath);
            makeRequest('userfolist.aspx?caozuo=liebiao&mulu=' + mulu(), wenjian);
            makeRequest('userfolist.aspx?caozuo=rongliang', rongliang);
        }
        function wangluo_liebiao() {
            xuanzhong.type = null;
            wangluo_lujing.textContent = names(wangluoPath);
            makeRequest('Network/Network.aspx?event=list&folder=' + wangluoPath[wangluoPath.length - 1][0], wangluo);
        }
        // a change: its answer is the list, or a message to show
        function zhixing(url) {
            makeRequest(url, null, function (answer) { if (answer.indexOf('<li') != 0) alert(answer); liebiao(); });
        }
        function xinjian(name) { zhixing('userfolist.aspx?caozuo=xinjian&mulu=' + mulu() + '&name=' + encodeURIComponent(name)); }
        function cm(id, name) { zhixing('userfolist.aspx?caozuo=cm&wenjianjia=' + id + '&name=' + encodeURIComponent(name)); }
        function yidong(id, to, type) {
            if (type == 'f') zhixing('userfolist.aspx?caozuo=movefile&file=' + id + '&wenjianjia=' + to + '&mulu=' + mulu());
            if (type == 'w') zhixing('userfolist.aspx?caozuo=movefolder&folder=' + id + '&wenjianjia=' + to + '&mulu=' + mulu());
        }
        function d() {
            if (xuanzhong.type == 'f') zhixing('userfolist.aspx?caozuo=df&file=' + xuanzhong.id + '&mulu=' + mulu());
            if (xuanzhong.type == 'w') zhixing('userfolist.aspx?caozuo=dw&wenjianjia=' + xuanzhong.id + '&mulu=' + mulu());
        }
        function dakai(query) {
            yingyong_nei.innerHTML = '';
            makeRequest('dunhuakuang.aspx?' + query, yingyong_nei);
            yingyong.style.display = 'block';
        }
        function yingyong_close() { yingyong.style.display = 'none'; }
        function selected(type, query) {
            if (xuanzhong.type == type) dakai(query + xuanzhong.id);
            else alert(type == 'f' ? '请先选中一个文件' : type == 'N' ? '请先选中一个局域网' : '请先选中一个文件夹');
        }
        document.onmousemove = function (e) {
            if (e.buttons == 1 && (xuanzhong.type == 'f' || xuanzhong.type == 'w')) {
                tuodong.style.left = (e.pageX + 12) + 'px'; tuodong.style.top = (e.pageY + 12) + 'px';
                tuodong.style.display = 'block';
            }
        };
        document.onmouseup = function () { tuodong.style.display = 'none'; };
    </script>
</head>
<body onload="wangluo_liebiao()">
    <div>
        <input type="button" value="新建文件夹" onclick="dakai('caozuo=xinjian')" />
        <input type="button" value="重命名文件夹" onclick="selected('w', 'caozuo=gaiming&name=' + encodeURIComponent(xuanzhong.name) + '&wenjianjia=')" />
        <input type="button" value="发布文件" onclick="selected('f', 'caozuo=fabu&name=' + encodeURIComponent(xuanzhong.name) + '&file=')" />
        <input type="button" value="共享文件夹" onclick="selected('w', 'caozuo=Share_folder&folder=')" />
        <input type="button" value="建立局域网" onclick="dakai('caozuo=Create_Network')" />
        <input type="button" value="加入局域网" onclick="dakai('caozuo=Enter_Network')" />
        <input type="button" value="设置局域网" onclick="selected('N', 'caozuo=set_Network&folder=')" />
        <a href="user/user.aspx">会员中心</a>
    </div>
    <div id="kongjian" style="position: relative; width: 190px; border: 1px solid #999">
        <div id="rongliang"></div>
    </div>
    <table style="width: 100%">
        <tr>
            <td style="vertical-align: top">
                我的文件 <span id="wenjian_lujing"></span>
                <ul id="wenjian" onmousedown="xuanzhong.type=null;" ondragstart="return false;"></ul>
                局域网 <span id="wangluo_lujing"></span>
                <ul id="wangluo" onmousedown="xuanzhong.type=null;" ondragstart="return false;"></ul>
            </td>
            <td style="vertical-align: top; width: 200px">
                信息<div id="xinxi"></div>
            </td>
        </tr>
    </table>
    <iframe id="shangchuan" src="upload.aspx" onload="liebiao()" width="100%" height="90" frameborder="0"></iframe>
    <div id="tuodong"></div>
    <div id="yingyong">
        <div style="text-align: right"><input type="button" value="关闭" onclick="yingyong_close();wangluo_liebiao();" /></div>
        <div id="yingyong_nei" style="height: 220px"></div>
    </div>
    <form id="xiazai" action="file.aspx" method="get" target="_blank">
        <input type="hidden" id="file" name="file" />
    </form>
</body>
</html>
