using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using System.Xml;

namespace Spaces.Syndication
{
    /// <summary>
    /// Writes Entries as an RSS 2.0 document into a string: the channel describes the space of the
    /// current request (or the site), and EntryXml writes the inside of each item. GetXml builds
    /// the document on first use. Element names such as "dc:creator" are written as given, so the
    /// writer does not check namespaces.
    /// </summary>
    public abstract class BaseRssWriter<T> : XmlTextWriter
    {
        private StringWriter writer;
        private string xml;
        private List<T> entries = new List<T>();
        private bool useAggBugs;
        private string styleSheet;

        protected BaseRssWriter()
            : this(new Utf8StringWriter())
        {
        }

        private BaseRssWriter(StringWriter writer)
            : base(writer)
        {
            this.writer = writer;
            Namespaces = false;
            Formatting = Formatting.Indented;
        }

        public List<T> Entries
        {
            get { return entries; }
            set { entries = value; }
        }

        public bool UseAggBugs
        {
            get { return useAggBugs; }
            set { useAggBugs = value; }
        }

        /// <summary>
        /// Address of an XSL stylesheet named in the document's xml-stylesheet instruction.
        /// </summary>
        public string StyleSheet
        {
            get { return styleSheet; }
            set { styleSheet = value; }
        }

        /// <summary>
        /// False when the owner of the current space has turned comments off.
        /// </summary>
        public bool AllowComments
        {
            get
            {
                UserConfig uc = SpacesContext.Current.UserConfig;
                return uc == null || !uc.DisabledComment;
            }
        }

        public string GetXml
        {
            get
            {
                if (xml == null)
                {
                    WriteStartDocument();
                    if (!string.IsNullOrEmpty(styleSheet))
                        WriteProcessingInstruction("xml-stylesheet", string.Format("type=\"text/xsl\" href=\"{0}\"", styleSheet));
                    WriteDocument();
                    WriteEndDocument();
                    Flush();
                    xml = writer.ToString();
                }
                return xml;
            }
        }

        protected abstract void EntryXml(T entry);

        protected virtual void WriteDocument()
        {
            WriteStartElement("rss");
            WriteAttributeString("version", "2.0");
            WriteAttributeString("xmlns:dc", "http://purl.org/dc/elements/1.1/");
            WriteAttributeString("xmlns:trackback", "http://madskills.com/public/xml/rss/module/trackback/");
            WriteAttributeString("xmlns:wfw", "http://wellformedweb.org/CommentAPI/");
            WriteAttributeString("xmlns:slash", "http://purl.org/rss/1.0/modules/slash/");
            WriteStartElement("channel");

            string title, link, description;
            GetChannel(out title, out link, out description);
            WriteElementString("title", title);
            WriteElementString("link", link);
            WriteElementString("description", description);
            WriteElementString("language", Globals.Language);
            WriteElementString("generator", "Spaces");

            WriteEntries("item");
            WriteEndElement();
            WriteEndElement();
        }

        /// <summary>
        /// Writes each entry inside an element of the given name.
        /// </summary>
        protected void WriteEntries(string elementName)
        {
            foreach (T entry in entries)
            {
                WriteStartElement(elementName);
                EntryXml(entry);
                WriteEndElement();
            }
        }

        /// <summary>
        /// The space of the current request, or the site itself when the request names no space.
        /// </summary>
        protected void GetChannel(out string title, out string link, out string description)
        {
            SpacesContext context = SpacesContext.Current;
            UserConfig uc = context.Account.Length > 0 ? context.UserConfig : null;
            if (uc != null)
            {
                title = uc.Title;
                link = string.Format("http://{0}{1}", context.Domain, Globals.GetSiteUrls().Default(uc.Account));
                description = uc.Description;
            }
            else
            {
                SiteSettings ss = Globals.GetSiteSettings();
                title = ss.SiteName;
                link = Globals.FullyQualifiedUrl;
                description = ss.SiteDescription;
            }
        }

        private class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }
        }
    }
}
