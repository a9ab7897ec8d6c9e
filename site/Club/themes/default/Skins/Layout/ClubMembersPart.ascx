<%@ Control Language="C#" %>
<%-- Modules clubmembers, clubdist, clubpov (ClubMembersPart): members of one kind. --%>
<div class="box"><h3><asp:Literal ID="ltlTitle" runat="server" /></h3><div class="body">
<asp:Repeater ID="rptMembers" runat="server">
    <ItemTemplate><div><asp:Image ID="imgAvatar" runat="server" Width="32" /> <asp:HyperLink ID="lnkName" runat="server" /></div></ItemTemplate>
</asp:Repeater>
<asp:HyperLink ID="lnkMore" runat="server" Text="全部成员" />
</div></div>
