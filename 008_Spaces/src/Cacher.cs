using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace Spaces
{
    /// <summary>
    /// Cached look-ups of lists that many pages show. Each one reads IFCache first and falls back
    /// to the data provider (or the disk) on a miss.
    /// </summary>
    public static class Cacher
    {
        /// <summary>
        /// How long an entry lives, in IFCache units: Short is a minute, High an hour.
        /// </summary>
        public enum CacheTime
        {
            Short = IFCache.MinuteFactor,
            High = IFCache.HourFactor,
        }

        private const string newFilesKey = "Spaces_NewFiles_{0}";
        private const string newLoginBlogsKey = "Spaces_NewLoginBlogs_{0}";
        private const string newUpdateBlogKey = "Spaces_NewUpdateBlog_{0}";
        private const string newBlogsKey = "Spaces_NewBlogs_{0}";
        private const string tagTopKey = "Spaces_TagTop_{0}_{1}";
        private const string userListKey = "Spaces_UserList_{0}";
        private const string userKey = "Spaces_User_{0}";
        private const string spaceSizeKey = "Spaces_SpaceSize_{0}";

        public static object Get(string key)
        {
            return IFCache.Get(key);
        }

        public static void CacherCache(string key, object obj, CacheTime time)
        {
            IFCache.Insert(key, obj, (int)time);
        }

        public static DataView GetNewFiles(int count)
        {
            string key = string.Format(newFilesKey, count);
            DataView dv = IFCache.Get(key) as DataView;
            if (dv == null)
            {
                dv = SpacesDataProvider.Instance().GetNewFiles(count);
                CacherCache(key, dv, CacheTime.Short);
            }
            return dv;
        }

        /// <summary>
        /// Spaces whose owners logged in last (BlogID, Account, Title).
        /// </summary>
        public static DataView GetNewLoginBlogs(int count)
        {
            string key = string.Format(newLoginBlogsKey, count);
            DataView dv = IFCache.Get(key) as DataView;
            if (dv == null)
            {
                dv = SpacesDataProvider.Instance().NewLoggedSpaces(count);
                CacherCache(key, dv, CacheTime.Short);
            }
            return dv;
        }

        /// <summary>
        /// Spaces ordered by their newest post (BlogID, Account, Title, Description).
        /// </summary>
        public static DataView GetNewUpdateBlog(int count)
        {
            string key = string.Format(newUpdateBlogKey, count);
            DataView dv = IFCache.Get(key) as DataView;
            if (dv == null)
            {
                dv = SpacesDataProvider.Instance().UpdatedSpaces(count);
                CacherCache(key, dv, CacheTime.Short);
            }
            return dv;
        }

        /// <summary>
        /// The newest spaces, one row per member (Account, Title, Created...), newest first: the
        /// first page of the members list that starts with any letter.
        /// </summary>
        public static DataView GetNewBlogs(int count)
        {
            string key = string.Format(newBlogsKey, count);
            DataView dv = IFCache.Get(key) as DataView;
            if (dv == null)
            {
                UserQuery query = new UserQuery();
                query.Letter = string.Empty;
                query.PageIndex = 1;
                query.PageSize = count;
                dv = Users.GetUsersByAlphabetical(query);
                CacherCache(key, dv, CacheTime.Short);
            }
            return dv;
        }

        public static List<TagItem> GetTagTop(int blogID, int count)
        {
            string key = string.Format(tagTopKey, blogID, count);
            List<TagItem> list = IFCache.Get(key) as List<TagItem>;
            if (list == null)
            {
                list = SpacesDataProvider.Instance().GetTagTop(blogID, count);
                CacherCache(key, list, CacheTime.Short);
            }
            return list;
        }

        public static List<UserList> GetUserListByAccount(string account)
        {
            string key = string.Format(userListKey, account);
            List<UserList> list = IFCache.Get(key) as List<UserList>;
            if (list == null)
            {
                list = SpacesDataProvider.Instance().GetUserListByAccount(account);
                CacherCache(key, list, CacheTime.High);
            }
            return list;
        }

        public static void ClearUserList(string account)
        {
            IFCache.Remove(string.Format(userListKey, account));
        }

        public static User GetUser(string account)
        {
            string key = string.Format(userKey, account);
            User u = IFCache.Get(key) as User;
            if (u == null)
            {
                u = SpacesDataProvider.Instance().GetUser(account);
                CacherCache(key, u, CacheTime.Short);
            }
            return u;
        }

        /// <summary>
        /// Bytes used by the member's files under UploadFilesPath; 0 when the folder is not there.
        /// </summary>
        public static long GetUserSpaceSize(string account)
        {
            string key = string.Format(spaceSizeKey, account);
            object size = IFCache.Get(key);
            if (size == null)
            {
                string path = Path.Combine(Config.GetConfig().UploadFilesPath, account);
                size = Directory.Exists(path) ? Utils.GetFileSize(path) : 0L;
                CacherCache(key, size, CacheTime.High);
            }
            return (long)size;
        }

        public static void ClearSpaceSize(string account)
        {
            IFCache.Remove(string.Format(spaceSizeKey, account));
        }
    }
}
