/*
 * Static helpers shared by web pages. They resolve the current UI language, build
 * application-relative paths for themes, scripts and language files, and load page templates
 * through the ASP.NET cache. They also fetch site-wide objects from IFCache, such as site URLs,
 * domains, modules, themes, user groups and site settings, creating or loading them when the cache
 * has no entry. Many members read HttpContext.Current and so need a current HTTP request. Language
 * feeds Text, Messages, GetModules, GetThemes, ScriptPath and GetSkinJsPath, and ApplicationPath
 * prefixes the paths built here.
 */
using System.Web;
using System.Web.UI;
using System.Web.Caching;
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.Security;
using Spaces.Configuration;
using LanguagePack;

namespace Spaces
{
    public class Globals
    {
        public static bool IsNullorEmpty(string text)
        {
            // Whitespace-only text counts as empty, unlike string.IsNullOrEmpty, so "   " returns
            // true.
            return (text == null || (text.Trim() == String.Empty));
        }

        /// <summary>
        /// 模板重载
        /// </summary>
        /// <param name="virtualPathToTemplate"></param>
        /// <param name="templateKey"></param>
        /// <param name="page"></param>
        /// <returns></returns>
        public static ITemplate LoadSkinnedTemplate(string virtualPathToTemplate, string templateKey, Page page)
        {
            // Loads the template with page.LoadTemplate and inserts it into HttpRuntime.Cache
            // under templateKey. The entry has a file dependency on the mapped template path, so
            // it is dropped when that file changes. A FileNotFoundException is itself cached under
            // the key and null is returned. An HttpException with the ErrorCode tested below
            // caches a new FileNotFoundException and returns null; any other HttpException is
            // rethrown.
            ITemplate template;
            CacheDependency dependency;
            Cache cache = HttpRuntime.Cache;



            if (cache[templateKey] == null || cache[templateKey] != typeof(FileNotFoundException))
            {
                try
                {
                    dependency = new CacheDependency(page.Server.MapPath(virtualPathToTemplate));
                    template = page.LoadTemplate(virtualPathToTemplate);
                    cache.Insert(templateKey, template, dependency);
                }
                catch (FileNotFoundException ex)
                {
                    cache.Insert(templateKey, ex);
                    return null;
                }
                catch (HttpException errorEx)
                {
                    if (errorEx.ErrorCode == -2147467259)
                        cache.Insert(templateKey, new FileNotFoundException("模板文件不存在！ "));
                    else throw errorEx;
                    return null;
                }
            }
            else
            {
                return null;
            }
            // The result is read back from the cache rather than from the local variable. Any
            // entry that is not an ITemplate yields null through as.
            return cache[templateKey] as ITemplate;
        }





        public static Text Text
        {
            get
            {
                // Resources are looked up on every access, using whatever Language resolves to at
                // that moment; nothing is stored here.
                return Resources.GetText(Language);
            }
        }



        public static string LanguageFilePath
        {
            get
            {
                return string.Format("{0}/Languages", ApplicationPath);
            }
        }

        public static string SystemFilePath
        {
            get
            {
                return string.Format("{0}/SystemFiles", ApplicationPath);
            }
        }
        public static Messages Messages
        {
            get
            {
                return Resources.GetMessages(Language);
            }
        }

        public static SiteUrls GetSiteUrls()
        {
            // When the cache has no entry, a new SiteUrls is returned but not stored, unlike in
            // GetDomains.
            SiteUrls su = IFCache.Get(IFCache.KeyWords.SiteUrlsKey) as SiteUrls;
            if (su == null)
            {
                su = new SiteUrls();
            }
            return su;
        }

        public static WapSiteUrls GetWapSiteUrls()
        {
            // Uses the SiteUrls key with forWap appended, so the two URL sets never share an
            // entry. As in GetSiteUrls, a newly created object is not stored.
            WapSiteUrls su = IFCache.Get(IFCache.KeyWords.SiteUrlsKey + "forWap") as WapSiteUrls;
            if (su == null)
            {
                su = new WapSiteUrls();
            }
            return su;
        }


        public static DomainForUser GetDomains()
        {
            string key = IFCache.KeyWords.DomainKey;
            DomainForUser domains = IFCache.Get(key) as DomainForUser;
            if (domains == null)
            {
                domains = new DomainForUser();
                IFCache.Max(key, domains);
            }
            return domains;

        }
        /// <summary>
        /// Kept in a static field, separate from the cached instance that GetDomains returns. It is
        /// created on the first read of Domains and reused afterwards.
        /// </summary>
        private static DomainForUser _Domains = null;
        public static DomainForUser Domains
        {
            get
            {
                if (_Domains == null)
                {
                    _Domains = new DomainForUser();
                }
                return _Domains;
            }
        }

        public static Modules GetModules()
        {
            string lang = Language;
            // The key includes the language, so each language has its own cache entry. A new
            // Modules(lang) built on a miss is not stored here.
            string key = IFCache.KeyWords.GetSpacesModulesKey(lang);
            Modules modules = IFCache.Get(key) as Modules;
            if (modules == null)
            {
                modules = new Modules(lang);
            }
            return modules;
        }

        public static Themes GetThemes()
        {
            string lang = Language;
            // As with GetModules, each language has its own key, and a Themes object built on a
            // miss is not stored.
            string key = IFCache.KeyWords.GetThemesKey(lang);
            Themes themes = IFCache.Get(key) as Themes;
            if (themes == null)
            {
                themes = new Themes(lang);
            }
            return themes;
        }

        

        public static string Language
        {
            // The sources are checked in this order: an explicit language on the context, then the
            // account's UserConfig when an account is set and that config exists, then the club's
            // language when ClubID is positive. After that, anonymous visitors get the configured
            // default, otherwise the session user's config is used, and finally the configured
            // default. An account whose UserConfig is null falls through to the club check.
            get
            {
                SpacesContext sc = SpacesContext.Current;
                if (!string.IsNullOrEmpty(sc.Language)) return sc.Language;
                if (!string.IsNullOrEmpty(sc.Account))
                {
                    if (sc.UserConfig != null)
                        return sc.UserConfig.Language;
                }

                if (sc.ClubID > 0)
                {
                    return sc.ClubInfo.Language;
                }
                if (SpacesContext.Current.Context.User.Identity.IsAuthenticated == false)
                {
                    return Config.GetConfig().DefaultLanguage;
                }
                UserConfig config = Users.GetUserConfigBySession();
                if (config != null) return config.Language;

                return Config.GetConfig().DefaultLanguage;
            }
        }

        public static string ScriptPath
        {
            get
            {
                // Example: with ApplicationPath /app and Language en, this gives
                // /app/Languages/en/js.
                return string.Format("{0}/Languages/{1}/js", ApplicationPath, Language);
            }
        }

        public static string PhysicalPath
        {
            get
            {
                return System.Web.HttpContext.Current.Server.MapPath(HttpContext.Current.Request.ApplicationPath);
            }
        }


        public static string ApplicationPath
        {
            get
            {
                // The root application gives an empty string instead of "/", so paths built as
                // ApplicationPath + "/themes" avoid a double slash. That gives /themes at the root
                // and /app/themes under /app.
                string applicationPath = HttpContext.Current.Request.ApplicationPath;
                if (applicationPath == "/")
                {
                    return string.Empty;
                }
                else
                {
                    return applicationPath;
                }
            }
        }

        public static string PlugsPath
        {
            get
            {
                return HttpContext.Current.Server.MapPath(string.Format("{0}/plugs", ApplicationPath));
            }
        }

        public static string FullyQualifiedUrl
        {
            get
            {
                string url = SpacesContext.Current.Domain + "/" + ApplicationPath;
                url = string.Format("http://{0}", Utils.Replace(url, "(/)+", "/"));
                if (!url.EndsWith("/")) url += "/";
                return url;
            }
        }

        public static string HtmlEncode(string text)
        {
            return HttpContext.Current.Server.HtmlEncode(text);
        }

        public static string HtmlDecode(string text)
        {
            return HttpContext.Current.Server.HtmlDecode(text);
        }

        public static string Skin
        {
            get
            {
                return "default";
            }
        }

        

        public static string GetClubSkinPath()
        {
            try
            {
                // Inside a club (ClubID above 0), the club theme is used with surrounding spaces
                // trimmed; otherwise the personal skin path is used. An exception while reading
                // the club theme returns the default club theme path.
                if (SpacesContext.Current.ClubID > 0) return string.Format("{0}/Club/themes/{1}", ApplicationPath, SpacesContext.Current.ClubInfo.Theme.Trim());
                return GetSkinPath();
            }
            catch 
            {
                return string.Format("{0}/Club/themes/default", ApplicationPath);
            }

        }

		

		public static string GetSkinPath()
		{
			try
			{
				// Uses the viewed account's theme when an account is on the context, otherwise the
				// session user's theme. Any exception falls back to themes/default, for example
				// when no session user config is found.
				if (!string.IsNullOrEmpty(SpacesContext.Current.Account)) return string.Format("{0}/themes/{1}", ApplicationPath, SpacesContext.Current.UserConfig.Theme);

				return string.Format("{0}/themes/{1}", ApplicationPath, Users.GetUserConfigBySession().Theme);
			}
			catch
			{
				return string.Format("{0}/themes/default", ApplicationPath);
			}
		}

		public static string GetStylePath(string theme, string skin)
		{
			string path = string.Empty;
			// The theme is matched case-insensitively but inserted as given. Only msn and if2007
			// have a layout; any other theme gives an empty string. With an empty ApplicationPath,
			// theme msn and skin blue give /themes/msn/style/blue/blue.css, while if2007 gives
			// /themes/if2007/style/blue/color.css.
			switch (theme.ToLower())
			{
				case "msn":
					path = string.Format("{0}/themes/{1}/style/{2}/{2}.css", Globals.ApplicationPath, theme, skin);
					break;
				case "if2007":
					path = string.Format("{0}/themes/{1}/style/{2}/color.css", Globals.ApplicationPath, theme, skin);
					break;
			}
			return path;
		}


		public static string GetSkinJsPath(string theme)
        {

            string lang=Language;

            string path = string.Format("{0}/{1}/js/{2}_skins.js",LanguageFilePath, lang, theme);
            // The default language's file is returned without checking the disk. For any other
            // language, if its file is missing, the default language's path is returned instead,
            // and that path is not checked either.
            if (lang == Config.GetConfig().DefaultLanguage)
            {
                return path;
            }
            string filepath = SpacesContext.Current.Context.Server.MapPath(path);

            if (!File.Exists(filepath))
            {
                path = string.Format("{0}/{1}/js/{2}_skins.js", LanguageFilePath,Config.GetConfig().DefaultLanguage, theme);
            }
            return path;



        }


        public static List<UserGroup> GetUserGroups()
        {
            string key=IFCache.KeyWords.UserGroupsKey;
            List<UserGroup> groups = IFCache.Get(key) as List<UserGroup>;
            if (groups == null)
            {
                // On a miss the list is loaded from the provider and inserted with 10 * 60 as the
                // duration argument.
                groups = SpacesDataProvider.Instance().GetUserGroups();
                IFCache.Insert(key, groups, 10 * 60);
            }
            return groups;
        }

        public static UserGroup GetDefaultGroup()
        {
            List<UserGroup> groups = GetUserGroups();
            // Returns the first group flagged DefaultGroup in list order, or null when no group is
            // flagged.
            foreach (UserGroup group in groups)
            {
                if (group.DefaultGroup) return group;
            }
            return null;
        }

        public static SiteSettings GetSiteSettings()
        {
            string key = IFCache.KeyWords.SiteSettingsKey;
            SiteSettings settings = IFCache.Get(key) as SiteSettings;
            // Unlike the URL helpers, a newly loaded SiteSettings is stored back with IFCache.Max
            // so that later calls find it.
            if (settings == null)
            {
                settings = SiteSettings.GetSiteSettings();
                IFCache.Max(key, settings);
            }
            return settings;
        }

        
    }
}
