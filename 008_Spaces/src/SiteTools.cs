/*
 * Site-wide helpers for tags, ratings, site status, recent users and disallowed-word checks. Most
 * members pass straight through to SpacesDataProvider.Instance(). Per-account tag lists are cached
 * in HttpRuntime.Cache for three hours. Disallowed-word lists are cached per CheckType through
 * IFCache, and ClearCacheDisallowedWords removes the same key string from HttpRuntime.Cache. The
 * Is...Disallowed checks use every stored word as a case-insensitive regular expression and return
 * true on the first match.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;
using System.Collections.Generic;
using Spaces.Configuration;
using Spaces.Common;
using Maticsoft.Utility;

namespace Spaces {
    /// <summary>
    /// 首页统计区相关函数
    /// </summary>
    public static class SiteTools {

        #region 标签相关存贮过程

        /// <summary>
        /// The three placeholders are account, tag type and count. Account * with count 10 gives
        /// i_fav_*_&lt;type&gt;_10, so each count is cached under its own key.
        /// </summary>
        private const string userTagKey = "i_fav_{0}_{1}_{2}";
        /// <summary>
        /// 排序热门标签
        /// </summary>
        /// <returns></returns>
        public static List<TagItem> GetTagTop(TagType type, int blogID, int count) {
            return SpacesDataProvider.Instance().GetTagTop(type, blogID, count);
        }

        /// <summary>
        /// 评分
        /// </summary>
        /// <param name="type">评分类型（‘Album’/‘Diary’）</param>
        /// <param name="entityID">相册或日志编号</param>
        /// <param name="account">评分用户Account</param>
        /// <param name="rank">评分数</param>
        /// <returns></returns>
        public static int Ranting(TagType type, int entityID, string account, int rank) {
            // Returns the provider's integer result unchanged.
            return SpacesDataProvider.Instance().Spaces_Rating(type, entityID, account, rank);
        }
        /// <summary>
        /// 排序热门标签
        /// </summary>
        /// <returns></returns>
        public static List<TagItem> GetTagTop(string Account, TagType type, int count) {
            string key = string.Format(userTagKey, Account, type, count);
            // A cached list is returned as is. On a miss, the provider's list is stored with an
            // absolute expiry three hours ahead and no sliding expiration.
            List<TagItem> list = HttpRuntime.Cache[key] as List<TagItem>;
            if (list != null) return list;
            list = SpacesDataProvider.Instance().GetTagTop(Account, type, count);
            HttpRuntime.Cache.Insert(key, list, null, DateTime.Now.AddHours(3), TimeSpan.Zero);
            return list;
        }

        /// <summary>
        /// 排序热门标签
        /// </summary>
        /// <returns></returns>
        public static List<TagItem> GetTagTop(TagType type, int count) {
            // Uses * as the account, so the site-wide list follows the same key scheme and is
            // cleared with ClearCacheTags("*", type, count).
            return GetTagTop("*", type, count);
        }

        /// <summary>
        /// 清除用户标签缓冲
        /// </summary>
        /// <param name="Account"></param>
        /// <param name="type"></param>
        /// <param name="count"></param>
        public static void ClearCacheTags(string Account, TagType type, int count) {
            // Only the entry for exactly this account, type and count is removed. Lists cached
            // with other counts stay until their three hours run out.
            string key = string.Format(userTagKey, Account, type, count);
            HttpRuntime.Cache.Remove(key);
        }

        #endregion

        /// <summary>
        /// 读取空间状态
        /// </summary>
        /// <returns></returns>
        public static SiteStatus GetSiteStatus() {
            return SpacesDataProvider.Instance().GetSiteStatus();
        }

        /// <summary>
        /// 呈现最近的用户，加分页功能
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public static List<User> GetUserPaged(PagedUser p, out int totalRecords) {
            return SpacesDataProvider.Instance().GetUserPaged(p, out totalRecords);
        }


        #region 自定义违禁词检查函数

        private const string disallowKey = "spaces_disallowKey_{0}";
        /// <summary>
        /// 清除相关词汇
        /// </summary>
        /// <param name="chk"></param>
        /// <returns></returns>
        public static void ClearCacheDisallowedWords(CheckType chk) {
            string key = string.Format(disallowKey, chk);
            HttpRuntime.Cache.Remove(key);
        }
         /// <summary>
        /// 读取系统默认禁止词汇
        /// </summary>
        /// <param name="chk"></param>
        /// <returns></returns>
        public static List<string> GetDisallowedWords(CheckType chk) {
            // One list per CheckType, keyed by the enum name: CheckType.Title gives
            // spaces_disallowKey_Title.
            string key = string.Format(disallowKey, chk);
            List<string> data = IFCache.Get(key) as List<string>;
            if (data != null)
                return data;
            // A provider failure yields an empty list that is not cached, so the next call reads
            // the provider again.
            try {
                data = SpacesDataProvider.Instance().GetDisallowedWords(chk);
            }
            catch {
                return new List<string>();
            }
            IFCache.Max(key, data);
            return data;
        }


        /// <summary>
        /// 检测登录账户名中是否包含违禁词汇
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public static bool IsLoginDisallowed(string account) {

            // Username patterns are checked first, so a name blocked for registration is also
            // refused at login. LoginAccount patterns are tried only if none of them match.
            if (AccountDisallowed(account)) return true;

            List<string> action = GetDisallowedWords(CheckType.LoginAccount);
            for (int i = 0; i < action.Count; i++) {
                // Each word is used as a regex pattern, so characters such as . and * keep their
                // regex meaning. A match anywhere counts, so the word abc blocks xabcx. An empty
                // list returns false.
                if (Regex.IsMatch(account, action[i],
                    RegexOptions.IgnoreCase | RegexOptions.Compiled)) return true;
            }

            return false;
        }

        /// <summary>
        /// 检测注册信息中是否包含违禁词汇
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public static bool IsRegisterDisallowed(string account) {
            // As at login, the Username patterns are checked before the Register list.
            if (AccountDisallowed(account)) return true;

            List<string> action = GetDisallowedWords(CheckType.Register);
            for (int i = 0; i < action.Count; i++) {
                if (Regex.IsMatch(account, action[i],
                    RegexOptions.IgnoreCase | RegexOptions.Compiled)) return true;
            }

            return false;
        }

        /// <summary>
        /// 检测注册用户名中是否包含违禁词汇
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public static bool AccountDisallowed(string account) {
            List<string> action = GetDisallowedWords(CheckType.Username);
            for (int i = 0; i < action.Count; i++) {
                if (Regex.IsMatch(account, action[i],
                    RegexOptions.IgnoreCase | RegexOptions.Compiled)) return true;
            }

            return false;
        }

        /// <summary>
        /// 检测用户IP是否包含违禁词汇
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <returns></returns>
        public static bool IsIPDisallowed(string ipAddress) {
            // The address text is matched with regex rules, so a word like 1.2 also matches 1x2,
            // because . matches any character.
            List<string> action = GetDisallowedWords(CheckType.IPAddress);
            for (int i = 0; i < action.Count; i++) {
                if (Regex.IsMatch(ipAddress, action[i],
                    RegexOptions.IgnoreCase | RegexOptions.Compiled)) return true;
            }

            return false;
        }

        /// <summary>
        /// 检测昵称中是否包含违禁词汇
        /// </summary>
        /// <param name="nickName"></param>
        /// <returns></returns>
        public static bool IsNickNameDisallowed(string nickName) {
            List<string> action = GetDisallowedWords(CheckType.NickName);
            for (int i = 0; i < action.Count; i++) {
                if (Regex.IsMatch(nickName, action[i],
                    RegexOptions.IgnoreCase | RegexOptions.Compiled)) return true;
            }

            return false;
        }

        /// <summary>
        /// 检测标题中是否包含违禁词汇
        /// </summary>
        /// <param name="title"></param>
        /// <returns></returns>
        public static bool IsTitleDisallowed(string title) {
            List<string> action = GetDisallowedWords(CheckType.Title);
            for (int i = 0; i < action.Count; i++) {
                if (Regex.IsMatch(title, action[i],
                    RegexOptions.IgnoreCase | RegexOptions.Compiled)) return true;
            }

            return false;
        }

        public static List<string> GetBadwords() {
            // Returns the Content word list itself rather than testing any text, so matching is
            // left to callers.
            return GetDisallowedWords(CheckType.Content);
        }
        #endregion
    }
}
