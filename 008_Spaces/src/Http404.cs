/*
 * Turns a not-found request into a redirect. It takes the part of the raw URL after its first ';',
 * points it at that folder's default.aspx, and reduces the result to a local path before
 * redirecting.
 */
using System;
using System.Web;

namespace Spaces
{
	public class Http404 : System.Web.IHttpHandler
	{
		public Http404()
		{
		}

        public void ProcessRequest(HttpContext context)
		{
			string rawUrl=context.Request.RawUrl.ToLower();
            // n is the first ';' and everything before it is dropped (-1 means take from the
            // start); m is the last '/'. m must lie after n, or Substring gets a negative length
            // and throws.
            int n = rawUrl.IndexOf(';');
            int m = rawUrl.LastIndexOf('/');
            string newurl=string.Empty;

            string last = rawUrl.Substring(m, rawUrl.Length - m);

            if (last.IndexOf('.') != -1)
            {
                newurl = rawUrl.Substring(n + 1, m - n - 1) + "/default.aspx";
            }
            else
            {
                newurl = rawUrl.Substring(n + 1, m - n - 1) + last + "/default.aspx";
            }

            newurl = ToLocalUrl(newurl, context);

            context.Response.Redirect(newurl);
            context.Response.Write("新路径:" + HttpUtility.HtmlEncode(newurl));
            context.Response.Write("<BR>");
			context.Response.Write("原路径:"+HttpUtility.HtmlEncode(context.Request.RawUrl) );
			context.Response.Write("<BR>");
            context.Response.Write("后面的路径:"+HttpUtility.HtmlEncode(last));
			context.Response.Write("<BR>");
			context.Response.Write("错误页："+HttpUtility.HtmlEncode(context.Request.QueryString["aspxerrorpath"]));
			context.Response.Write("<BR>");
			context.Response.Write("程序路径："+HttpUtility.HtmlEncode(context.Request.ApplicationPath));
			context.Response.Write("<BR>");
		}

        private static string ToLocalUrl(string url, HttpContext context)
        {
            Uri target;
            if (Uri.TryCreate(url, UriKind.Absolute, out target))
            {
                if ((target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps)
                    && string.Equals(target.Host, context.Request.Url.Host, StringComparison.OrdinalIgnoreCase))
                    return url;
                url = target.PathAndQuery;
            }

            if (url.StartsWith("/") || url.StartsWith("\\"))
                url = "/" + url.TrimStart('/', '\\');

            return url;
        }

		public bool IsReusable
		{
			get
			{
				return false;
			}
		}
	}
}
