/*
 * Serves forums from one cached list: GetCacheForums reads it from the current context's cache
 * under a fixed key and, on a miss, loads it with Bbs_GetForums(0) and caches it for the short
 * period. Read methods scan that list, treating a forum with ParentID below 1 as a group and
 * gathering the forums whose ParentID equals a group's ID under it. Create, update, move and
 * delete call the data provider directly and do not touch the cached list; ClearCacheForums
 * removes it.
 */
using System.Data.SqlTypes;
using System.Collections.Generic;
using System.Web;
namespace Spaces.BBS
{
    public static class Forums
    {
        private static string key = "myblog_BBS_Forums";

        public static void ClearCacheForums()
        {
            SpacesContext.Current.Context.Cache.Remove(key);
        }
        /// <summary>
        /// Returns the cached list itself, so it and its Forum objects are shared with every caller
        /// until the entry is cleared or expires.
        /// </summary>
        private static List<Forum> GetCacheForums()
        {

            List<Forum> forums = SpacesContext.Current.Context.Cache[key] as List<Forum>;
            if (forums == null)
            {
                forums = SpacesDataProvider.Instance().Bbs_GetForums(0);
                Cacher.CacherCache(key, forums,Cacher.CacheTime.Short);
            }

            return forums;
        }

        /// <summary>
        /// Copies Description, ID, Name and SortOrder from the forum with that ID, the last match
        /// winning, then adds each forum whose ParentID equals fg.ID; the second pass relies on the
        /// first having set fg.ID.
        /// </summary>
        public static ForumGroup GetForumGroup(int groupID)
        {
            List<Forum> forums = GetCacheForums();
            ForumGroup fg = new ForumGroup();
            foreach (Forum f in forums)
            {
                if (f.ID == groupID)
                {
                    fg.Description = f.Description;
                    fg.ID = f.ID;
                    fg.Name = f.Name;
                    fg.SortOrder = f.SortOrder;
                }
            }
            foreach (Forum f in forums)
            {
                if (f.ParentID == fg.ID)
                {
                    fg.Forums.Add(f);
                }
            }
            return fg;
        }

        public static List<ForumGroup> GetForumGroups()
        {
            List<ForumGroup> forumGroups = new List<ForumGroup>();
            List<Forum> forums = GetCacheForums();
            foreach (Forum f in forums)
            {
                // Passes the list already fetched to the overload so the cache is read once. For
                // example, a forum with ParentID 0 becomes a group, and one with ParentID 5 goes
                // under the group whose ID is 5.
                if (f.ParentID < 1)
                    forumGroups.Add(GetForumGroup(forums, f.ID));
            }
            return forumGroups;
        }

        public static Forum GetForum(int ID)
        {
            List<Forum> forums = GetCacheForums();
            foreach (Forum f in forums)
            {
                // Returns the first forum with that ID, or null after a full scan finds none.
                if (f.ID == ID) return f;
            }
            return null;
        }



        /// <summary>
        /// Same steps as GetForumGroup(int), but works on the list given, so a caller already
        /// holding the list avoids another cache read.
        /// </summary>
        public static ForumGroup GetForumGroup(List<Forum> list, int ID)
        {
            ForumGroup fg = new ForumGroup();
            Forum f;
            foreach (Forum fo in list)
            {
                f = fo;
                if (f.ID == ID)
                {
                    fg.Description = f.Description;
                    fg.ID = f.ID;
                    fg.Name = f.Name;
                    fg.SortOrder = f.SortOrder;
                }
            }

            foreach (Forum fo in list)
            {
                f = fo;
                if (f.ParentID == fg.ID)
                {
                    fg.Forums.Add(f);
                }
            }
            return fg;
        }

        //==========================================================
        // 方法：UpdateForum
        //
        // 目的：更新论坛。
        //
        // 参数：f,要更新的论坛
        //==========================================================
        public static void UpdateForum(Forum f)
        {

            Spaces.SpacesDataProvider.Instance().Bbs_UpdateForum(f);
        }

        //==========================================================
        // 方法：CreateForum
        //
        // 目的：创建论坛
        //
        // 参数：f=新论坛的属性
        //==========================================================
        public static int CreateForum(Forum f)
        {
            return Spaces.SpacesDataProvider.Instance().Bbs_CreateForum(f);
        }

        //==========================================================
        // 方法：MoveForum
        //
        // 目的：移动论坛
        //
        // 参数：fid=移动的(子)论坛,sid=移动的其目标论坛
        //==========================================================
        public static void MoveForum(int sid, int fid)
        {
            Spaces.SpacesDataProvider.Instance().Bbs_MoveForum(sid, fid);
        }

        //==========================================================
        // 目的：删除论坛
        //
        // 参数：forumID=被删除的论坛的ID
        //==========================================================
        public static int DeleteForum(int forumID)
        {

            return Spaces.SpacesDataProvider.Instance().Bbs_DeleteForum(forumID);
        }
    }
}
