using System;
using System.Collections.Generic;

namespace Spaces
{
    /// <summary>
    /// 日志条目：博客文章、评论或引用通告，由 PostType 区分。
    /// </summary>
    public class WeblogPost
    {
        public WeblogPost()
        {
        }

        public WeblogPost(PostType postType)
        {
            PostType = postType;
        }

        public int ID { get; set; }
        /// <summary>
        /// The post a comment or trackback belongs to; 0 for a post itself.
        /// </summary>
        public int ParentID { get; set; }
        public int BlogID { get; set; }
        public string Account { get; set; }
        public string Author { get; set; }
        public string Title { get; set; }
        public string TitleUrl { get; set; }
        public string Text { get; set; }
        public string Link { get; set; }
        public string SourceName { get; set; }
        public string NickName { get; set; }
        public string AvatarImage { get; set; }
        public DateTime DateAdded { get; set; }
        public DateTime DateUpdated { get; set; }
        public DateTime WebLastUpdated { get; set; }
        public PostType PostType { get; set; }
        public int FeedBackCount { get; set; }
        public int AggCount { get; set; }
        /// <summary>
        /// Read count of the post (the WebCount column).
        /// </summary>
        public int WebCount { get; set; }

        /// <summary>
        /// The controls' name for WebCount.
        /// </summary>
        public int ViewCount
        {
            get { return WebCount; }
            set { WebCount = value; }
        }

        public int MaxRankNum { get; set; }
        public int Point { get; set; }
        public int Price { get; set; }
        public bool EnableComment { get; set; }
        public bool Hidden { get; set; }

        /// <summary>
        /// The controls' and the SQL provider's name for Hidden.
        /// </summary>
        public bool Hiding
        {
            get { return Hidden; }
            set { Hidden = value; }
        }

        public List<string> Tags { get; set; } = new List<string>();
    }
}
