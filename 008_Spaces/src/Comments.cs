/*
 * Entry points for comments on site content, each handing a query or a record to the data
 * provider. Reading a video's comments fills a CommentQuery, and the provider sets TotalRecords
 * during the search. That total is copied to the caller's out parameter. Creating a comment first
 * settles its status and wording from the site's bad-word setting.
 */
using System;
using System.Collections.Generic;

namespace Spaces
{
    /// <summary>
    /// 评论（视频等）
    /// </summary>
    public static class Comments
    {
        /// <summary>
        /// 视频的评论，按时间倒序分页；pageIndex 从 1 开始
        /// </summary>
        public static List<Comment> GetVideoCommentPaged(int videoID, int pageIndex, int pageSize, out int total)
        {
            CommentQuery query = new CommentQuery();
            query.EntityID = videoID;
            query.CommentType = CommentType.Video;
            query.CommentStatus = CommentStatus.Normal;
            query.IdentityType = IdentityType.All;
            query.SortBy = SortCommentsBy.DateCreated;
            query.Order = SortOrder.Descending;
            query.PageIndex = pageIndex;
            query.PageSize = pageSize;
            List<Comment> list = SpacesDataProvider.Instance().Comment_Search(query);
            // Must be read after Comment_Search, because the search writes the total into the
            // query.
            total = query.TotalRecords;
            return list;
        }

        public static void DelComment(int id)
        {
            SpacesDataProvider.Instance().Comment_Delete(id);
        }

        /// <summary>
        /// 发表评论：与 Blogs.CreatePost 一样按站点设置过滤或待审核
        /// </summary>
        public static void CreateComment(Comment comment)
        {
            // Reset here, so any status the caller set is ignored.
            comment.CommentStatus = CommentStatus.Normal;
            // Replace mode masks bad words and keeps the comment visible. Any other mode leaves
            // the text as is and holds the comment as WaitVerify if either field has a bad word.
            if (Globals.GetSiteSettings().ValidatePostMode == ValidatePostMode.Replace)
            {
                comment.Title = Formatter.FilterBadWords(comment.Title);
                comment.Content = Formatter.FilterBadWords(comment.Content);
            }
            else if (Formatter.CheckBadWords(comment.Title) || Formatter.CheckBadWords(comment.Content))
            {
                comment.CommentStatus = CommentStatus.WaitVerify;
            }
            // The id returned by the provider is written back into the object the caller passed.
            comment.ID = SpacesDataProvider.Instance().Comment_Create(comment);
        }
    }
}
