<%@ Page Language="C#" %>
<%@ Import Namespace="Spaces" %>
<%-- Help (the Help URL of the space and club heads): what a member can do and where, and the languages of the site (LanguageNav). --%>
<script runat="server">
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        SiteUrls urls = Globals.GetSiteUrls();
        lnkRegister.NavigateUrl = urls.Register();
        lnkLogin.NavigateUrl = urls.Login();
        lnkPost.NavigateUrl = urls.BlogPost();
        lnkHome.NavigateUrl = urls.HomePage();
        lnkPanel.NavigateUrl = Globals.ApplicationPath + "/Admin";
        ltlSiteName.Text = HttpUtility.HtmlEncode(Globals.GetSiteSettings().SiteName);
    }
</script>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>帮助</title>
    <link rel="stylesheet" type="text/css" href="<%= Globals.ApplicationPath %>/themes/default/style.css" />
</head>
<body>
<div class="page">
    <div class="header"><h1><asp:Literal ID="ltlSiteName" runat="server" /> 帮助</h1></div>
    <div class="cols"><div class="col">
        <h3>开通空间</h3>
        <p><asp:HyperLink ID="lnkRegister" runat="server" Text="注册" />一个帐户就开通了自己的空间：博客、网络硬盘、相册、音乐盒和视频。空间地址是 /帐户名/。</p>
        <h3>登录</h3>
        <p>用帐户名和密码<asp:HyperLink ID="lnkLogin" runat="server" Text="登录" />，也可以在日志的评论框里登录。</p>
        <h3>写日志</h3>
        <p>登录后在空间顶部点“<asp:HyperLink ID="lnkPost" runat="server" Text="写日志" />”。</p>
        <h3>管理空间</h3>
        <p>在<asp:HyperLink ID="lnkPanel" runat="server" Text="控制面板" />里修改个人资料、日志分类、评论、链接、好友和短消息；在空间首页的编辑模式里调整模块和版式。</p>
        <h3>语言</h3>
        <p><Spaces:LanguageNav runat="server" /></p>
        <p><asp:HyperLink ID="lnkHome" runat="server" Text="返回首页" /></p>
    </div></div>
</div>
</body>
</html>
