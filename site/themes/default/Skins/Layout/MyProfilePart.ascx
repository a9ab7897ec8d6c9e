<%@ Control Language="C#" %>
<div class="box"><h3>个人资料</h3><div class="body">
    <asp:Image ID="AvatarImage" runat="server" Width="96" />
    <div><asp:Literal ID="Description" runat="server" /></div>
</div></div>
