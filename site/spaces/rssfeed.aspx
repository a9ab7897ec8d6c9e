<%@ Page Language="C#" EnableViewState="false" %>
<%@ Import Namespace="Spaces" %>
<%@ Import Namespace="Spaces.Syndication" %>
<%-- RSS 2.0 feed of a blog (WeblogsFeed /{account}/rss.aspx, ?CategoryID= for one category): the newest 20 posts through RssWriter. --%>
<script runat="server">
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        SpacesContext sc = SpacesContext.Current;
        UserConfig uc = sc.UserConfig;
        if (uc == null || !Globals.GetSiteSettings().EnableRSS)
        {
            Response.StatusCode = 404;
            Response.End();
        }
        BlogThreadQuery query = new BlogThreadQuery(uc.BlogID, sc.CategoryID, 1, 20, PostType.BlogPost);
        query.Account = uc.Account;
        RssWriter writer = new RssWriter(Blogs.GetWeblogPosts(query));
        Response.ContentType = "text/xml";
        Response.ContentEncoding = System.Text.Encoding.UTF8;
        Response.Write(writer.GetXml);
        writer.Close();
    }
</script>
