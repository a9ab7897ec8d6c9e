<%@ Control Language="C#" %>
<%-- MyVideo: the space's videos (rptVideos); the control fills each item. --%>
<asp:Literal ID="VideoList" runat="server" />
<div class="box"><h3>视频</h3><div class="body">
    <asp:Repeater ID="rptVideos" runat="server">
        <ItemTemplate><div class="video">
            <asp:HyperLink ID="lnkTitle" runat="server" />
            <div><asp:Literal ID="ltlName" runat="server" /></div>
            <div><asp:Literal ID="ltlReplyCount" runat="server" /> <asp:Literal ID="ltlHits" runat="server" /></div>
        </div></ItemTemplate>
    </asp:Repeater>
</div></div>
