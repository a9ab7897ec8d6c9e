<%@ Control Language="C#" %>
<div class="box"><h3>相册</h3><div class="body"></div></div>
<asp:Literal ID="AlbumScript" runat="server" />
<script type="text/javascript">
(function (box) {
    for (var i = 0; i < spa_aaImageData.length; i++) {
        var a = spa_aaImageData[i], d = document.createElement('div'), l = document.createElement('a'), img = document.createElement('img');
        l.href = spa_strFullViewTemplateUrl; img.src = a[1]; img.width = a[2]; img.height = a[3]; img.alt = a[4];
        l.appendChild(img); d.appendChild(l); d.appendChild(document.createTextNode(' ' + a[4] + ' ' + a[5] + ' ' + a[6])); box.appendChild(d);
    }
})(document.currentScript.previousElementSibling.previousElementSibling.getElementsByTagName('div')[0]);
</script>
