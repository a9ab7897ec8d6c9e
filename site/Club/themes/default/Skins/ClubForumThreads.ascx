<%@ Control Language="C#" %>
<%@ Register TagPrefix="w" Namespace="Wellalix.WebUI" Assembly="Stubs" %>
<%-- A club forum thread (ClubForumThreads): the topic, its replies, and the quick reply form. --%>
<asp:Literal ID="clubFourmNav" runat="server" />
<div><asp:HyperLink ID="LnkNewTopic" runat="server" Text="发表新主题" /></div>
<w:AspNetPager ID="postPager" runat="server" PageSize="10" />
<asp:Repeater ID="rptPostList" runat="server">
    <ItemTemplate><div class="post">
        <div class="author">
            <asp:Image ID="AvatarImage" runat="server" Width="64" /><br />
            <asp:HyperLink ID="LnkUserBlog" runat="server"><asp:Literal ID="lblNickName" runat="server" /></asp:HyperLink> <asp:Image ID="imgGender" runat="server" /><br />
            <asp:Image ID="RankImage" runat="server" /> <asp:Literal ID="RankName" runat="server" /><br />
            主题 <asp:Literal ID="PostCount" runat="server" /> 回复 <asp:Literal ID="ReplyCount" runat="server" /> 经验 <asp:Literal ID="Exp" runat="server" /><br />
            注册 <asp:Literal ID="RegDate" runat="server" />
        </div>
        <div class="content">
            <div><asp:Literal ID="FloorInfo" runat="server" /> <strong><asp:Literal ID="Subject" runat="server" /></strong> <asp:Literal ID="LblPostDate" runat="server" /></div>
            <div><asp:Literal ID="Content" runat="server" /></div>
            <div><asp:Literal ID="Signature" runat="server" /></div>
            <div><asp:HyperLink ID="LnkReplyPost" runat="server" Text="回复" /> <asp:HyperLink ID="LnkQuoteReply" runat="server" Text="引用" />
                <asp:HyperLink ID="LnkDelReply" runat="server" Visible="false" /> <asp:LinkButton ID="lbtnDeleteReply" runat="server" Text="删除" /></div>
        </div>
    </div></ItemTemplate>
</asp:Repeater>
<w:AspNetPager ID="postPager2" runat="server" PageSize="10" />
<div id="divReply" runat="server">
    <h3>快速回复</h3>
    <p>标题：<asp:TextBox ID="txtTitle" runat="server" Columns="60" /></p>
    <p><asp:TextBox ID="txtContent" runat="server" TextMode="MultiLine" Rows="6" Columns="80" /></p>
    <p><asp:Button ID="btnSumbit" runat="server" Text="回复" /></p>
</div>
