<%@ Control Language="C#" %>
<%-- RSS module: the feed is read through rssproxy.aspx (same site), which returns its items as RSS XML. --%>
<div class="box rsspart"><h3><asp:Literal ID="modTitle" runat="server" /><span style="display:none"><asp:Literal ID="modRssID" runat="server" /></span></h3><div class="body"><ul></ul></div></div>
<script type="text/javascript">
(function (list, url) {
    var x = new XMLHttpRequest();
    x.onload = function () {
        var items = x.responseXML ? x.responseXML.getElementsByTagName('item') : [];
        for (var i = 0; i < items.length; i++) {
            var t = items[i].getElementsByTagName('title')[0], l = items[i].getElementsByTagName('link')[0];
            var li = document.createElement('li'), a = document.createElement('a');
            a.textContent = t ? t.textContent : ''; a.href = l ? l.textContent : '#'; a.target = '_blank';
            li.appendChild(a); list.appendChild(li);
        }
    };
    x.open('GET', url); x.send();
})(document.currentScript.previousElementSibling.getElementsByTagName('ul')[0], '<asp:Literal ID="RssUrlAddress" runat="server" />');
</script>
