/*
 * Builds the auto-discovery markup of a post page: a pingback link to pingback.aspx under the
 * site's full URL, and a commented-out RDF block with the post's address, title and trackback ping
 * URL.
 */
using System;
using System.Web;

namespace Spaces
{
    /// <summary>
    /// 文章页中的 Pingback / Trackback 自动发现标记
    /// </summary>
    public static class TrackHelpers
    {
        public static string PingPackTag
        {
            get
            {
                return string.Format("<link rel=\"pingback\" href=\"{0}pingback.aspx\" />", Globals.FullyQualifiedUrl);
            }
        }

        /// <summary>
        /// RDF 块，trackback:ping 与文章页显示的 Trackback 地址相同
        /// </summary>
        public static string TrackBackTag(WeblogPost post, string account)
        {
            string link = Globals.GetSiteUrls().BlogView(account, post.ID);
            if (link.StartsWith("/"))
                link = "http://" + SpacesContext.Current.Domain + link;
            string ping;
            // When UserByDomain is not this account, the account name goes into the ping path:
            // account abc, post 7 gives {url}abc/Trackback.aspx?postID=7 rather than
            // {url}Trackback.aspx?postID=7.
            if (SpacesContext.Current.UserByDomain != account)
                ping = string.Format("{0}{1}/Trackback.aspx?postID={2}", Globals.FullyQualifiedUrl, account, post.ID);
            else
                ping = string.Format("{0}Trackback.aspx?postID={1}", Globals.FullyQualifiedUrl, post.ID);
            // Values are attribute-encoded so quotes or ampersands in a title cannot break the RDF
            // attributes; the HTML comment keeps browsers from showing the block.
            return string.Format("<!--\n<rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\" xmlns:trackback=\"http://madskills.com/public/xml/rss/module/trackback/\">\n"
                + "<rdf:Description rdf:about=\"{0}\" dc:identifier=\"{0}\" dc:title=\"{1}\" trackback:ping=\"{2}\" />\n</rdf:RDF>\n-->",
                HttpUtility.HtmlAttributeEncode(link), HttpUtility.HtmlAttributeEncode(post.Title), HttpUtility.HtmlAttributeEncode(ping));
        }
    }
}
