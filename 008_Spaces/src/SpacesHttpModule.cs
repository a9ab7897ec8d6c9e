/*
 * Turns each incoming URL into its internal page path and builds the SpacesContext for the
 * request. On BeginRequest the host name is mapped to a user or a club ID, and the site's rewrite
 * rules are tried against the path; when the host names a user, the path is prefixed with that
 * user name. The rewrite is then cancelled for the default page, login pages and admin URLs before
 * the path is changed, and a SpacesContext holding the domain findings is stored in
 * HttpContext.Items. Init also starts the shared job timer.
 */
using System;
using System.Collections;
using System.Text;
using System.Web;
using System.Web.Security;
using Spaces;
using System.Text.RegularExpressions;
using System.IO;
using System.Data.SqlClient;
using System.Web.Caching;

using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Spaces
{
	public class SpacesHttpModule :IHttpModule
	{
		#region IHttpModule 成员

		// runs the jobs of the site (CacheJob: drops the expired entries of the post cache) every
		// five minutes, one timer for all the application instances
		private static System.Threading.Timer jobTimer;

		public void Init(HttpApplication application)
		{
			application.BeginRequest += new EventHandler(application_BeginRequest);
			// The lock makes the null check and the creation a single step, so concurrent Init
			// calls cannot each start a timer.
			lock (typeof(SpacesHttpModule))
			{
				if (jobTimer == null)
					jobTimer = new System.Threading.Timer(delegate { new CacheJob().Execute(); }, null, 300000, 300000);
			}
		}

		private void  application_EndRequest(object sender, EventArgs e)
		{
			HttpContext context = ((HttpApplication)sender).Context;
			string DomainFix = Utils.GetCurrentDomain();
			HttpCookie authcookie = context.Response.Cookies[FormsAuthentication.FormsCookieName];
			if (authcookie != null)
			{
				authcookie.Domain = DomainFix;
			}
		}

		private void application_Error(object sender, EventArgs e)
		{
			HttpApplication app = (HttpApplication)sender;
			HttpContext context = app.Context;
			Exception ex = context.Server.GetLastError();
			string errorText = ex.ToString();
			string message = "Url " + context.Request.Path + " Error: " + errorText;

			Utils.WriteLog("D:\\test\\test.txt", errorText + "\n");
			SpacesContext.Current.Context.Response.Write(message);
		}

		private void application_BeginRequest(object sender, EventArgs e)
		{
			HttpApplication app = (HttpApplication)sender;
			HttpContext context = app.Context;
			if (app == null || context == null)
				return; 
			
			string newPath = null;
			string path = context.Request.Path;
			string queryString = context.Request.Url.Query;
			
			bool rewrited = false;
			
			#region 多域名支持
			string domain = context.Request.Url.Host;
			string UserByDomain = Utils.DomainToUser(domain);
			int ClubIDByDomain = Utils.DomainToClubID(domain);
			bool isBound = false;
			
			bool isExactDomain = false; //是否完整绑定一个域名到指定频道

			string language = context.Request["l"];
			
			// A host listed in Globals.Domains is bound wholesale to one user, and the path gets
			// that user's prefix before matching. For example "/about.aspx" becomes
			// "/u1//about.aspx", then "/u1/about.aspx" once the double slash is collapsed.
			if (Globals.Domains.ContainsKey(domain))
			{
				UserByDomain = Globals.Domains[domain];
				if (!rewrited)
				{
					path = string.Format("/{0}/{1}", UserByDomain, path);
					path = path.Replace("//", "/");
					rewrited = RewriteUrl(path, queryString, out newPath);
				}

				isBound = true;
				isExactDomain = true;
			}
			else if (!chkFix(UserByDomain) && context.Request.ApplicationPath == "/")
			{
				rewrited = RewriteUrl(path, queryString, out newPath);
				if (!rewrited)
				{
					if (ClubIDByDomain < 1) //如果是三级域名绑定的二级目录
					{
						path = string.Format("/{0}/{1}", UserByDomain, path);
						path = path.Replace("//", "/");
						rewrited = RewriteUrl(path, queryString, out newPath);
					}
					else
					{
						// With a positive club ID the path keeps no user prefix; only double
						// slashes are collapsed before the retry.
						path = path.Replace("//", "/");
						rewrited = RewriteUrl(path, queryString, out newPath);
					}
				}
			}
			else
			{
				rewrited = RewriteUrl(path, queryString, out newPath);
			}
			
			
			// This check runs after rewriting so that it can veto the result. It tests the
			// possibly prefixed path, while the login and admin tests use the raw URL.
			if (checkSystemPage(context, path))
			{
				rewrited = false;
			}

			// newPath is null whenever RewriteUrl returned false, so the path changes only on a
			// real match that was not vetoed.
			if (rewrited && newPath != null)
				context.RewritePath(newPath);
			#endregion

			SpacesContext sc = new SpacesContext(ContextType.WebSite);
			sc.IsBoundDomain = isBound;
			if (language != null)
				sc.Language = language;
			// The user is stored only when it is not a reserved prefix, and the club only when its
			// ID is 1 or more.
			if (!chkFix(UserByDomain))
				sc.UserByDomain = UserByDomain;
			if (ClubIDByDomain >= 1)
				sc.ClubIDByDomain = ClubIDByDomain;
			
			// Items.Add throws if the key already exists, so this must run once per request.
			context.Items.Add("SpacesContext", sc);
		}

		/// <summary>
		/// True for the application's default page, for any raw URL ending in login.aspx and for
		/// any raw URL containing "/admin/", all compared in lower case.
		/// </summary>
		private bool checkSystemPage(HttpContext context, string path)
		{
			bool flag = false;
			string x = string.Format("{0}/default.aspx", context.Request.ApplicationPath).ToLower();
			string rawUrl = context.Request.RawUrl.ToLower();
			if (x == path.ToLower())
			{
				flag = true;
			}
			if (rawUrl.EndsWith("login.aspx"))
			{
				flag = true;
			}
			if (Regex.IsMatch(rawUrl, "/admin/"))
			{
				flag = true;
			}
			return flag;
		}
		
		/// <summary>
		/// True means the name is not treated as a user. Under the license check below it is always
		/// true. Otherwise it is true on an exact, case-sensitive match with one of the
		/// '|'-separated DomainFix entries: for DomainFix "www|bbs", "www" gives true and "u1"
		/// gives false.
		/// </summary>
		private bool chkFix(string fix)
		{
			if (Config.GetConfig().LicenseType < 1)//专业版
			{
				return true;
			}

			string sFix = Config.GetConfig().DomainFix;
			string[] ss = sFix.Split(new char[] { '|' });
			for (int i = 0; i < ss.Length; i++)
			{
				if (fix == ss[i])
					return true;
			}

			return false;
		}

		public void Dispose()
		{
		}

		#endregion

		private bool isRootPath(string path)
		{
			string[] root = new string[]{
				"login.aspx",
				"checkuser.aspx",
				"dllayoutsettings.aspx",
				"download.aspx",
				"help.aspx",
				"login.aspx",
				"logout.aspx",
				"message.aspx",
				"reg_step1.aspx",
				"reg_step2.aspx",
				"register.aspx",
				"rssproxy.aspx",
				"style.aspx",
				"tagtoplist.aspx"
			};

			foreach (string s in root)
			{
				if (path.ToLower().EndsWith(s))
				{
					return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// Rules are tried in list order and the first whose IsMatch accepts the path wins, so
		/// earlier rules take precedence. With no rules or no match, newPath is null and the result
		/// is false.
		/// </summary>
		public static bool RewriteUrl(string path, string queryString, out string newPath)
		{
			SiteUrls urls = Globals.GetSiteUrls();

			ArrayList al = urls.ReWrittenUrls;
			if (al.Count > 0)
			{
				foreach (ReWrittenUrl url in al)
				{
					if (url.IsMatch(path))
					{
						newPath = url.Convert(path, queryString);
						return true;
					}
				}
			}
			newPath = null;
			return false;
		}
	}
}
