<%@ Control Language="C#" %>
<%@ Register TagPrefix="w" Namespace="Wellalix.WebUI" Assembly="Stubs" %>
<%-- A club forum's topic list (ClubShowForum), with the moderators' commands on each topic. --%>
<h2><asp:Literal ID="ltlTitle" runat="server" /></h2>
<div><asp:Literal ID="ltlDesc" runat="server" /></div>
<div><asp:HyperLink ID="LnkNewTopic" runat="server" Text="发表新主题" /> <asp:HyperLink ID="lnkFeed" runat="server" Text="RSS" /></div>
<div><asp:PlaceHolder ID="phMsg" runat="server" /></div>
<div id="divTopPost" runat="server">
<asp:Repeater ID="rptTopPosts" runat="server">
    <ItemTemplate><div>[置顶] <asp:HyperLink ID="lnkTitle" runat="server" /> <asp:LinkButton ID="lbtnCancelTop" runat="server" CommandName="untop" /></div></ItemTemplate>
</asp:Repeater>
</div>
<w:AspNetPager ID="topicPager" runat="server" PageSize="20" />
<table class="topics">
<asp:Repeater ID="rptTopics" runat="server">
    <ItemTemplate><tr>
        <td><asp:Image ID="AvatarImage" runat="server" Width="32" /></td>
        <td><asp:PlaceHolder ID="palStatus" runat="server" /> <asp:HyperLink ID="lnkTitle" runat="server" />
            <div><asp:Literal ID="ltlSummary" runat="server" /></div>
            <div><asp:PlaceHolder ID="palTags" runat="server" /></div>
            <table id="ControlTable" runat="server" visible="false"><tr><td>
                <asp:LinkButton ID="lbtnDel" runat="server" Text="删除" />
                <asp:LinkButton ID="lbtnLock" runat="server" />
                <asp:LinkButton ID="lbtnTop" runat="server" />
                <asp:LinkButton ID="lbtnCancelTop" runat="server" Text="还原" />
                <asp:LinkButton ID="lbtnAllTop" runat="server" />
                <asp:LinkButton ID="lbtnAnnounce" runat="server" />
            </td></tr></table></td>
        <td><asp:PlaceHolder ID="phPublish" runat="server" /></td>
        <td><asp:Literal ID="ltlReplyCount" runat="server" />/<asp:Literal ID="ltlHitCount" runat="server" /></td>
        <td><asp:PlaceHolder ID="phLastReply" runat="server" /></td>
        <td><asp:HyperLink ID="lnkViewThreads" runat="server" Text="查看" /> <asp:HyperLink ID="lnkReply" runat="server" Text="回复" /></td>
    </tr></ItemTemplate>
</asp:Repeater>
</table>
<w:AspNetPager ID="topicPager2" runat="server" PageSize="20" />
