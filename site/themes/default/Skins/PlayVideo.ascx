<%@ Control Language="C#" %>
<%@ Register TagPrefix="w" Namespace="Wellalix.WebUI" Assembly="Stubs" %>
<%-- PlayVideo: the video ?VideoID= (ltlVideoUrl gets its address in base64), the space's other videos, the comments
     and the comment form. --%>
<div class="box"><h3><asp:Literal ID="ltlTitle" runat="server" /></h3><div class="body">
    <div id="videoPlayer"></div>
    <script type="text/javascript">
        (function () {
            var v = document.createElement('video');
            v.controls = true; v.width = 480; v.src = atob('<asp:Literal ID="ltlVideoUrl" runat="server" />');
            document.getElementById('videoPlayer').appendChild(v);
        })();
    </script>
    <p><asp:Literal ID="ltlCount" runat="server" /></p>
    <div><asp:Literal ID="ltlDesc" runat="server" /></div>
</div></div>
<div class="box" id="divComment" runat="server"><h3>评论</h3><div class="body">
    <asp:Repeater ID="CommentList" runat="server">
        <ItemTemplate><div class="comment">
            <div><asp:Literal ID="Title" runat="server" /> <asp:HyperLink ID="NameLink" runat="server" />
                <asp:Literal ID="PostDate" runat="server" /> <asp:LinkButton ID="EditLink" runat="server" Visible="false" /></div>
            <div><asp:Literal ID="PostText" runat="server" /></div>
        </div></ItemTemplate>
    </asp:Repeater>
    <w:AspNetPager ID="CommentPager" runat="server" />
</div></div>
<div class="box" id="divCommentform" runat="server"><h3>发表评论</h3><div class="body">
    <div id="errMsg" runat="server" style="display:none;"></div>
    <p>标题：<asp:TextBox ID="tbTitle" runat="server" MaxLength="255" Columns="40" /></p>
    <p>姓名：<asp:TextBox ID="tbName" runat="server" MaxLength="18" /></p>
    <p id="divPassword" runat="server">密码：<asp:TextBox ID="tbPassword" runat="server" TextMode="Password" /></p>
    <p>网址：<asp:TextBox ID="tbUrl" runat="server" MaxLength="255" Columns="40" /></p>
    <p><asp:TextBox ID="tbComment" runat="server" TextMode="MultiLine" Rows="6" Columns="60" /></p>
    <p id="divVC" runat="server">验证码：<asp:TextBox ID="tbVC" runat="server" Columns="6" /> <img src="<%= Spaces.Globals.ApplicationPath %>/VerifyCode.aspx" alt="" /></p>
    <p><asp:CheckBox ID="chkRemember" runat="server" Text="记住我" /> <asp:Button ID="btnSubmit" runat="server" /></p>
</div></div>
<div class="box"><h3>其他视频</h3><div class="body">
    <asp:Repeater ID="rptVideos" runat="server">
        <ItemTemplate><div class="video">
            <asp:HyperLink ID="lnkTitle" runat="server" />
            <div><asp:Literal ID="ltlName" runat="server" /></div>
            <div><asp:Literal ID="ltlReplyCount" runat="server" /> <asp:Literal ID="ltlHits" runat="server" /></div>
        </div></ItemTemplate>
    </asp:Repeater>
</div></div>
