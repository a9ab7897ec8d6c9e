<%@ Control Language="C#" %>
<%-- Module clubdesc (ClubDescPart): the club's logo, description, counts and the join link. --%>
<div class="box"><h3><asp:Literal ID="ltlClubName" runat="server" /></h3><div class="body">
    <asp:Image ID="imgClubAvatar" runat="server" Width="100" />
    <div><asp:Literal ID="ltlClubDesc" runat="server" /></div>
    <div>创建于 <asp:Literal ID="ltlClubCreated" runat="server" /></div>
    <div>成员 <asp:Literal ID="ltlMemberCount" runat="server" /> 人，访问 <asp:Literal ID="ltlHits" runat="server" /></div>
    <div><asp:HyperLink ID="lnkApply" runat="server" Text="加入圈子" /></div>
</div></div>
