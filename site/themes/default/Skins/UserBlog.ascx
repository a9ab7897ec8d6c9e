<%@ Control Language="C#" %>
<%@ Register TagPrefix="w" Namespace="Wellalix.WebUI" Assembly="Stubs" %>
<div class="box"><div class="body">
    <asp:HyperLink ID="lnkByDate" runat="server" /> | <asp:HyperLink ID="lnkByReply" runat="server" /> |
    <asp:HyperLink ID="lnkByView" runat="server" /> | <asp:HyperLink ID="lnkOrderUp" runat="server" /> |
    <asp:HyperLink ID="lnkOrderByDown" runat="server" />
</div></div>
<asp:Repeater ID="Entries" runat="server">
    <ItemTemplate>
        <div class="post">
            <h3><asp:HyperLink ID="TitleUrl" runat="server" /></h3>
            <div class="rank"><div id="divRank" runat="server" class="stars"></div></div>
            <div class="posted"><asp:Literal ID="PostCreated" runat="server" /></div>
            <div class="text"><asp:Literal ID="PostText" runat="server" /></div>
            <div class="tags"><asp:PlaceHolder ID="phTags" runat="server" /></div>
            <div class="desc"><asp:HyperLink ID="PostLink" runat="server" /> <asp:Literal ID="PostDesc" runat="server" /></div>
        </div>
    </ItemTemplate>
</asp:Repeater>
<w:AspNetPager ID="PostPager" runat="server" CssClass="pager" />
