using System;

namespace Spaces.BBS
{
    /// <summary>
    /// 帖子（主题或回复）及作者资料。
    /// </summary>
    public class PostItem
    {
        public int ID { get; set; }
        public int TopicID { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public bool IsReply { get; set; }
        public DateTime PublishDate { get; set; }
        public string Account { get; set; }
        public string NickName { get; set; }
        public string AvatarImage { get; set; }
        public string Signature { get; set; }
        public Gender Gender { get; set; }
        /// <summary>
        /// Registration date of the author.
        /// </summary>
        public DateTime Created { get; set; }
        /// <summary>
        /// Numbers of topics and replies of the author.
        /// </summary>
        public int PostCount { get; set; }
        public int ReplyCount { get; set; }
        public int Exp { get; set; }
        public string RankName { get; set; }
        public string RankImage { get; set; }
    }
}
