<%@ Page Language="C#" %>
<%@ Import Namespace="Spaces" %>
<%@ Import Namespace="System.Xml" %>
<%-- RSS modules' proxy (RssPart): reads the feed at ?url= from this server and returns it as XML with its first
     ?n= items (all when n is missing or not a number above 0), so the part's script can read it from this site. --%>
<script runat="server">
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        string url = Request.QueryString["url"];
        if (string.IsNullOrEmpty(url))
        {
            Response.StatusCode = 404;
            Response.End();
            return;
        }
        int n;
        int.TryParse(Request.QueryString["n"], out n);
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        try
        {
            doc.LoadXml(Tools.GetPageText(url));
        }
        catch (Exception)
        {
            Response.StatusCode = 502;
            Response.End();
            return;
        }
        if (n > 0)
        {
            XmlNodeList items = doc.SelectNodes("//item");
            for (int i = n; i < items.Count; i++)
                items[i].ParentNode.RemoveChild(items[i]);
        }
        Response.ContentType = "text/xml";
        Response.Charset = "utf-8";
        Response.Write(doc.OuterXml);
        Response.End();
    }
</script>
