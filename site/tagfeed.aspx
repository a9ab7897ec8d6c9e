<%@ Page Language="C#" EnableViewState="false" %>
<%@ Import Namespace="Spaces" %>
<%@ Import Namespace="Spaces.Blog" %>
<%@ Import Namespace="Spaces.Syndication" %>
<%-- RSS 2.0 feed of a site tag (TagFeed /tagfeed.aspx?tag=): the newest 20 posts that carry it, through RssWriter. --%>
<script runat="server">
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        string tag = SpacesContext.Current.Tag;
        if (string.IsNullOrEmpty(tag) || !Globals.GetSiteSettings().EnableRSS)
        {
            Response.StatusCode = 404;
            Response.End();
        }
        int total;
        RssWriter writer = new RssWriter(Blogs.GetPagedPostsByTag(new PagedTag(0, tag, 1, 20), out total));
        Response.ContentType = "text/xml";
        Response.ContentEncoding = System.Text.Encoding.UTF8;
        Response.Write(writer.GetXml);
        writer.Close();
    }
</script>
