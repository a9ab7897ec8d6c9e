/*
 * Carries one forum topic as a plain property bag: author and rank details, tags, text, forum ids,
 * counters and last-reply data. Subject and Content pass through Formatter.FilterBadWords on set,
 * so reading them back returns the filtered text, not the raw input. Post status is a flags value,
 * and CheckStatus and IsLock test bits within it rather than whole values.
 */
using System;
using System.Collections.Generic;
namespace Spaces.BBS
{
    public class Topic
    {
        private int id;
        /// <summary>
        /// Starts as an empty list so tags can be appended without a null check, but the setter
        /// accepts any list, null included.
        /// </summary>
        private List<string> tags = new List<string>();
        private string rankName;
        private string rankImage;
        private string account;
        private string city;
        private int clubID;
        private string nickName;
        private BbsPostType postType;
        private string subject;
        private string content;
        private DateTime publishDate;
        private int moduleID;
        private int personalForumID;
        private BbsPostStatus postStatus;
        private int replyCount;
        private int readCount;
        private string lastReplyUser;
        private string lastReplyAccount;
        private DateTime lastReplyDate;
        private string avatarImage;
        private string summary;

        public Topic()
        { }

        public int ID
        {
            get { return id; }
            set { id = value; }
        }
        public string RankName
        {
            get { return rankName; }
            set { rankName = value; }
        }
        public string RankImage
        {
            get { return rankImage; }
            set { rankImage = value; }
        }
        public string Account
        {
            get { return account; }
            set { account = value; }
        }
        public List<string> Tags
        {
            get { return tags; }
            set { tags = value; }
        }
        public string City
        {
            get { return city; }
            set { city = value; }
        }
        public int ClubID
        {
            get { return clubID; }
            set { clubID = value; }
        }
        public string NickName
        {
            get { return nickName; }
            set { nickName = value; }
        }
        public BbsPostType PostType
        {
            get { return postType; }
            set { postType = value; }
        }
        public string Subject
        {
            get { return subject; }
            // Filtering runs on every assignment, so the value read back may differ from the one
            // assigned; Content's setter does the same.
            set { subject = Formatter.FilterBadWords(value); }
        }
        public string Content
        {
            get { return content; }
            set { content = Formatter.FilterBadWords(value); }
        }
        public DateTime PublishDate
        {
            get { return publishDate; }
            set { publishDate = value; }
        }
        /// <summary>
        /// Exposed as ForumID but stored in the moduleID field; both names refer to the same value.
        /// </summary>
        public int ForumID
        {
            get { return moduleID; }
            set { moduleID = value; }
        }
        public int PersonalForumID
        {
            get { return personalForumID; }
            set { personalForumID = value; }
        }
        public BbsPostStatus PostStatus
        {
            get { return postStatus; }
            set { postStatus = value; }
        }

        /// <summary>
        /// True when every bit set in status is already set in postStatus, because OR-ing them then
        /// changes nothing. Example: postStatus Lock plus another flag, and status Lock, ORs back
        /// to the same value, so the result is true. With postStatus holding only the other flag,
        /// the OR adds Lock and the result is false. A status of zero always yields true.
        /// </summary>
        public bool CheckStatus(BbsPostStatus status)
        {
            return (postStatus == (status | postStatus));
        }


        /// <summary>
        /// Derived from postStatus on each read, so there is no separate lock field to keep in
        /// step.
        /// </summary>
        public bool IsLock
        {
            get
            {
                return CheckStatus(BbsPostStatus.Lock);
            }
        }
        public int ReplyCount
        {
            get { return replyCount; }
            set { replyCount = value; }
        }
        public int ReadCount
        {
            get { return readCount; }
            set { readCount = value; }
        }
        public string LastReplyUser
        {
            get { return lastReplyUser; }
            set { lastReplyUser = value; }
        }
        public string LastReplyAccount
        {
            get { return lastReplyAccount; }
            set { lastReplyAccount = value; }
        }
        public DateTime LastReplyDate
        {
            get { return lastReplyDate; }
            set { lastReplyDate = value; }
        }

        public string AvatarImage
        {
            get { return avatarImage; }
            set { avatarImage = value; }
        }

        public string Summary
        {
            get { return summary; }
            set { summary = value; }
        }
    }
}
