/*
 * Renders a list of blog posts as an Atom feed document. WriteDocument takes the title, link and
 * description from GetChannel, writes the feed header, then hands "entry" to WriteEntries.
 * EntryXml writes the elements of one post. Feed and entries both take their times from
 * LastUpdated, so the feed's updated value is the latest of its entries.
 */
using System;
using System.Collections.Generic;

namespace Spaces.Syndication
{
    /// <summary>
    /// Writes blog posts as an Atom 1.0 feed of the current space.
    /// </summary>
    public class WeblogAtomWriter : BaseRssWriter<WeblogPost>
    {
        /// <summary>
        /// The T and Z are literal text, so the pattern is only right for times already passed
        /// through ToUniversalTime, as every use here does.
        /// </summary>
        private const string dateFormat = "yyyy-MM-dd'T'HH:mm:ss'Z'";

        public WeblogAtomWriter(List<WeblogPost> entries)
        {
            Entries = entries;
        }

        protected override void WriteDocument()
        {
            string title, link, description;
            GetChannel(out title, out link, out description);

            // The feed time is the latest LastUpdated over all entries; with no entries the loop
            // leaves MinValue, and the current time is used instead.
            DateTime updated = DateTime.MinValue;
            foreach (WeblogPost entry in Entries)
            {
                if (LastUpdated(entry) > updated) updated = LastUpdated(entry);
            }
            if (updated == DateTime.MinValue) updated = DateTime.Now;

            WriteStartElement("feed");
            WriteAttributeString("xmlns", "http://www.w3.org/2005/Atom");
            WriteElementString("title", title);
            WriteElementString("subtitle", description);
            WriteLink("alternate", link);
            // The feed id reuses the channel link, just as each entry's id reuses its post URL.
            WriteElementString("id", link);
            WriteElementString("updated", updated.ToUniversalTime().ToString(dateFormat));
            WriteElementString("generator", "Spaces");

            WriteEntries("entry");
            WriteEndElement();
        }

        protected override void EntryXml(WeblogPost entry)
        {
            string postUrl = string.Format("http://{0}{1}", SpacesContext.Current.Domain, Globals.GetSiteUrls().BlogView(entry.Account, entry.ID));

            WriteElementString("title", entry.Title);
            WriteLink("alternate", postUrl);
            WriteElementString("id", postUrl);
            WriteElementString("published", entry.DateAdded.ToUniversalTime().ToString(dateFormat));
            WriteElementString("updated", LastUpdated(entry).ToUniversalTime().ToString(dateFormat));
            WriteStartElement("author");
            WriteElementString("name", entry.Author);
            WriteEndElement();
            // Hidden posts show a localized placeholder in place of their text, as in the RSS feed.
            WriteStartElement("content");
            WriteAttributeString("type", "html");
            WriteString(entry.Hidden ? Globals.Text["Topic_HideTopic"] : entry.Text);
            WriteEndElement();
        }

        private void WriteLink(string rel, string href)
        {
            WriteStartElement("link");
            WriteAttributeString("rel", rel);
            WriteAttributeString("href", href);
            WriteEndElement();
        }

        /// <summary>
        /// An edit time earlier than the add time is ignored: a post added at 10:00 with
        /// DateUpdated at 09:30 reports 10:00.
        /// </summary>
        private static DateTime LastUpdated(WeblogPost entry)
        {
            return entry.DateUpdated > entry.DateAdded ? entry.DateUpdated : entry.DateAdded;
        }
    }
}
