/*
 * Loads the agreement text and a default weblog post from Templates.config under the system file
 * path. The loaded instance is kept in IFCache with a dependency on that file. Get returns the
 * cached instance or builds a new one, whose constructor calls Load and so caches itself.
 * EditAgreement and EditDefaultWeblog write straight to the XML file and leave the fields of
 * loaded instances unchanged; saving the file evicts the cache entry, so the next Get reloads the
 * new values.
 */
using System.Xml;
using System.Web.Caching;
using System.Web;

namespace Spaces
{
    public class Templates
    {
        private WeblogPost defaultWeblogPost;
        private string agreement;

        public static Templates Get()
        {
            string key = IFCache.KeyWords.TemplatesKey;
            Templates item = IFCache.Get(key) as Templates;

            // A miss builds a new instance, which caches itself during Load; Get itself inserts
            // nothing.
            if (item == null)
            {
                item = new Templates();
            }

            return item;
        }

        private HttpContext Context = HttpContext.Current;
        /// <summary>
        /// Field initializers run before the constructor body, so this path is set by the time the
        /// constructor calls Load.
        /// </summary>
        private string templatesXmlFile = "/Templates.config";

        /// <summary>
        /// Initializes a new instance of the Templates class.
        /// </summary>
        public Templates()
        {
            Load();
        }
        public void EditAgreement(string agree)
        {
            string path = HttpContext.Current.Server.MapPath(Globals.SystemFilePath + templatesXmlFile);
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
          
            XmlNode root = doc.SelectSingleNode("root");
            // Requires an agreement child under root. If it is absent, the indexer returns null
            // and this line throws.
            root["agreement"].InnerText = agree;
            
            doc.Save(path);
        }
        public void EditDefaultWeblog(WeblogPost post)
        {
            string path = HttpContext.Current.Server.MapPath(Globals.SystemFilePath + templatesXmlFile);
            XmlDocument doc = new XmlDocument();
            doc.Load(path);

            // The author, title and post elements must all exist under root/defaultWeblog.
            XmlNode root = doc.SelectSingleNode("root/defaultWeblog");
            root["author"].InnerText = post.Author;
            root["title"].InnerText = post.Title;
            root["post"].InnerText = post.Text;

            doc.Save(path);
        }
        public void Load()
        {

            string key = IFCache.KeyWords.TemplatesKey;

            Config config = Config.GetConfig();

            string dataFilePath = HttpContext.Current.Server.MapPath(Globals.SystemFilePath + templatesXmlFile);

            XmlDocument doc = new XmlDocument();
            doc.Load(dataFilePath);

            XmlNode node = doc.SelectSingleNode("root");

            // node[...] returns null for an absent element, so a file without agreement or
            // defaultWeblog throws here or just below.
            agreement = node["agreement"].InnerText;

            defaultWeblogPost = new WeblogPost();

            XmlNode defaultWeblog = node.SelectSingleNode("defaultWeblog");
            defaultWeblogPost.Author = defaultWeblog["author"].InnerText;
            defaultWeblogPost.Title = defaultWeblog["title"].InnerText;
            defaultWeblogPost.Text = defaultWeblog["post"].InnerText;


            CacheDependency dp = new CacheDependency(dataFilePath);

            // Caches this instance under the templates key with a dependency on the file just
            // read, so changing the file drops the entry.
            IFCache.Max(key,this,dp);
        }

        public WeblogPost DefaultWeblogPost
        {
            get { return defaultWeblogPost; }
        }

        public string Agreement
        {
            get
            {
                return agreement;
            }
        }

        
       
    }
}
