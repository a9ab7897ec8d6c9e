/*
 * Turns a list of weblog posts into RSS items. The constructor fills the base writer's entries,
 * aggregation flag and stylesheet path, and EntryXml writes one item per post.
 */
using System.Collections.Generic;

namespace Spaces.Syndication
{
	public class RssWriter : BaseRssWriter<WeblogPost>
	{
		/// <summary>
		/// Initializes a new instance of the RssWriter class.
		/// </summary>
		public RssWriter(List<WeblogPost> entries)
		{
			Entries = entries;
			UseAggBugs = true;
			StyleSheet = string.Format("{0}/Include/FeedStylesheets/rss.xsl", Globals.ApplicationPath);
		}

		protected override void EntryXml(WeblogPost entry)
		{
            // Absolute post URL built from the current request's domain and the site's BlogView
            // path. It serves as both link and guid.
            string postUrl = string.Format("http://{0}{1}", SpacesContext.Current.Domain, Globals.GetSiteUrls().BlogView(entry.Account,entry.ID));

			WriteElementString("dc:creator", entry.Author);
			WriteElementString("title", entry.Title);
			WriteElementString("link", postUrl);
			// The "r" format gives the RFC 1123 date form, applied after converting the local time
			// to UTC.
			WriteElementString("pubDate", entry.DateAdded.ToUniversalTime().ToString("r"));
			WriteElementString("guid", postUrl);

			// Comment-related elements appear only when the feed allows comments and this post
			// enables them. commentRss is written empty.
			if (AllowComments && entry.EnableComment)
			{
                this.WriteElementString("wfw:comment", postUrl);
                this.WriteElementString("comments", postUrl + "#Feedback");
                this.WriteElementString("slash:comments", entry.FeedBackCount.ToString());
                this.WriteElementString("wfw:commentRss", "");

                this.WriteElementString("trackback:ping", string.Format("http://{0}/{1}/Trackback.aspx?postID={2}", SpacesContext.Current.Domain,entry.Account, entry.ID));
			}

			// A hidden post shows the localized Topic_HideTopic text instead of its body. The
			// format's empty second argument adds a trailing space, so a body of abc becomes "abc
			// ".
			WriteElementString("description", string.Format("{0} {1}", entry.Hidden ? Globals.Text["Topic_HideTopic"] : entry.Text, ""));
		}

	}
}
