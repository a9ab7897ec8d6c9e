using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Caching;
using Spaces.Club;

namespace Spaces
{
    /// <summary>
    /// The site's cache, kept in HttpRuntime.Cache under the raw keys, so code that reads
    /// Context.Cache with the same key sees the same entries. Expiry times are given in units that
    /// the cache factor scales: with the default factor 5 one unit is five seconds, so HourFactor
    /// units make an hour.
    /// </summary>
    public static class IFCache
    {
        public const int HourFactor = 720;
        public const int MinuteFactor = 12;

        private static int factor = 5;
        private static readonly Cache cache = HttpRuntime.Cache;

        public enum Priority
        {
            Low = 1,
            Normal = 3,
        }

        /// <summary>
        /// Cache keys that more than one class reads or removes.
        /// </summary>
        public static class KeyWords
        {
            public const string DomainKey = "Spaces_Domains";
            public const string ModulesKey = "Spaces_Modules";
            public const string PermissionsKey = "Spaces_Permissions";
            public const string RolesKey = "Spaces_Roles";
            public const string SiteSettingsKey = "Spaces_SiteSettings";
            public const string SiteUrlsKey = "Spaces_SiteUrls";
            public const string TemplatesKey = "Spaces_Templates";
            public const string UserGroupsKey = "Spaces_UserGroups";
            // The per-post entity cache that the providers and Blogs share.
            public const string WeblogListKey = "BlogTopicsCacheKey";

            public static string ClubKey(int clubID)
            {
                return string.Format("Spaces_Club_{0}", clubID);
            }

            public static string ClubForumsKey(int clubID)
            {
                return string.Format("Spaces_ClubForums_{0}", clubID);
            }

            public static string ClubMembers(int clubID, ClubMemberType type)
            {
                return string.Format("Spaces_ClubMembers_{0}_{1}", clubID, type);
            }

            public static string ForumTagsKey(int clubID, int forumID, int count)
            {
                return string.Format("Spaces_ForumTags_{0}_{1}_{2}", clubID, forumID, count);
            }

            public static string GetSpacesModulesKey(string language)
            {
                return string.Format("{0}_{1}", ModulesKey, language);
            }

            public static string GetThemesKey(string language)
            {
                return string.Format("Spaces_Themes_{0}", language);
            }

            public static string RelationsToTagKey(string tag, TagType type, int count)
            {
                return string.Format("Spaces_RelTags_{0}_{1}_{2}", type, count, tag);
            }

            public static string UserConfigKey(string account)
            {
                return string.Format("Spaces_UserConfig_{0}", account == null ? null : account.ToLower());
            }

            public static string UserRolesKey(string account)
            {
                return string.Format("Spaces_UserRoles_{0}", account == null ? null : account.ToLower());
            }

            public static string VisitorListKey(string account, int count)
            {
                return string.Format("Spaces_Visitors_{0}_{1}", account, count);
            }

            /// <summary>
            /// Prefix of every cached page of an account's post list; the trailing ":" keeps
            /// "tom" from matching "tommy".
            /// </summary>
            public static string WeblogPaged(string account)
            {
                return string.Format("Spaces_WeblogPaged_{0}:", account);
            }
        }

        public static void ReSetFactor(int cacheFactor)
        {
            factor = cacheFactor;
        }

        public static object Get(string key)
        {
            return cache[key];
        }

        public static void Insert(string key, object obj)
        {
            Insert(key, obj, null, MinuteFactor, Priority.Normal);
        }

        public static void Insert(string key, object obj, int units)
        {
            Insert(key, obj, null, units, Priority.Normal);
        }

        public static void Insert(string key, object obj, Priority priority)
        {
            Insert(key, obj, null, MinuteFactor, priority);
        }

        /// <summary>
        /// A null value is not cached (the cache refuses it), so the next read goes back to the
        /// source.
        /// </summary>
        public static void Insert(string key, object obj, CacheDependency dep, int units, Priority priority)
        {
            if (obj == null) return;
            cache.Insert(key, obj, dep, DateTime.Now.AddSeconds(factor * units),
                Cache.NoSlidingExpiration, (CacheItemPriority)priority, null);
        }

        /// <summary>
        /// Keeps the entry until it is removed, the memory is needed, or the dependency changes.
        /// </summary>
        public static void Max(string key, object obj)
        {
            Max(key, obj, null);
        }

        public static void Max(string key, object obj, CacheDependency dep)
        {
            if (obj == null) return;
            cache.Insert(key, obj, dep, Cache.NoAbsoluteExpiration, Cache.NoSlidingExpiration,
                CacheItemPriority.AboveNormal, null);
        }

        public static void Remove(string key)
        {
            cache.Remove(key);
        }

        public static void RemoveByPrefix(string prefix)
        {
            List<string> keys = new List<string>();
            foreach (DictionaryEntry entry in cache)
            {
                string key = (string)entry.Key;
                if (key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    keys.Add(key);
            }
            foreach (string key in keys)
                cache.Remove(key);
        }
    }
}
