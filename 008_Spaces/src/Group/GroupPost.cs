/*
 * Data holder for a group announcement: owning group ID, title, content, author, status and
 * publish time, with no logic or validation. Fields start at C# defaults, so the strings are null,
 * the group ID is 0 and Created is DateTime.MinValue until assigned.
 */
using System;

namespace Spaces.Group
{
    /// <summary>
    /// 群组公告
    /// </summary>
    public class GroupPost
    {
        private int groupID;
        /// <summary>
        /// 公告所属群组ID
        /// </summary>
        public int GroupID
        {
            get { return groupID; }
            set { groupID = value; }
        }

        private string title;
        /// <summary>
        /// 公告标题
        /// </summary>
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        private string content;
        /// <summary>
        /// 公告内容
        /// </summary>
        public string Content
        {
            get { return content; }
            set { content = value; }
        }

        private string author;
        /// <summary>
        /// 公告作者
        /// </summary>
        public string Author
        {
            get { return author; }
            set { author = value; }
        }

        /// <summary>
        /// Not initialised, so it holds the GroupPostStatus value whose underlying number is 0
        /// until assigned.
        /// </summary>
        private GroupPostStatus status;
        /// <summary>
        /// 公告状态
        /// </summary>
        public GroupPostStatus Status
        {
            get { return status; }
            set { status = value; }
        }

        /// <summary>
        /// Unlike Message's receive time, this has no initializer and stays DateTime.MinValue until
        /// the caller sets it.
        /// </summary>
        private DateTime created;
        /// <summary>
        /// 公告发表时间
        /// </summary>
        public DateTime Created
        {
            get { return created; }
            set { created = value; }
        }
    }
}
