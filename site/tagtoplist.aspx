<%@ Page Language="C#" %>
<%@ Import Namespace="Spaces" %>
<%@ Import Namespace="Spaces.Blog" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%-- Site tags (MainNav_Tags): the blog tags by use, 100 a page (?Page=); with ?tag= the posts that carry the tag. --%>
<script runat="server">
    private const int TagPageSize = 100;
    private const int PostPageSize = 20;

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        SpacesContext sc = SpacesContext.Current;
        int page = sc.Page < 1 ? 1 : sc.Page;
        string tag = sc.Tag;
        string self = Globals.GetSiteUrls().MainNav_Tags();
        lnkHome.NavigateUrl = Globals.GetSiteUrls().HomePage();
        int total;

        if (string.IsNullOrEmpty(tag))
        {
            PageQuery query = new PageQuery();
            query.PageIndex = page;
            query.PageSize = TagPageSize;
            query.TagType = TagType.BlogTopic;
            rptTags.DataSource = Tags.GetTagPaged(query);
            rptTags.DataBind();
            total = query.TotalRecords;
            phPosts.Visible = false;
            SetPager(self + "?Page={0}", page, total, TagPageSize);
        }
        else
        {
            ltlTag.Text = HttpUtility.HtmlEncode(tag);
            rptPosts.DataSource = Blogs.GetPagedPostsByTag(new PagedTag(0, tag, page, PostPageSize), out total);
            rptPosts.DataBind();
            phTags.Visible = false;
            lnkAllTags.NavigateUrl = self;
            SetPager(self + "?tag=" + HttpUtility.UrlEncode(tag) + "&Page={0}", page, total, PostPageSize);
        }
    }

    private void SetPager(string url, int page, int total, int size)
    {
        lnkPrev.Visible = page > 1;
        lnkPrev.NavigateUrl = string.Format(url, page - 1);
        lnkNext.Visible = page * size < total;
        lnkNext.NavigateUrl = string.Format(url, page + 1);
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
    <title>标签</title>
    <link rel="stylesheet" type="text/css" href="<%= Globals.ApplicationPath %>/themes/default/style.css" />
</head>
<body>
<div class="page">
    <div class="header"><h1>标签</h1></div>
    <div class="cols"><div class="col">
        <asp:PlaceHolder ID="phTags" runat="server">
            <div class="box"><h3>全部标签</h3><div class="body">
                <asp:Repeater ID="rptTags" runat="server">
                    <ItemTemplate><a href="<%# TagUrl(Eval("TagName")) %>"><%# HttpUtility.HtmlEncode((string)Eval("TagName")) %></a>(<%# Eval("RefCount") %>) </ItemTemplate>
                </asp:Repeater>
            </div></div>
        </asp:PlaceHolder>
        <asp:PlaceHolder ID="phPosts" runat="server">
            <div class="box"><h3>标签：<asp:Literal ID="ltlTag" runat="server" /></h3><div class="body"><ul>
                <asp:Repeater ID="rptPosts" runat="server">
                    <ItemTemplate><li><a href="<%# Globals.GetSiteUrls().BlogView((string)Eval("Account"), (int)Eval("ID")) %>"><%# HttpUtility.HtmlEncode((string)Eval("Title")) %></a>
                        <%# HttpUtility.HtmlEncode((string)Eval("Account")) %> <%# Formatter.FormatDateTime((DateTime)Eval("DateAdded")) %></li></ItemTemplate>
                </asp:Repeater>
            </ul></div></div>
            <p><asp:HyperLink ID="lnkAllTags" runat="server" Text="全部标签" /></p>
        </asp:PlaceHolder>
        <p><asp:HyperLink ID="lnkPrev" runat="server" Text="上一页" /> <asp:HyperLink ID="lnkNext" runat="server" Text="下一页" /></p>
        <p><asp:HyperLink ID="lnkHome" runat="server" Text="返回首页" /></p>
    </div></div>
</div>
</body>
</html>
