<%@ Control Language="C#" %>
<%@ Import Namespace="Spaces" %>
<%-- TweakUI: the owner's own style sheet for the space, posted to style.aspx. --%>
<div class="box"><h3>自定义样式</h3><div class="body">
    <textarea id="tweakStyle" rows="8" style="width:98%"><%= HttpUtility.HtmlEncode(SpacesContext.Current.UserConfig.Layout == null ? "" : SpacesContext.Current.UserConfig.Layout.Style) %></textarea>
    <button type="button" onclick="var f = document.createElement('form'), h = document.createElement('input'); f.method = 'post'; f.action = '<%= Globals.ApplicationPath %>/style.aspx'; h.type = 'hidden'; h.name = 'style'; h.value = document.getElementById('tweakStyle').value; f.appendChild(h); document.body.appendChild(f); f.submit();">保存样式</button>
</div></div>
