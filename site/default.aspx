<%@ Page Language="C#" %>
<%@ Import Namespace="Spaces" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%-- The site portal (HomePage): new, logged-in and updated spaces through their parts, the newest posts, the newest clubs (MainNav_Groups) and the site's top tags. --%>
<script runat="server">
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        SiteUrls urls = Globals.GetSiteUrls();
        bool signedIn = User.Identity.IsAuthenticated;
        phGuest.Visible = !signedIn;
        phUser.Visible = signedIn;
        if (signedIn)
        {
            ltlName.Text = HttpUtility.HtmlEncode(User.Identity.Name);
            lnkMySpace.NavigateUrl = urls.Default(User.Identity.Name);
            lnkPost.NavigateUrl = urls.BlogPost();
            lnkLogout.NavigateUrl = urls.Logout();
        }
        lnkLogin.NavigateUrl = urls.Login();
        lnkRegister.NavigateUrl = urls.Register();
        lnkTags.NavigateUrl = urls.MainNav_Tags();

        rptNewPosts.DataSource = Blogs.GetNewPosts(10);
        rptNewPosts.DataBind();
        rptTags.DataSource = Blogs.GetSiteTagTop(20);
        rptTags.DataBind();
        rptClubs.DataSource = Spaces.Club.Clubs.SearchClubs(new Spaces.Club.ClubQuery());
        rptClubs.DataBind();
    }

    protected string TagUrl(object tag)
    {
        return Globals.GetSiteUrls().MainNav_Tags() + "?tag=" + HttpUtility.UrlEncode((string)tag);
    }
</script>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><%= HttpUtility.HtmlEncode(Globals.GetSiteSettings().SiteName) %></title>
    <link rel="stylesheet" type="text/css" href="<%= Globals.ApplicationPath %>/themes/default/style.css" />
</head>
<body>
<form id="form1" runat="server">
<div class="page">
    <div class="topbar">
        <asp:PlaceHolder ID="phGuest" runat="server">
            <asp:HyperLink ID="lnkLogin" runat="server" Text="登录" /> |
            <asp:HyperLink ID="lnkRegister" runat="server" Text="注册" />
        </asp:PlaceHolder>
        <asp:PlaceHolder ID="phUser" runat="server">
            <asp:Literal ID="ltlName" runat="server" /> |
            <asp:HyperLink ID="lnkMySpace" runat="server" Text="我的空间" /> |
            <asp:HyperLink ID="lnkPost" runat="server" Text="写日志" /> |
            <asp:HyperLink ID="lnkLogout" runat="server" Text="退出" />
        </asp:PlaceHolder>
    </div>
    <div class="header"><h1><Spaces:SiteLink runat="server" /></h1></div>
    <Spaces:TopAd runat="server" />
    <div class="cols">
        <div class="col col1">
            <Spaces:NewBlogPart runat="server" />
            <Spaces:LoginBlogPart runat="server" />
        </div>
        <div class="col col2">
            <div class="box" id="weblogs"><h3>最新日志</h3><div class="body"><ul>
                <asp:Repeater ID="rptNewPosts" runat="server">
                    <ItemTemplate><li><a href="<%# Globals.GetSiteUrls().BlogView((string)Eval("Account"), (int)Eval("ID")) %>"><%# HttpUtility.HtmlEncode((string)Eval("Title")) %></a>
                        <%# HttpUtility.HtmlEncode((string)Eval("Account")) %> <%# Formatter.FormatDateTime((DateTime)Eval("DateAdded")) %></li></ItemTemplate>
                </asp:Repeater>
            </ul></div></div>
            <div class="box" id="groups"><h3>圈子</h3><div class="body"><ul>
                <asp:Repeater ID="rptClubs" runat="server">
                    <ItemTemplate><li><a href="<%# Globals.GetSiteUrls().ClubHome((int)Eval("ClubID")) %>"><%# HttpUtility.HtmlEncode((string)Eval("Name")) %></a> <%# HttpUtility.HtmlEncode((string)Eval("Catchword")) %></li></ItemTemplate>
                </asp:Repeater>
            </ul><div><a href="<%= Globals.ApplicationPath %>/admin/club_main.aspx">我的圈子 / 创建圈子</a></div></div></div>
        </div>
        <div class="col col3">
            <Spaces:UpdatedBlogPart runat="server" />
            <div class="box"><h3>热门标签</h3><div class="body">
                <asp:Repeater ID="rptTags" runat="server">
                    <ItemTemplate><a href="<%# TagUrl(Eval("TagName")) %>"><%# HttpUtility.HtmlEncode((string)Eval("TagName")) %></a>(<%# Eval("RefCount") %>) </ItemTemplate>
                </asp:Repeater>
                <div><asp:HyperLink ID="lnkTags" runat="server" Text="全部标签" /></div>
            </div></div>
        </div>
    </div>
</div>
</form>
</body>
</html>
