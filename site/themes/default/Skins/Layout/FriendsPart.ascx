<%@ Control Language="C#" %>
<div class="box"><h3>好友</h3><div class="body">
    <asp:Repeater ID="rptFriends" runat="server">
        <ItemTemplate><div class="friend"><asp:Image ID="AvatarImage" runat="server" Width="48" /> <asp:HyperLink ID="LnkHomePage" runat="server" /> <Spaces:SendMessage ID="sendMsg" runat="server" /></div></ItemTemplate>
    </asp:Repeater>
    <div><asp:HyperLink ID="lnkMore" runat="server" Text="更多好友" /></div>
</div></div>
