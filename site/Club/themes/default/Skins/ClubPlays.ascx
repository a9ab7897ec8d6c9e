<%@ Control Language="C#" %>
<%@ Register TagPrefix="w" Namespace="Wellalix.WebUI" Assembly="Stubs" %>
<%-- Club activities (ClubPlays). --%>
<div class="box"><h3>活动</h3><div class="body">
<table class="topics">
<asp:Repeater ID="rptActivity" runat="server">
    <ItemTemplate><tr>
        <td><asp:Image ID="imgStatus" runat="server" /><asp:Literal ID="ltlStatus" runat="server" /></td>
        <td><asp:HyperLink ID="lnkTitle" runat="server" /></td>
        <td><asp:HyperLink ID="lnkOrganiger" runat="server" /></td>
        <td><asp:Literal ID="lnkTime" runat="server" /></td>
    </tr></ItemTemplate>
</asp:Repeater>
</table>
<w:AspNetPager ID="ActivitiyPager" runat="server" PageSize="20" />
</div></div>
