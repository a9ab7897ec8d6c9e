<%@ Control Language="C#" %>
<%@ Import Namespace="Spaces" %>
<div class="box"><h3>日志分类</h3><div class="body"><ul>
    <asp:Repeater ID="UserBlogCategory" runat="server">
        <ItemTemplate><li><a href="<%# Globals.GetSiteUrls().BlogCategory(SpacesContext.Current.Account, (int)Eval("CategoryID")) %>"><%# HttpUtility.HtmlEncode((string)Eval("Title")) %></a></li></ItemTemplate>
    </asp:Repeater>
</ul></div></div>
