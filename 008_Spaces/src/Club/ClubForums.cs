/*
 * Reads club forum data through IFCache, each result under a key built from its arguments: on a
 * miss the data provider is queried and the result inserted, and the matching Remove call drops
 * the entry so the next read reloads it. GetRootForumID skips the cache and runs a one-row SQL
 * query, and CreateClubForum writes straight to the provider.
 */
using System;
using System.Collections.Generic;

namespace Spaces.Club
{
    public static class ClubForums
    {
        public static List<ClubForum> GetClubForums(int clubID)
        {
            return GetClubForums(clubID, true);
        }
        /// <summary>
        /// With cache false the entry is removed first, so the lookup below misses and the list is
        /// reloaded from the provider and cached again.
        /// </summary>
        public static List<ClubForum> GetClubForums(int clubID, bool cache)
        {
            string cacheKey = IFCache.KeyWords.ClubForumsKey(clubID);
            
            if (!cache)
            {
                IFCache.Remove(cacheKey);
            }

            List<ClubForum> forums = IFCache.Get(cacheKey) as List<ClubForum>;
            if (forums == null)
            {
                forums = SpacesDataProvider.Instance().Club_GetClubForums(clubID);
                IFCache.Insert(cacheKey, forums);
            }
          
            return forums;
        }

        public static void RemoveForumsCache(int clubID)
        {
            string cacheKey = IFCache.KeyWords.ClubForumsKey(clubID);
            IFCache.Remove(cacheKey);
        }

        /// <summary>
        /// Takes the ForumID of whichever row the query returns first for the club, since no ORDER
        /// BY decides it; any exception, such as a DBNull value failing Convert.ToInt32, yields -1.
        /// </summary>
        public static int GetRootForumID(int clubID)
        {
            string sql = "SELECT top 1 [ForumID] FROM  [Club_Forums] where clubid={0}";
            try
            {
                System.Data.DataRow dr = SpacesDataProvider.Instance().GetDataRow(string.Format(sql, clubID));
                return Convert.ToInt32(dr[0]);
            }
            catch
            {
                return -1;
            }
            
        }

        public static int CreateClubForum(ClubForum f)
        {
            return SpacesDataProvider.Instance().Club_CreateForum(f);

        }

        public static List<TagItem> GetForumTags(int clubID, int forumID, int count)
        {
            string key = IFCache.KeyWords.ForumTagsKey(clubID,forumID,count);
            List<TagItem> tags = IFCache.Get(key) as List<TagItem>;
            if (tags == null)
            {
                tags = SpacesDataProvider.Instance().Bbs_GetForumTags(clubID, forumID, count,"*");
                IFCache.Insert(key, tags,20);
            }
            return tags;
        }


        public static void ClearCache(ForumThreadQuery query)
        {
            IFCache.Remove(query.Key);
        }

        /// <summary>
        /// The cache key comes from query.Key, so ClearCache with a query giving the same key drops
        /// this entry.
        /// </summary>
        public static List<Spaces.BBS.Topic> GetPostByStatus(ForumThreadQuery query)
        {
            string key = query.Key;
            List<Spaces.BBS.Topic> ts = IFCache.Get(key) as List<Spaces.BBS.Topic>;
            if (ts == null)
            {
                ts = SpacesDataProvider.Instance().bbs_GetPostByStatus(query);
                IFCache.Insert(key,ts,1000);
            }
            return ts;
        }
    }
    
}
