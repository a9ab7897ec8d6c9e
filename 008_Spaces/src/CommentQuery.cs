using System;

namespace Spaces
{
    /// <summary>
    /// 评论查询条件。CommentType None and IdentityType All leave those filters out; the status
    /// filter always applies. PageIndex starts at 1; TotalRecords is filled by the search.
    /// </summary>
    public class CommentQuery
    {
        public int EntityID { get; set; }
        public string Owner { get; set; }
        public string AuthorAccount { get; set; }
        public string Author { get; set; }
        public string Title { get; set; }
        public string IpAddress { get; set; }
        public CommentType CommentType { get; set; } = CommentType.None;
        public CommentStatus CommentStatus { get; set; } = CommentStatus.Normal;
        public IdentityType IdentityType { get; set; } = IdentityType.All;
        public bool SearchDateCreated { get; set; }
        public DateTime StartDateCreated { get; set; } = DateTime.MinValue;
        public DateTime EndDateCreated { get; set; } = DateTime.MaxValue;
        public SortCommentsBy SortBy { get; set; } = SortCommentsBy.DateCreated;
        public SortOrder Order { get; set; } = SortOrder.Descending;
        public int PageIndex { get; set; } = 1;
        public int PageSize { get; set; } = 20;
        public int TotalRecords { get; set; }
    }
}
