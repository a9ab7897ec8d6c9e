<%@ Control Language="C#" %>
<div class="box"><h3>博客</h3><div class="body">
    <asp:Repeater ID="Entries" runat="server">
        <ItemTemplate><div class="post">
            <h4><asp:HyperLink ID="TitleUrl" runat="server" /></h4>
            <div class="posted"><asp:Literal ID="PostCreated" runat="server" /> <span class="rank"><span id="divRank" runat="server"></span></span></div>
            <div class="text"><asp:Literal ID="PostText" runat="server" /><asp:Literal ID="PostDescription" runat="server" /></div>
            <div class="tags"><asp:PlaceHolder ID="phTags" runat="server" /></div>
            <div class="desc"><asp:HyperLink ID="PostLink" runat="server" /> <asp:Literal ID="PostDesc" runat="server" /></div>
        </div></ItemTemplate>
    </asp:Repeater>
    <asp:HyperLink ID="linkMorePosts" runat="server" />
</div></div>
