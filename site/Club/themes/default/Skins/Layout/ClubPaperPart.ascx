<%@ Control Language="C#" %>
<%@ Register TagPrefix="w" Namespace="Wellalix.WebUI" Assembly="Stubs" %>
<%-- Module clubpaper (ClubPaperPart): the newest topics of the club's forums. --%>
<div class="box"><h3>讨论区 <asp:Literal ID="ltlSelectedTag" runat="server" /></h3><div class="body">
<table class="topics">
<asp:Repeater ID="rptTopics" runat="server">
    <ItemTemplate><tr>
        <td><asp:HyperLink ID="lnkTitle" runat="server" /> <asp:PlaceHolder ID="palTags" runat="server" /></td>
        <td><asp:HyperLink ID="lnkAuthor" runat="server" /></td>
        <td><asp:Literal ID="ltlReplyCount" runat="server" /></td>
        <td><asp:Literal ID="ltlDatePosted" runat="server" /> <asp:HyperLink ID="lnkLastReply" runat="server" /></td>
    </tr></ItemTemplate>
</asp:Repeater>
</table>
<w:AspNetPager ID="topicPager" runat="server" PageSize="10" />
</div></div>
