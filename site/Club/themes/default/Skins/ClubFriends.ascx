<%@ Control Language="C#" %>
<%@ Register TagPrefix="w" Namespace="Wellalix.WebUI" Assembly="Stubs" %>
<%-- Club members (ClubFriends). --%>
<h2>圈友</h2>
<table class="topics">
<asp:Repeater ID="rptMembers" runat="server">
    <ItemTemplate><tr>
        <td><asp:Image ID="imgAvator" runat="server" Width="48" /></td>
        <td><asp:Image ID="imgTypeIcon" runat="server" /> <asp:HyperLink ID="lnkNickName" runat="server" /></td>
        <td>加入于 <asp:Literal ID="ltlJoined" runat="server" /></td>
        <td><asp:LinkButton ID="lbtnAddFriend" runat="server" Text="加为好友" /> <Spaces:SendMessage ID="sendMsg" runat="server" /></td>
    </tr></ItemTemplate>
</asp:Repeater>
</table>
<w:AspNetPager ID="membersPage" runat="server" PageSize="20" />
