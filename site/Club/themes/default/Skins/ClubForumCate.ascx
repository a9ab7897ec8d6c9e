<%@ Control Language="C#" %>
<%-- The club's forum boards (ClubForumCate); the board link goes into divDateItem. --%>
<div class="box"><h3><asp:HyperLink ID="lnkRoot" runat="server" Text="论坛首页" /> <asp:HyperLink ID="lnkRootFeed" runat="server" Text="RSS" /></h3><div class="body">
<asp:Repeater ID="rptForumCate" runat="server">
    <ItemTemplate><div id="divDateItem" runat="server"><asp:HyperLink ID="lnkFeed" runat="server" Text="RSS" /> </div><div><asp:Literal ID="ltlDesc" runat="server" /></div></ItemTemplate>
</asp:Repeater>
</div></div>
