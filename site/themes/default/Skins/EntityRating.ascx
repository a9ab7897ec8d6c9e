<%@ Control Language="C#" %>
<%@ Register TagPrefix="w" Namespace="Wellalix.WebUI" Assembly="Stubs" %>
<div class="post">
    <h2><asp:HyperLink ID="TitleUrl" runat="server" /></h2>
    <div class="posted"><asp:Literal ID="Posted" runat="server" /></div>
    <div class="rank"><div id="curRank" runat="server" class="stars"></div> <asp:Label ID="lblTotalPoint" runat="server" /></div>
    <table class="ranks">
        <asp:Repeater ID="rptRankInfo" runat="server">
            <ItemTemplate><tr><td><div id="divRank" runat="server" class="stars"></div></td><td><asp:Literal ID="ltlNumOfPeople" runat="server" /></td></tr></ItemTemplate>
        </asp:Repeater>
    </table>
</div>
<div class="box"><h3>评分记录</h3><div class="body">
    <asp:Repeater ID="rptRatings" runat="server">
        <ItemTemplate>
            <div class="rating"><asp:Image ID="imgAvatar" runat="server" Width="48" /> <asp:HyperLink ID="lnkName" runat="server" />
                <div id="divRank" runat="server" class="stars"></div> <asp:Literal ID="DateUpdated" runat="server" /></div>
        </ItemTemplate>
    </asp:Repeater>
    <w:AspNetPager ID="RankPager" runat="server" CssClass="pager" />
</div></div>
