using System;
using Spaces.Syndication;

namespace Spaces.Backup
{
    /// <summary>
    /// Writes a member's posts as a backup document: a "backup" root naming the space and the
    /// time of the backup, with one "entry" per post that EntryXml fills.
    /// </summary>
    public abstract class BaseBackupWriter : BaseRssWriter<WeblogPost>
    {
        protected override void WriteDocument()
        {
            string title, link, description;
            GetChannel(out title, out link, out description);

            WriteStartElement("backup");
            WriteAttributeString("xmlns:dc", "http://purl.org/dc/elements/1.1/");
            WriteAttributeString("account", SpacesContext.Current.Account);
            WriteAttributeString("date", DateTime.Now.ToUniversalTime().ToString("r"));
            WriteElementString("title", title);
            WriteElementString("link", link);
            WriteEntries("entry");
            WriteEndElement();
        }
    }
}
