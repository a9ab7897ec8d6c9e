<%@ Control Language="C#" %>
<%@ Register TagPrefix="w" Namespace="Wellalix.WebUI" Assembly="Stubs" %>
<div class="post">
    <h2><asp:HyperLink ID="TitleUrl" runat="server" /></h2>
    <div class="rank"><div id="curRank" runat="server" class="stars"></div>
        <asp:HyperLink ID="RankDetail" runat="server" />
        <a href="<%= Spaces.Globals.GetSiteUrls().RankDetail(Spaces.SpacesContext.Current.Account, Spaces.SpacesContext.Current.PostID) %>">评分</a></div>
    <table class="ranks">
        <asp:Repeater ID="rptRankInfo" runat="server">
            <ItemTemplate><tr><td><div id="divRank" runat="server" class="stars"></div></td><td><asp:Literal ID="ltlNumOfPeople" runat="server" /></td></tr></ItemTemplate>
        </asp:Repeater>
    </table>
    <div class="posted"><asp:Literal ID="Posted" runat="server" /></div>
    <div class="text"><asp:Literal ID="Body" runat="server" /></div>
    <div class="tags"><asp:PlaceHolder ID="phTags" runat="server" /></div>
    <div class="desc"><asp:Literal ID="PostDescription" runat="server" /></div>
    <div id="divTrackback" runat="server" class="trackback">Trackback: <asp:Literal ID="TrackbackURL" runat="server" /></div>
    <asp:Literal ID="PingBack" runat="server" />
    <asp:Literal ID="TrackBack" runat="server" />
</div>
<div id="divComment" runat="server" class="box"><h3><a name="FeedBack"></a><a name="comments"></a>评论</h3><div class="body">
    <asp:Repeater ID="CommentList" runat="server">
        <ItemTemplate>
            <div class="comment">
                <div class="title"><asp:Literal ID="Title" runat="server" /></div>
                <div class="by"><asp:HyperLink ID="NameLink" runat="server" /> <asp:Literal ID="PostDate" runat="server" />
                    <asp:LinkButton ID="EditLink" runat="server" Visible="false" /></div>
                <div class="text"><asp:Literal ID="PostText" runat="server" /></div>
            </div>
        </ItemTemplate>
    </asp:Repeater>
    <w:AspNetPager ID="CommentPager" runat="server" CssClass="pager" />
</div></div>
<div id="divCommentform" runat="server" class="box"><h3><a name="AddComment"></a>发表评论</h3><div class="body">
    <div id="errMsg" runat="server" class="error"></div>
    <p>标题：<asp:TextBox ID="tbTitle" runat="server" MaxLength="255" Columns="50" /></p>
    <p>姓名：<asp:TextBox ID="tbName" runat="server" MaxLength="18" /></p>
    <div id="divPassword" runat="server"><p>密码：<asp:TextBox ID="tbPassword" runat="server" TextMode="Password" /> 会员填写密码即可登录</p></div>
    <p>网址：<asp:TextBox ID="tbUrl" runat="server" MaxLength="255" Columns="50" /></p>
    <p><asp:TextBox ID="tbComment" runat="server" TextMode="MultiLine" Rows="6" Columns="60" /></p>
    <div id="divVC" runat="server"><p>验证码：<asp:TextBox ID="tbVC" runat="server" MaxLength="4" Columns="6" />
        <img src="<%= Spaces.Globals.ApplicationPath %>/VerifyCode.aspx" alt="验证码" onclick="this.src=this.src.split('?')[0]+'?'+Math.random()" /></p></div>
    <p><asp:CheckBox ID="chkRemember" runat="server" Text="记住我" /> <asp:Button ID="btnSubmit" runat="server" /></p>
</div></div>
