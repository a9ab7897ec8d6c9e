/*
 * Rewrites request paths and attaches a SpacesContext built with ContextType.Wap to each request.
 * Init hooks BeginRequest. The handler asks RewriteUrl for a path from the site's rewrite rules
 * and calls RewritePath only on a match. It then stores the context in HttpContext.Items under
 * "SpacesContext".
 */
using System;
using System.Text;
using System.Web;
using Spaces.Core;
using System.Collections;

namespace Spaces
{
    public class WapHttpModule : IHttpModule
    {
        public void Init(HttpApplication application)
        {
            application.BeginRequest += new EventHandler(application_BeginRequest);
        }

        void application_BeginRequest(object sender, EventArgs e)
        {
            HttpApplication app = (HttpApplication)sender;
            HttpContext context = app.Context;


            if (app == null || context == null)
                return;
            string newUrl = "";
            string path = context.Request.Path;
            string queryString = context.Request.Url.Query;
            bool rewrited=false;
            rewrited = RewriteUrl(path, queryString, out newUrl);

            if (rewrited && newUrl != null)
                context.RewritePath(newUrl); 

            SpacesContext spacesContext = new SpacesContext(ContextType.Wap);
            context.Items.Add("SpacesContext", spacesContext);


        }

        /// <summary>
        /// Rules are tried in list order, and the first whose IsMatch accepts the path wins. With
        /// two matching rules, only the earlier one's Convert runs, and it receives the query
        /// string separately.
        /// </summary>
        public static bool RewriteUrl(string path, string queryString, out string newPath)
        {
            SiteUrls Urls = Globals.GetSiteUrls();
            ArrayList ReWrittenUrls = Urls.ReWrittenUrls;
            if (ReWrittenUrls.Count > 0)
            {
                foreach (ReWrittenUrl ReWrittenUrl in ReWrittenUrls)
                {
                    if (ReWrittenUrl.IsMatch(path))
                    {
                        newPath = ReWrittenUrl.Convert(path, queryString);
                        return true;
                    }

                    
                }
            }

            // An out parameter must be assigned on every path, so a miss returns null together
            // with false.
            newPath = null;
            return false;
        }

        public void Dispose()
        {
        }
    }
}
