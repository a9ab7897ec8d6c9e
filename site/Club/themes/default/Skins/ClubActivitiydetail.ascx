<%@ Control Language="C#" %>
<%-- One club activity (ClubActivitiydetail) and the members signed up. --%>
<h2><asp:Literal ID="ltlTitle" runat="server" /></h2>
<table>
    <tr><th>地点</th><td><asp:Literal ID="ltlLaction" runat="server" /></td></tr>
    <tr><th>时间</th><td><asp:Literal ID="ltlTime" runat="server" /></td></tr>
    <tr><th>联系</th><td><asp:Literal ID="ltlContact" runat="server" /></td></tr>
    <tr><th>费用</th><td><asp:Literal ID="ltlCharge" runat="server" /></td></tr>
    <tr><th>组织者</th><td><asp:HyperLink ID="lnkOrganiger" runat="server" /></td></tr>
</table>
<div><asp:Literal ID="ltlContent" runat="server" /></div>
<h3>报名成员</h3>
<asp:Repeater ID="rptMembers" runat="server">
    <ItemTemplate><div><asp:Image ID="AvatarImage" runat="server" Width="32" /> <asp:HyperLink ID="LnkHomePage" runat="server" /> <Spaces:SendMessage ID="sendMsg" runat="server" /></div></ItemTemplate>
</asp:Repeater>
