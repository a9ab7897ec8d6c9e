using System;
using System.Collections.Generic;
using System.Security.Principal;
using Spaces.Blog;

namespace Spaces
{
    /// <summary>
    /// 用户空间配置。It is also the principal of a signed-in request (Users.SetTicket puts it into
    /// HttpContext.User): the identity is the account and the roles are the account's roles.
    /// </summary>
    public class UserConfig : ConfigBase, IPrincipal
    {
        private List<UserFile> musicBox;

        public UserConfig()
            : base(ApplicationType.Spaces)
        {
        }

        public string Account { get; set; }
        public string NickName { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string AvatarImage { get; set; }
        public string Theme { get; set; }
        public string Language { get; set; }
        public string Server { get; set; }
        public string GuestLimits { get; set; }
        public string DateFormat { get; set; }
        public string TimeFormat { get; set; }
        public int Timezone { get; set; }
        public int Encoding { get; set; }
        public int BlogID { get; set; }
        /// <summary>
        /// Root folder of the net disk; -1 when there is none.
        /// </summary>
        public int RootDirID { get; set; }
        public int GroupID { get; set; }
        public string GroupName { get; set; }
        /// <summary>
        /// Disk space of the user.
        /// </summary>
        public int TotalSize { get; set; }
        public int ShowPostCount { get; set; }
        public int ShowCommentCount { get; set; }
        public int PictureID { get; set; }
        public int Active { get; set; }
        public bool DisabledComment { get; set; }
        public bool EnableBlog { get; set; }
        public bool EnableDisk { get; set; }
        public bool EnableAlbum { get; set; }
        public bool EnableMusic { get; set; }
        public bool EnableVideo { get; set; }
        public DateTime Created { get; set; }
        public FriendSet FriendSet { get; set; }
        public PostShowMode PostShowMode { get; set; }
        public SpaceVisitPermission SpaceVisitPermission { get; set; }

        /// <summary>
        /// Links of the space, read on each access.
        /// </summary>
        public List<UserLink> Links
        {
            get { return UserLinks.GetUserLinks(Account); }
        }

        /// <summary>
        /// Friends (and blacklisted users) of the account, read on each access.
        /// </summary>
        public List<Friend> Friends
        {
            get { return SpacesDataProvider.Instance().GetFriends(Account); }
        }

        /// <summary>
        /// Blog categories, read on each access.
        /// </summary>
        public List<BlogCategory> BlogCategories
        {
            get { return SpacesDataProvider.Instance().GetBlogCategoryByBlogID(BlogID); }
        }

        /// <summary>
        /// The newest ShowCommentCount comments of the blog, read on each access.
        /// </summary>
        public List<BlogComment> NewComments
        {
            get
            {
                PagedFeedBack p = new PagedFeedBack(0, 1, ShowCommentCount);
                p.BlogID = BlogID;
                int total;
                return Blogs.GetAllPagedFeedBack(p, out total);
            }
        }

        /// <summary>
        /// Files of the music folder of the net disk. Read once and kept with this config, so
        /// callers add and remove files on the list as they change the folder.
        /// </summary>
        public List<UserFile> MusicBox
        {
            get
            {
                if (musicBox == null)
                    musicBox = Files.GetMusicBox(RootDirID);
                return musicBox;
            }
        }

        /// <summary>
        /// True when account is in this account's friend list (a blacklisted user is not a friend).
        /// </summary>
        public bool IsFriend(string account)
        {
            foreach (Friend f in Friends)
            {
                if (string.Compare(f.Account, account, true) == 0)
                    return f.FriendType == FriendType.Friend;
            }
            return false;
        }

        #region IPrincipal 成员

        public IIdentity Identity
        {
            get { return new GenericIdentity(Account, "Forms"); }
        }

        public bool IsInRole(string role)
        {
            return Roles.IsUserInRole(Account, role);
        }

        #endregion
    }
}
