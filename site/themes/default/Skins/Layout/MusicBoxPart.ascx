<%@ Control Language="C#" %>
<%@ Import Namespace="Spaces" %>
<div class="box"><h3>音乐盒</h3><div class="body">
    <a href="<%= Globals.GetSiteUrls().MusicBox(SpacesContext.Current.Account) %>">打开音乐盒</a>
</div></div>
