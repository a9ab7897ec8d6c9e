/*
 * Holds a club's profile and settings in fields with defaults, exposed through plain get/set
 * properties. Related data is fetched by clubId through the static Clubs and ClubForums helpers.
 * Forums load once and are cached, while members and permissions are fetched again on every
 * access. ClubID must therefore be set before any of these lookups, or they run with the default
 * -1. ForumRootID is derived from the first loaded forum and cached once it is positive.
 */
namespace Spaces.Club
{
	using System;
	using System.Collections.Generic;
	using System.Web;
	using System.Web.Security;
	using System.Security.Cryptography;
	using System.Security.Principal;


	public class ClubInfo : ConfigBase
	{
		/// <summary>
		/// Tags this configuration with ApplicationType.Club through the base constructor.
		/// </summary>
		public ClubInfo() : base(ApplicationType.Club) { }

        private ClubType type;
        private String name;
        private String catchword;
        private List<string> tags;
        private ClubVerifyType verifyType = ClubVerifyType.Public;
        private String descirption;
        private String memo;
        private double joinCost = 0;
        private String creator;
        private String owner;
        private DateTime created = DateTime.Now;
        private String city;
        private int memberCount;
        private String logoUrl = string.Empty;
        private String bannerUrl = string.Empty;
        /// <summary>
        /// -1 until assigned, so lookups on a new instance query club -1.
        /// </summary>
        private int clubId = -1;
        private bool locked = false;
        private bool isOpen = true;
        private List<ClubForum> forums;
        private string theme = "default";
        private bool isVip = false;
        private string language = "zh-CN";

        public string Language
        {
            get { return language; }
            set { language = value; }
        } 

        public int MemberCount {
            get { return memberCount; }
            set { memberCount = value; }
        }

        public int ClubID
        {
            get { return clubId; }
            set { clubId = value;}
        }

		public string Name
		{
			get { return name; }
            set { name = value; }
		}

        public string Catchword {
            get { return catchword; }
            set { catchword = value; }
        }


        public List<string> Tags
        {
            get { return tags; }
            set { tags = value; }
        }

        public ClubType Type
        {
            get { return type; }
            set { type = value; }
        }

		public string Description
		{
			get { return descirption; }
            set { descirption = value; }
		}

		public string Memo
		{
			get { return memo; }
            set { memo = value; }
        }

        public String City
        {
            get { return city; }
            set { city = value; }
        }

        public ClubVerifyType VerifyType
        {
            get { return verifyType; }
            set { verifyType = value; }
        }

        public double JoinCost
        {
            get { return joinCost; }
            set { joinCost = value; }
        }

		public DateTime Created
		{
            get { return created; }
            set { created = value; }
        }

        public String Theme
        {
            get { return theme; }
            set { theme = value; }
        }

        public string Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        public string LogoUrl
		{
			get { return logoUrl; }
            set { logoUrl = value; }
        }

        /// <summary>
        /// A null or empty logoUrl yields the shared default image. Otherwise the path is built
        /// under the club's own folder: clubId 7 with logoUrl "a.png" gives
        /// "{ApplicationPath}/Club/ClubFiles/7/logo/a.png".
        /// </summary>
        public string GetLogoUrl() {
            string rs = string.Empty;
            if (string.IsNullOrEmpty(logoUrl))
            {
                rs = string.Format("{0}/Club/images/clublogo.gif", Globals.ApplicationPath);
            }
            else
            {
                rs = string.Format("{0}/Club/ClubFiles/{1}/logo/{2}", Globals.ApplicationPath, clubId, logoUrl);
            }
            return rs;
        }

        public string BannerUrl
		{
            get { return bannerUrl; }
            set { bannerUrl = value; }
		}

		public string Creator
		{
			get { return creator; }
			set { creator = value; }
		}

        public bool Locked
		{
			get { return locked; }
			set { locked = value; }
		}

        public bool IsOpen
        {
            get { return isOpen; }
            set { isOpen = value; }
        }

        public bool IsVip
        {
            get { return isVip; }
            set { isVip = value; }
        }
        /// <summary>
        /// 论坛下 版块
        /// </summary>
        public List<ClubForum> Forums
        {
            get {
                // Loaded at most once per instance once non-null, so changing ClubID afterwards
                // still returns the earlier club's forums.
                if(forums==null)
                    forums = ClubForums.GetClubForums(clubId);
                return forums; 
            }
        }

        public List<ClubPermission> ClubPermissions
        {
            // Not cached, so each read of this property makes a new call.
            get { return Clubs.GetClubPermissions(clubId); }
        }


        public ClubPermission GetClubPermissionByAccount(string account)
        {
            ClubMember member = Clubs.GetClubMember(clubId, account);
            // An account with no membership record gets null rather than a default permission.
            if (member != null)
            {
                // Permission depends only on the member's type, resolved for this club.
                return GetClubPermission(member.MemberType);
            }
            else
                return null;
        }

        public ClubPermission GetClubPermission(ClubMemberType type)
        {
            return Clubs.GetClubPermission(clubId, type);
        }
        /// <summary>
        /// 俱乐部成员
        /// </summary>
        public List<ClubMember> Members
        {
            // Uses ClubMemberType.All and is not cached, so each read makes a new call.
            get { return Clubs.GetClubMembers(clubId, ClubMemberType.All); }
        }

        /// <summary>
        /// 是否是俱乐部成员
        /// </summary>
        public bool IsMember(string account) {
            return Clubs.IsClubMember(this.clubId, account);
        }
        /// <summary>
        /// 是否是俱乐部所有者
        /// </summary>
        public bool IsOwner(string account) {
            return account == this.Owner;
        }

        /// <summary>
        /// -2 marks "not yet computed". Because only positive values count as cached, any
        /// non-positive result is recomputed on each read.
        /// </summary>
        int forumRootID = -2;

        public int ForumRootID {
            get {
                if (forumRootID > 0)
                    return forumRootID;
                else if (Forums.Count > 0)
                {
                    // The root is the first forum's parent if it has one, else the first forum
                    // itself. ParentID 5 gives 5; ParentID 0 with ID 3 gives 3.
                    if (Forums[0].ParentID > 0)
                        forumRootID = Forums[0].ParentID;
                    else
                        forumRootID = Forums[0].ID;
                    return forumRootID;
                }
                else
                    return -1;
            }
        }

        public ClubForum GetClubForum(int id) {
            // Linear search over Forums, which triggers the lazy load. The first forum with a
            // matching ID wins, and null is returned when none matches.
            foreach (ClubForum f in Forums) {
                if (f.ID == id)
                    return f;
            }
            return null;
        }

        public List<ClubMember> GetClubMembersByType(ClubMemberType type)
        {
            // Same lookup as Members, but filtered to the given member type.
            return Clubs.GetClubMembers(clubId, type);
        }
	}
}
