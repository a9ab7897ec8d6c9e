/*
 * Records one page visit per request when visitor logging is enabled in config. It reads the
 * account, language, IP, referrer and page, then passes a WebVisitor to the data provider's
 * logger. A per-account cookie carries the log ID and visit date across requests. When the cookie
 * is missing or from another day, the ID is cleared and a fresh cookie is written that expires
 * early the next day.
 */
using System;
using System.Web;

namespace Spaces.HttpHandler
{
    public class WebCountHandler : IHttpHandler
    {
        const string VCOOKIES = "I_favourite_sta_Cookies";

        #region IHttpHandler Members

        public bool IsReusable
        {
            get
            {
                // Returning false makes ASP.NET create a new handler for each request.
                return false;
            }
        }

        public void ProcessRequest(HttpContext context)
        {
            // When logging is disabled, no log row is written and no cookie is touched.
            if (!Config.GetConfig().EnableVisitorLog)
                return;
            
            string account= Utils.SqlInput(SpacesContext.Current.Account);
            string lang = context.Request.ServerVariables["HTTP_ACCEPT_LANGUAGE"];
            string ip = context.Request.UserHostAddress;
            string reffer = context.Request.QueryString["ref"];
            string curPage = context.Request.QueryString["Page"];
            DateTime now = DateTime.Now;
            int detailid = 0;
            if (string.IsNullOrEmpty(reffer)) { reffer = string.Empty; }
            //从cookie中读取访问信息
            string dateVisited = null;
            // The account is appended to the cookie name, so each account keeps its own visit
            // cookie.
            HttpCookie cookie = context.Request.Cookies[VCOOKIES + account];
            if (cookie != null)
            {
                // A missing or non-numeric SiteLogID leaves detailid at 0.
                int.TryParse(cookie["SiteLogID"], out detailid);
                dateVisited = cookie["DateVisited"];
            }           
            WebVisitor visitor = new WebVisitor(account, lang, curPage, reffer, ip, detailid);
            //cookie中未保存访问信息或者访问日期与当前日期不同
            if (string.IsNullOrEmpty(dateVisited) || dateVisited != visitor.DateVisited)
            {
                visitor.DetailID = 0;
                context.Response.Cookies.Remove(VCOOKIES + account);
            }


            int sid = SpacesDataProvider.Instance().Spaces_VistorLogger(visitor);
            // This is true when the cookie held no valid ID or was cleared above for a new day.
            if (visitor.DetailID < 1)
            {
                //将访问信息保存到Cookie
                HttpCookie newVCookie = new HttpCookie(VCOOKIES + account);
                newVCookie.Domain =Utils.GetCurrentDomain();
                // Adding 24 minus the current hour keeps the minutes. For example, at 15:40 it
                // adds 9 hours, giving 00:40 the next day.
                newVCookie.Expires = now.AddHours(24 - now.Hour);
                newVCookie["SiteLogID"] = sid.ToString();
                newVCookie["DateVisited"] = visitor.DateVisited;
                context.Response.SetCookie(newVCookie);
            }
        }

        #endregion
    }
}
