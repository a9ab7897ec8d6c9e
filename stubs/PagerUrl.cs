// A small replacement, written from its callers, of the maker's library that can't be had
// (namespace Wellalix): the page URLs of AspNetPager.
namespace Wellalix
{
    using System;
    using System.Web;

    /// <summary>
    /// Page URLs from a pattern such as SiteUrls.BlogPage(account, -9999): the callers put -9999
    /// where the page number goes. The rewritten URL hands the number on as the query value "page".
    /// </summary>
    public static class PagerUrl
    {
        public const string PageToken = "-9999";
        private const string PageKey = "page";

        public static string Format(string pattern, int pageIndex)
        {
            return pattern.Replace(PageToken, pageIndex.ToString());
        }

        /// <summary>
        /// The page index the request asks for, 1 when it names none.
        /// </summary>
        public static int RequestPageIndex(HttpContext context)
        {
            if (context == null)
                return 1;
            int index;
            if (!int.TryParse(context.Request.QueryString[PageKey], out index) || index < 1)
                return 1;
            return index;
        }
    }
}
