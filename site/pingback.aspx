<%@ Page Language="C#" EnableViewState="false" %>
<%@ Import Namespace="Spaces" %>
<%@ Import Namespace="System.Xml" %>
<%-- Pingback server (the address TrackHelpers.PingPackTag gives on every post page): an XML-RPC POST of
     pingback.ping(sourceURI, targetURI), targetURI a post's address on this site (BlogView, ViewPost), becomes a
     PingTrack feedback of the post (Blogs.CreatePost) once the source page is found to link to it. Pingbacks are
     trackbacks to the site (PostType.TrackBack = PingTrack): DisabledTrackBack turns them off too. --%>
<script runat="server">
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        if (Request.HttpMethod != "POST")
        {
            Response.StatusCode = 405;
            Response.AppendHeader("Allow", "POST");
            Response.ContentType = "text/plain";
            Response.Write("Pingback XML-RPC server: POST pingback.ping(sourceURI, targetURI)");
            return;
        }
        Response.ContentType = "text/xml";
        Response.ContentEncoding = System.Text.Encoding.UTF8;
        string source, target;
        XmlDocument call = new XmlDocument();
        call.XmlResolver = null;
        try
        {
            call.Load(Request.InputStream);
            XmlNodeList values = call.SelectNodes("/methodCall/params/param/value");
            if (call.SelectSingleNode("/methodCall/methodName").InnerText.Trim() != "pingback.ping" || values.Count != 2)
                throw new XmlException();
            source = values[0].InnerText.Trim();
            target = values[1].InnerText.Trim();
        }
        catch (Exception)
        {
            Fault(0, "A methodCall of pingback.ping(sourceURI, targetURI) is expected");
            return;
        }
        if (Globals.GetSiteSettings().DisabledTrackBack)
        {
            Fault(33, "Pingback is disabled");
            return;
        }

        // the target: an address of a post on the host the ping came to, rewritten by SiteUrls.config to viewpost.aspx
        SpacesContext sc = SpacesContext.Current;
        Uri targetUri;
        string page = null;
        if (Uri.TryCreate(target, UriKind.Absolute, out targetUri) && string.Equals(targetUri.Host, (Request.Headers["Host"] ?? sc.Domain).Split(':')[0], StringComparison.OrdinalIgnoreCase)
            && !SpacesHttpModule.RewriteUrl(targetUri.AbsolutePath, "", out page) && !string.IsNullOrEmpty(sc.UserByDomain))
            SpacesHttpModule.RewriteUrl("/" + sc.UserByDomain + targetUri.AbsolutePath, "", out page);
        WeblogPost post = null;
        string account = null;
        if (page != null && page.StartsWith("/spaces/viewpost.aspx?", StringComparison.OrdinalIgnoreCase))
        {
            NameValueCollection query = HttpUtility.ParseQueryString(page.Substring(page.IndexOf('?') + 1));
            int postID;
            account = query["Account"];
            if (int.TryParse(query["PostID"], out postID) && postID > 0)
                post = Blogs.GetPost(postID);
        }
        if (post == null || post.ParentID > 0 || (!string.IsNullOrEmpty(account) && !string.Equals(account, post.Account, StringComparison.OrdinalIgnoreCase)))
        {
            Fault(32, Globals.Text["Topic_NotFond"]);
            return;
        }
        if (post.PostType != PostType.BlogPost)
        {
            Fault(33, "The target post takes no pingback");
            return;
        }
        string url = Formatter.StripHTML(Utils.CheckForUrl(source), 255);
        foreach (WeblogPost f in Blogs.GetFeedBack(post.ID))
        {
            if (f.PostType == PostType.PingTrack && string.Equals(f.TitleUrl, url, StringComparison.OrdinalIgnoreCase))
            {
                Fault(48, "The pingback has already been registered");
                return;
            }
        }

        // the source page must exist and link to the target
        string text;
        try
        {
            text = Tools.GetPageText(source);
        }
        catch (Exception)
        {
            Fault(16, "The source URI does not exist");
            return;
        }
        if (!Regex.IsMatch(text, "href\\s*=\\s*[\"']?" + Regex.Escape(target) + "[\"'\\s>]", RegexOptions.IgnoreCase))
        {
            Fault(17, "The source URI does not contain a link to the target URI");
            return;
        }
        Match title = Regex.Match(text, "<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        string name = title.Success ? Formatter.StripHTML(HttpUtility.HtmlDecode(title.Groups[1].Value), 255) : null;
        if (string.IsNullOrEmpty(name))
            name = source;

        WeblogPost ping = new WeblogPost(PostType.PingTrack);
        ping.BlogID = post.BlogID;
        ping.ParentID = post.ID;
        ping.Account = post.Account;
        ping.TitleUrl = url;
        ping.Title = Formatter.StripHTML(name, 255);
        ping.Author = Formatter.StripHTML(name, 50);
        ping.Text = string.Empty;
        ping.SourceName = sc.UserIpAddress;
        ping.DateAdded = DateTime.Now;
        Blogs.CreatePost(ping);
        Response.Write("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<methodResponse><params><param><value><string>Pingback from "
            + HttpUtility.HtmlEncode(source) + " to " + HttpUtility.HtmlEncode(target) + " registered</string></value></param></params></methodResponse>");
    }

    private void Fault(int code, string message)
    {
        Response.Write("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<methodResponse><fault><value><struct>"
            + "<member><name>faultCode</name><value><int>" + code + "</int></value></member>"
            + "<member><name>faultString</name><value><string>" + HttpUtility.HtmlEncode(message) + "</string></value></member>"
            + "</struct></value></fault></methodResponse>");
    }
</script>
