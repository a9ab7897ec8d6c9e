<%@ Page Language="C#" Inherits="Spaces.Controls.AdminPage" %>
<%@ Import Namespace="Spaces" %>
<%-- The space owner's control panel (ClubHead's lnkControlPanel; /Admin lands here): links to the pages that manage the own space. --%>
<script runat="server">
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        SiteUrls urls = Globals.GetSiteUrls();
        lnkSpace.NavigateUrl = urls.Default(Account);
        lnkPost.NavigateUrl = urls.BlogPost();
        lnkModules.NavigateUrl = urls.EditMode(Account);
        lnkManage.NavigateUrl = urls.Manage();
        lnkManage.Visible = PermissionManager.Instance(ApplicationType.System).CheckPermession(Account, Permission.CanManageSpace);
        ltlAccount.Text = HttpUtility.HtmlEncode(UserConfig.NickName ?? Account);
    }
</script>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <h2>控制面板</h2>
    <p>欢迎，<asp:Literal ID="ltlAccount" runat="server" />！</p>
    <ul class="adminmenu">
        <li><asp:HyperLink ID="lnkSpace" runat="server" Text="我的空间" /></li>
        <li><asp:HyperLink ID="lnkPost" runat="server" Text="写日志" /></li>
        <li><a href="profile.aspx">个人资料</a></li>
        <li><a href="categories.aspx">日志分类</a></li>
        <li><a href="comments.aspx">评论管理</a></li>
        <li><asp:HyperLink ID="lnkModules" runat="server" Text="模块与版式" /></li>
        <li><a href="links.aspx">链接</a></li>
        <li><a href="userlists.aspx">RSS与HTML模块</a></li>
        <li><a href="friends.aspx">好友</a></li>
        <li><a href="messages.aspx">短消息</a></li>
        <li><a href="albums.aspx">相册管理</a></li>
        <li><a href="club_main.aspx">我的圈子</a></li>
        <li><asp:HyperLink ID="lnkManage" runat="server" Text="系统管理" /></li>
    </ul>
</asp:Content>
