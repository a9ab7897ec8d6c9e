using System.Text;
using System.Web;

namespace Spaces.Syndication
{
    /// <summary>
    /// Serves a feed: takes it from the cache under CacheKey(), or builds it with BuildFeed() and
    /// hands it to Cache(). A request whose If-None-Match or If-Modified-Since matches the feed
    /// gets 304 with no body.
    /// </summary>
    public abstract class BaseSyndicationHandler : IHttpHandler
    {
        private HttpContext context;

        protected BaseSyndicationHandler()
        {
        }

        protected HttpContext Context
        {
            get { return context; }
        }

        public bool IsReusable
        {
            get { return false; }
        }

        protected abstract CachedFeed BuildFeed();

        protected abstract string CacheKey();

        protected abstract void Cache(CachedFeed feed);

        public void ProcessRequest(HttpContext context)
        {
            this.context = context;
            CachedFeed feed = context.Cache[CacheKey()] as CachedFeed;
            if (feed == null)
            {
                feed = BuildFeed();
                Cache(feed);
            }

            HttpResponse response = context.Response;
            if (feed.IsCacheOK(context.Request.Headers["If-None-Match"], context.Request.Headers["If-Modified-Since"]))
            {
                response.StatusCode = 304;
                response.SuppressContent = true;
                return;
            }

            response.ContentEncoding = Encoding.UTF8;
            response.ContentType = "text/xml";
            response.Cache.SetCacheability(HttpCacheability.Public);
            response.Cache.SetLastModified(feed.LastModified);
            response.Cache.SetETag(feed.Etag);
            response.Write(feed.Xml);
        }
    }
}
