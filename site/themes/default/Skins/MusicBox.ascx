<%@ Control Language="C#" %>
<%-- MusicBox: the player; the control writes add_MusicToList(new musicItem(name, description, url)) calls into musicList. --%>
<div class="box"><h3>音乐盒</h3><div class="body">
    <audio id="musicPlayer" controls="controls"></audio>
    <ol id="musicItems"></ol>
    <script type="text/javascript">
        function musicItem(name, desc, url) { this.name = name; this.desc = desc; this.url = url; }
        function add_MusicToList(item) {
            var li = document.createElement('li'), a = document.createElement('a');
            a.href = 'javascript:void 0';
            a.title = item.desc;
            a.appendChild(document.createTextNode(item.name));
            a.onclick = function () { var p = document.getElementById('musicPlayer'); p.src = item.url; p.play(); };
            li.appendChild(a);
            document.getElementById('musicItems').appendChild(li);
        }
        function dorsania_PlayMusic(url) { var p = document.getElementById('musicPlayer'); p.src = atob(url); p.play(); }
    </script>
    <asp:Literal ID="musicList" runat="server" />
</div></div>
