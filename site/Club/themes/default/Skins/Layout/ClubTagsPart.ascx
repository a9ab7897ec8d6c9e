<%@ Control Language="C#" %>
<%-- Module clubtags (ClubForumTagPart): the most used tags of the club's topics. --%>
<div class="box"><h3>标签</h3><div class="body">
<asp:Repeater ID="rptForumTags" runat="server">
    <ItemTemplate><asp:HyperLink ID="lnkTag" runat="server" /> <asp:HyperLink ID="lnkFeed" runat="server" Text="RSS" /> </ItemTemplate>
</asp:Repeater>
</div></div>
