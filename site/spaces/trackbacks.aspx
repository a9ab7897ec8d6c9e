<%@ Page Language="C#" EnableViewState="false" %>
<%@ Import Namespace="Spaces" %>
<%-- Trackback ping (/{account}/Trackback.aspx?postID=, the address ViewTopic and RssWriter give): a POST with url, title,
     excerpt and blog_name becomes a TrackBack feedback of the post (Blogs.CreatePost); the reply is the Trackback XML. --%>
<script runat="server">
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        SpacesContext sc = SpacesContext.Current;
        string url = Request.Form["url"];
        WeblogPost post = sc.PostID > 0 ? Blogs.GetPost(sc.PostID) : null;
        string error = null;
        if (Globals.GetSiteSettings().DisabledTrackBack)
            error = "Trackback is disabled";
        else if (Request.HttpMethod != "POST" || string.IsNullOrEmpty(url))
            error = "Trackback needs a POST with a url";
        else if (post == null || sc.UserConfig == null || post.BlogID != sc.UserConfig.BlogID || post.PostType != PostType.BlogPost)
            error = Globals.Text["Topic_NotFond"];
        else
        {
            WeblogPost ping = new WeblogPost(PostType.TrackBack);
            ping.BlogID = post.BlogID;
            ping.ParentID = post.ID;
            ping.Account = post.Account;
            ping.TitleUrl = Formatter.StripHTML(Utils.CheckForUrl(url), 255);
            ping.Title = Formatter.StripHTML(Request.Form["title"] ?? url, 255);
            ping.Author = Formatter.StripHTML(Request.Form["blog_name"] ?? url, 50);
            ping.Text = Formatter.StripHTML(Request.Form["excerpt"] ?? string.Empty, 255);
            ping.SourceName = sc.UserIpAddress;
            ping.DateAdded = DateTime.Now;
            Blogs.CreatePost(ping);
        }
        Response.ContentType = "text/xml";
        Response.ContentEncoding = System.Text.Encoding.UTF8;
        Response.Write("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<response>\n<error>" + (error == null ? "0" : "1") + "</error>\n");
        if (error != null)
            Response.Write("<message>" + HttpUtility.HtmlEncode(error) + "</message>\n");
        Response.Write("</response>");
    }
</script>
