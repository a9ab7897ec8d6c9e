/*
 * Builds an Atom feed of a weblog's latest posts for the account in SpacesContext and caches it
 * briefly. BuildFeed writes entries only when an account is present and otherwise returns an empty
 * feed. WriteBlogs extends the instance's key field with the account, and CacheKey later fills its
 * {0} with the site URL, so the key names the account only once WriteBlogs has run.
 */
using System;
using System.Web;
using System.Security.Cryptography;
using System.Web.Caching;

namespace Spaces.Syndication
{
    public class WeblogAtomHandler : BaseSyndicationHandler
    {
        string key = "IndividualMainATOM:FQU{0}";

        public WeblogAtomHandler()
            : base()
        { }

        protected override CachedFeed BuildFeed()
        {
            CachedFeed feed = new CachedFeed();
            feed.LastModified = DateTime.Now;
            if (SpacesContext.Current.Account != string.Empty)
            {
                WriteBlogs(feed);
            }
            return feed;

        }
        private void WriteBlogs(CachedFeed feed)
       {
           key = key + "WebLogs_" + SpacesContext.Current.Account;

           int bid = -1;
           // An explicit BlogID in the context wins; otherwise the user's configured blog is used.
           // The query then asks for page 1 of 20 blog posts.
           if (SpacesContext.Current.BlogID > 0)
               bid = SpacesContext.Current.BlogID;
           else
               bid = SpacesContext.Current.UserConfig.BlogID;

           int cid = SpacesContext.Current.CategoryID;
           BlogThreadQuery query = new BlogThreadQuery(bid, cid, 1, 20, PostType.BlogPost);
           // The account names the cached post list, which Blogs.ClearWeblogCache drops on a new post.
           query.Account = SpacesContext.Current.Account;
           WeblogAtomWriter writer = new WeblogAtomWriter(Blogs.GetWeblogPosts(query));
           try
           {
               feed.Xml = writer.GetXml;
           }
           finally
           {
               // The writer is closed even if producing the XML throws.
               writer.Close();
           }
       }

        protected override string CacheKey()
        {
            return string.Format(key, Globals.FullyQualifiedUrl);
        }

       protected override void Cache(CachedFeed feed)
       {
           // The entry expires 12 seconds after insertion, with no sliding renewal on reads.
           Context.Cache.Insert(CacheKey(), feed, null, DateTime.Now.AddSeconds(12), System.Web.Caching.Cache.NoSlidingExpiration);
       }
    }
}
