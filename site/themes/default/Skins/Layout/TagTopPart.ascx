<%@ Control Language="C#" %>
<div class="box"><h3>标签</h3><div class="body">
    <asp:Repeater ID="rptTagTop" runat="server">
        <ItemTemplate><asp:HyperLink ID="lnkTag" runat="server" />(<asp:Literal ID="RefCount" runat="server" />) </ItemTemplate>
    </asp:Repeater>
</div></div>
