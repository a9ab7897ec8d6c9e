<%@ Control Language="C#" %>
<div class="box"><h3>友情链接</h3><div class="body"><ul>
    <asp:Repeater ID="rptLinks" runat="server">
        <ItemTemplate><li><a href="<%# HttpUtility.HtmlAttributeEncode((string)Eval("UrlAddress")) %>" target="<%# (bool)Eval("NewWindow") ? "_blank" : "_self" %>"><%# HttpUtility.HtmlEncode((string)Eval("LinkName")) %></a></li></ItemTemplate>
    </asp:Repeater>
</ul></div></div>
