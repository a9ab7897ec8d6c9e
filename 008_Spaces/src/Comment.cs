using System;

namespace Spaces
{
    /// <summary>
    /// 评论（视频、相片、留言等），由 CommentType 与 EntityID 指明所评论的对象。
    /// </summary>
    public class Comment
    {
        public Comment()
        {
        }

        /// <summary>
        /// Owner is the account of the space that holds the commented entity.
        /// </summary>
        public Comment(CommentType commentType, string owner)
        {
            CommentType = commentType;
            Owner = owner;
        }

        public int ID { get; set; }
        public int EntityID { get; set; }
        public CommentType CommentType { get; set; }
        public string Owner { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public string Author { get; set; }
        /// <summary>
        /// Account of the author when IdentityType is Member; empty for guests.
        /// </summary>
        public string AuthorAccount { get; set; }
        public string AuthorLink { get; set; }
        public string IPAddress { get; set; }
        public DateTime DateAdded { get; set; }
        public CommentStatus CommentStatus { get; set; }
        public IdentityType IdentityType { get; set; }

        public bool HasAuthorLink
        {
            get { return !string.IsNullOrEmpty(AuthorLink); }
        }
    }
}
