/*
 * Static facade over the blog data provider and caches. Most methods pass straight through to
 * SpacesDataProvider.Instance() or Cacher. The create and update paths first screen titles and
 * text for bad words, according to the site's ValidatePostMode. After a create, update or pass,
 * ClearWeblogCache evicts the author's paged listings and refreshes or evicts the post entity
 * cache, so later reads rebuild from the provider. The two paged reads and GetNewPosts use
 * cache-aside in IFCache, and the paged reads store the record total beside each page so the out
 * parameter is still filled on a cache hit.
 */
using System;
using System.Collections.Generic;
using Spaces;
using Spaces.Blog;
using System.Data;
using System.Data.SqlClient;

namespace Spaces
{
    public static class Blogs
    {
        public static void ValidatePost(WeblogPost post)
        {
            


        }

        public static List<WeblogPost> SearchWeblogs(WeblogQuery query)
        {
            
            return SpacesDataProvider.Instance().SearchWeblogs(query);
            
        }

        public static DataView NewLoggedSpaces(int count)
        {
            return Cacher.GetNewLoginBlogs(count);
        }

        public static DataView UpdatedSpaces(int count)
        {
            return Cacher.GetNewUpdateBlog(count);
        }

        public static BlogTopic GetBlogTopic(PagedFeedBack p, out int TotalRecords)
        {
            return SpacesDataProvider.Instance().GetBlogTopic(p, out TotalRecords);
        }

        public static List<WeblogPost> Blog_GetAllPostsByMonth(int blogID, int year, int month)
        {
            return SpacesDataProvider.Instance().Blog_GetAllPostsByMonth(blogID, year, month);
        }

        public static List<WeblogPost> FindPosts(string sql)
        {
            return SpacesDataProvider.Instance().FindPosts(sql);
        }

        /// <summary>
        /// Screens and stores a new post, then returns the provider's new ID. In Replace mode the
        /// body and title are rewritten by FilterBadWords, and the title also goes through
        /// StripHTML with 255. In any other mode the content is kept, and only the type changes
        /// when CheckBadWords matches either field: BlogPost becomes WaitVerifyWeblog, Comment
        /// becomes WaitVerifyWeblogComment, and other types stay as they are.
        /// </summary>
        public static int CreatePost(WeblogPost blog)
        {
            SiteSettings ss = Globals.GetSiteSettings();

            if (ss.ValidatePostMode == ValidatePostMode.Replace)
            {
                blog.Text = Formatter.FilterBadWords(blog.Text);
                blog.Title = Formatter.StripHTML(Formatter.FilterBadWords(blog.Title),255);
            }
            else
            {
                if (Formatter.CheckBadWords(blog.Title) || Formatter.CheckBadWords(blog.Text))
                {
                    if (blog.PostType == PostType.BlogPost)
                        blog.PostType = PostType.WaitVerifyWeblog;

                    if (blog.PostType == PostType.Comment)
                        blog.PostType = PostType.WaitVerifyWeblogComment;
                }
            }
            int id = SpacesDataProvider.Instance().CreatePost(blog);
            // The new ID must be on the object before ClearWeblogCache runs, because that method
            // caches a top-level post under post.ID.
            blog.ID=id;
            ClearWeblogCache(blog);
            return id;
        }

        /// <summary>
        /// 清除博客缓存
        /// </summary>
        public static void ClearWeblogCache(WeblogPost post)
        {
            // Drops every cache entry whose key starts with the account's WeblogPaged prefix, so
            // the listing pages are rebuilt on the next read.
            IFCache.RemoveByPrefix(IFCache.KeyWords.WeblogPaged(post.Account));
            // A ParentID above 1 evicts that parent's cached entity so it reloads with the change.
            // With ParentID 0 or 1 the post itself is stored under its own ID; for example, a post
            // with ID 57 replaces entry 57.
            if (post.ParentID > 1)
            {
                CacheEntity<int, WeblogPost>.GetBlogEntityCache().Remove(post.ParentID);
            }
            else
            {
                CacheEntity<int, WeblogPost>.GetBlogEntityCache()[post.ID] = post;
            }
            
        }

        /// <summary>
        /// Writes the post back with an empty link list and refreshes the caches without screening
        /// for bad words. The return value is always 1, not a provider result.
        /// </summary>
        public static int PassPost(WeblogPost blog)
        {

            SpacesDataProvider.Instance().UpdatePost(blog, new List<Link>());
            ClearWeblogCache(blog);
            return 1;
        }

        /// <summary>
        /// Uses the same screening, save and cache steps as CreatePost(WeblogPost), but also hands
        /// the link list to the provider with the post.
        /// </summary>
        public static int CreatePost(WeblogPost blog, List<Link> links)
        {
            ValidatePostMode mode = Globals.GetSiteSettings().ValidatePostMode;

            if (mode == ValidatePostMode.Replace)
            {
                blog.Text = Formatter.FilterBadWords(blog.Text);
                blog.Title = Formatter.StripHTML(Formatter.FilterBadWords(blog.Title), 255);
            }
            else
            {
                if (Formatter.CheckBadWords(blog.Title) || Formatter.CheckBadWords(blog.Text))
                {
                    if (blog.PostType == PostType.BlogPost)
                        blog.PostType = PostType.WaitVerifyWeblog;
                    if (blog.PostType == PostType.Comment)
                        blog.PostType = PostType.WaitVerifyWeblogComment;
                }
            }

            int id = SpacesDataProvider.Instance().CreatePost(blog, links);

            blog.ID = id;
            ClearWeblogCache(blog);

            return id;
        }


        /// <summary>
        /// Screens like CreatePost, but in the non-Replace mode the type mapping differs: Comment
        /// becomes WaitVerifyWeblogComment, and every other type, not only BlogPost, becomes
        /// WaitVerifyWeblog. Always returns 1.
        /// </summary>
        public static int UpdatePost(WeblogPost blog, List<Link> list)
        {
            ValidatePostMode mode = Globals.GetSiteSettings().ValidatePostMode;

            if (mode == ValidatePostMode.Replace)
            {
                blog.Text = Formatter.FilterBadWords(blog.Text);
                blog.Title = Formatter.StripHTML(Formatter.FilterBadWords(blog.Title), 255);
            }
            else if (Formatter.CheckBadWords(blog.Title) || Formatter.CheckBadWords(blog.Text))
                blog.PostType = blog.PostType == PostType.Comment ? PostType.WaitVerifyWeblogComment : PostType.WaitVerifyWeblog;
            
            SpacesDataProvider.Instance().UpdatePost(blog, list);

            ClearWeblogCache(blog);

            return 1;
        }

        public static int DelPost(int postID)
        {

            // The post is read before deletion because its account, type and ParentID decide the
            // cache eviction below.
            WeblogPost post = GetPost(postID);

            if (post != null && post.PostType == PostType.BlogPost)
            {
                
                // Only a top-level blog post (ParentID below 1) clears the author's paged listing
                // cache; the entity cache is left as it is.
                if (post.ParentID < 1) IFCache.RemoveByPrefix(IFCache.KeyWords.WeblogPaged(post.Account));
            }
            return SpacesDataProvider.Instance().DelPost(postID);
        }

        public static WeblogPost GetPost(int postID)
        {
            // Passes blog ID 0 when the caller has only the post ID.
            return GetPost(postID, 0);
        }

        public static WeblogPost GetPost(int postID, int blogID)
        {
            return SpacesDataProvider.Instance().GetPost(postID, blogID);
        }

        public static List<WeblogPost> GetFeedBack(int parentID)
        {
            return SpacesDataProvider.Instance().GetFeedBack(parentID);
        }

        public static List<WeblogPost> GetWeblogPosts(BlogThreadQuery query)
        {

            return SpacesDataProvider.Instance().GetWeblogPosts(query);

        }

       

        public static List<WeblogPost> GetPagedPostsByTag(PagedTag p,out int totalRecords)
        {
          
            // Cache-aside on p.Key. A hit returns the stored page and its stored TotalRecords. A
            // miss queries the provider and caches both together, with a lifetime argument of 30.
            CachePageObj<WeblogPost> item = IFCache.Get(p.Key) as CachePageObj<WeblogPost>;
            if (item == null)
            {
                item = new CachePageObj<WeblogPost>();
                item.Data = SpacesDataProvider.Instance().GetPagedPostsByTag(p, out totalRecords);
                item.TotalRecords=totalRecords;
                IFCache.Insert(p.Key, item, 30);
            }
            else
            {
                totalRecords = item.TotalRecords;
            }
            return (List<WeblogPost>)item.Data;
        }

        public static List<WeblogPost> GetPagedFeedBack(PagedFeedBack p, out int totalRecords)
        {
            
            CachePageObj<WeblogPost> item = IFCache.Get(p.Key) as CachePageObj<WeblogPost>;
            if (item == null)
            {
                item = new CachePageObj<WeblogPost>();
                item.Data = SpacesDataProvider.Instance().GetPagedFeedBack(p,out totalRecords);
                item.TotalRecords = totalRecords;
                // Same pattern as GetPagedPostsByTag, but with a lifetime argument of 1.
                IFCache.Insert(p.Key, item, 1);
            }
            else
            {
                totalRecords = item.TotalRecords;
            }

            return (List<WeblogPost>)item.Data;
        }

        public static List<BlogComment> GetAllPagedFeedBack(PagedFeedBack p, out int count)
        {
            return SpacesDataProvider.Instance().GetAllPagedFeedBack(p, out count);
        }

        public static DataView GetNewUpdateBlog(int count)
        {
            return Cacher.GetNewUpdateBlog(count);
        }

        public static List<WeblogPost> GetNewPosts(int count)
        {
            // The count is part of the key, so each requested size is cached separately; for
            // example, count 10 gives new_Topic__BB_10.
            string key = string.Format("new_Topic__BB_{0}", count);

            List<WeblogPost> list = IFCache.Get(key) as List<WeblogPost>;
            if (list == null)
            {
                list = SpacesDataProvider.Instance().GetNewPosts(count);
                IFCache.Insert(key, list, 15);
            }

            return list;
        }

        /// <summary>
        /// 最热标签
        /// </summary>
        public static List<TagItem> GetTagTop(int blogID,int count)
        {
            return Cacher.GetTagTop(blogID,count);
        }

        public static List<TagItem> GetSiteTagTop(int count)
        {
            // Delegates to GetTagTop with blog ID 0.
            return GetTagTop(0, count);
        }

        public static int Rating(int postID, string account, int rank)
        {
            // Ratings are recorded against the BlogTopic entity type.
            return SpacesDataProvider.Instance().Spaces_Rating(TagType.BlogTopic, postID, account, rank);
        }

        public static RankDetail GetRankDetail(RankQuery query)
        {
            // Overwrites any EntityType the caller set, and the change stays on the passed query
            // object.
            query.EntityType = TagType.BlogTopic;
            return SpacesDataProvider.Instance().Spaces_GetRankDetail(query);
        }
    }
}
