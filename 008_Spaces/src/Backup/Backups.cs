/*
 * Writes a list of WeblogPost entries as backup XML through BaseBackupWriter, using the backup
 * stylesheet. The constructor sets up the base writer's state. The EntryXml override writes one
 * post's author, title, UTC publish date and encoded body. When AllowComments is set, it then adds
 * a comments element that WriteComments fills from the blog's feedback lookup.
 */
using System.Collections.Generic;


namespace Spaces.Backup
{
    public class BackupWriter : BaseBackupWriter
    {

        public BackupWriter(List<WeblogPost> entries)
        {
            Entries = entries;
            UseAggBugs = true;
            StyleSheet = "Stylesheets/backup.xsl";
        }

        protected override void EntryXml(WeblogPost entry)
        {
            string postUrl = string.Format("http://{0}{1}", SpacesContext.Current.Domain,
                Globals.GetSiteUrls().BlogView(entry.Account,entry.ID));

            this.WriteElementString("dc:creator", entry.Author);
            this.WriteElementString("title", entry.Title);
            // ToUniversalTime comes first because the "r" pattern formats the value as it stands
            // and still labels it GMT.
            this.WriteElementString("pubDate", entry.DateAdded.ToUniversalTime().ToString("r"));
            WriteStartElement("body");
            WriteAttributeString("xmlns", "http://www.w3.org/1999/xhtml");
            // HtmlEncode escapes the post's markup, so the raw write adds it as text and the XML
            // stays well formed.
            WriteRaw(SpacesContext.Current.Context.Server.HtmlEncode(entry.Text));
            WriteEndElement();

            if (AllowComments)
            {
                WriteStartElement("comments");
                WriteComments(entry);
                WriteEndElement();
            }
            
        }

        private void WriteComments(WeblogPost entry)
        {
            Spaces.Blog.PagedFeedBack pfb = new Spaces.Blog.PagedFeedBack(entry.ID, 1, 200);
            int count = 0;
            BlogTopic bt = Blogs.GetBlogTopic(pfb, out count);
            foreach (BlogComment bc in bt.Comments)
            {
                this.WriteElementString("Author", bc.Author);
                this.WriteElementString("DateAdded", bc.DateAdded.ToString());
                this.WriteElementString("Url", bc.TitleUrl);
                this.WriteElementString("Content", bc.Content);
            }
        }
    }

    public class Backups
    {
        public Backups()
        {
        }
    }
}
