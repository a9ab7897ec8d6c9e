<%@ Page Language="C#" %>
<%@ Import Namespace="Spaces" %>
<%@ Import Namespace="Spaces.BBS" %>
<%@ Import Namespace="System.Xml" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%-- Club forum feed (ClubForumFeed; ?ForumID= one board, ?Tag= one tag): RSS 2.0 of the newest topics. --%>
<script runat="server">
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        Spaces.Club.ClubInfo club = SpacesContext.Current.ClubInfo;
        ForumThreadQuery query = new ForumThreadQuery(club.ClubID, SpacesContext.Current.ForumID, 1, 20);
        if (!string.IsNullOrEmpty(Request.QueryString["Tag"]))
            query.Tag = Request.QueryString["Tag"];
        List<Topic> topics = BbsPosts.Bbs_GetPostPaged(query);

        string host = Request.Url.GetLeftPart(UriPartial.Authority);
        SiteUrls urls = Globals.GetSiteUrls();
        Response.ContentType = "text/xml";
        XmlTextWriter w = new XmlTextWriter(Response.Output);
        w.WriteStartDocument();
        w.WriteStartElement("rss");
        w.WriteAttributeString("version", "2.0");
        w.WriteStartElement("channel");
        w.WriteElementString("title", club.Name);
        w.WriteElementString("link", host + urls.ClubHome(club.ClubID));
        w.WriteElementString("description", club.Description ?? string.Empty);
        foreach (Topic t in topics)
        {
            string link = host + urls.ClubForumThreads(club.ClubID, t.ForumID, t.ID);
            w.WriteStartElement("item");
            w.WriteElementString("title", t.Subject);
            w.WriteElementString("link", link);
            w.WriteElementString("guid", link);
            w.WriteElementString("author", t.NickName ?? t.Account);
            w.WriteElementString("pubDate", t.PublishDate.ToUniversalTime().ToString("r"));
            w.WriteElementString("description", t.Content);
            w.WriteEndElement();
        }
        w.WriteEndElement();
        w.WriteEndElement();
        w.WriteEndDocument();
        w.Flush();
        Response.End();
    }
</script>
