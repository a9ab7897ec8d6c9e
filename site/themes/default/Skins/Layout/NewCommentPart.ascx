<%@ Control Language="C#" %>
<div class="box"><h3>最新评论</h3><div class="body"><ul>
    <asp:Repeater ID="NewComment" runat="server">
        <ItemTemplate><li><a href="<%# Eval("Link") %>"><%# Spaces.Formatter.FilterScript((string)Eval("Title")) %></a> <%# HttpUtility.HtmlEncode((string)Eval("Author")) %></li></ItemTemplate>
    </asp:Repeater>
</ul></div></div>
