/*
 * Static entry point for forum topics, replies and tags, mostly passing calls straight to
 * SpacesDataProvider.Instance(). GetPostStatus and Bbs_SetTopicStatus share a per-post status
 * cache through CacheEntity instances built with the same name, "BBS_PostStatusList". A status
 * read checks that cache first and stores what it loads from the topic. A status write drops the
 * cached entry before updating the provider, so the next read reloads it.
 */
using System.Collections.Generic;
using System.Web;
using Spaces.BBS;

namespace Spaces
{
	public class BbsPosts
	{
        /// <summary>
        /// 获取论坛记录中所有帖子的标签
        /// </summary>
        /// <param name="forumID">论坛ID</param>
        /// <param name="count">记录数</param>
        /// <param name="account">用户Account</param>
        /// <returns></returns>
        public static List<TagItem> Bbs_GetForumTags(int forumID, int count, string account)
        {
            // The leading 0 is passed to the provider as it stands, and the caller's forum ID,
            // count and account follow in order.
            return SpacesDataProvider.Instance().Bbs_GetForumTags(0, forumID, count, account);
        }

        public static List<TagItem> Bbs_GetForumTags(int forumID, int count)
        {
            // Delegates with the literal account "*" in place of a specific user.
            return Bbs_GetForumTags(forumID, count, "*");
        }

        #region Post

        /// <summary>
        /// 获取帖子编辑状态
        /// </summary>
        /// <param name="postID"></param>
        /// <returns></returns>
        public static BbsPostStatus GetPostStatus(int postID)
        {
            // Entries are keyed by post ID, and Bbs_SetTopicStatus opens the same named cache to
            // evict them.
            CacheEntity<int, BbsPostStatus> entity = new CacheEntity<int, BbsPostStatus>("BBS_PostStatusList");
            if (entity.ContainsKey(postID))
                return entity.Get(postID);
            else
            {
                Topic post = BbsPosts.Bbs_GetTopic(postID);
                // When no topic exists, 开放主题 is returned and nothing is cached, so every later
                // call for that ID asks the provider again.
                if (post == null)
                {
                    return BbsPostStatus.开放主题;
                }
                else
                {
                    // The status is cached under the loaded topic's own ID, which serves later
                    // calls without a provider round trip.
                    entity.Add(post.ID, post.PostStatus);
                    return post.PostStatus;
                }
            }
        }

        #region Forum方法

        public static List<Topic> Bbs_GetPostPaged(ForumThreadQuery query)
        {
            return SpacesDataProvider.Instance().Bbs_GetPostPaged(query);
        }

        public static void ClearCache(ForumThreadQuery query)
        {
            // Cache clearing is handed to Club.ClubForums with the same query object.
            Club.ClubForums.ClearCache(query);
        }

        public static Topic Bbs_GetTopic(int id)
        {
            return SpacesDataProvider.Instance().Bbs_GetTopic(id);
        }

        public static List<PostItem> Bbs_GetPostViewPaged(ForumThreadQuery query)
        {
            return SpacesDataProvider.Instance().Bbs_GetPostViewPaged(query);
        }

        public static void Bbs_AddReply(PostItem p)
        {
            SpacesDataProvider.Instance().Bbs_AddReply(p);
        }

        public static PostItem bbs_GetPostItem(int id, bool isReply)
        {
            return SpacesDataProvider.Instance().bbs_GetPostItem(id, isReply);
        }

        public static int Bbs_CreateTopic(Topic t)
        {
            return SpacesDataProvider.Instance().Bbs_CreateTopic(t);
        }

        public static void Bbs_SetTopicStatus(int topicID, BbsPostStatus s)
        {
            CacheEntity<int, BbsPostStatus> entity = new CacheEntity<int, BbsPostStatus>("BBS_PostStatusList");
            // Evicting first means the next GetPostStatus misses the cache and reads the status
            // this call writes, instead of returning the old cached value.
            entity.Remove(topicID);
            SpacesDataProvider.Instance().Bbs_SetTopicStatus(topicID, s);
        }

        public static void Bbs_DelTopic(int id)
        {
            SpacesDataProvider.Instance().Bbs_DelTopic(id);
        }

        public static void Bbs_DelReply(int id)
        {
            SpacesDataProvider.Instance().Bbs_DelReply(id);
        }
        #endregion

		#endregion
	}
}
