/*
 * Shared enums, structs and one delegate used across Spaces: permission and access bit sets,
 * application and content type codes, status and result codes, and small carriers for provider
 * settings and picture data. Several enums give more than one name to the same number, so those
 * names compare equal and cannot be told apart once stored. Enums whose All member is 0 get that
 * value as the default of any unassigned field.
 */
using System;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Security.Permissions;
using System.Net;
using System.Net.Sockets;
using System.Web;
using System.Web.Configuration;

namespace Spaces
{
    /// <summary>
    /// Callback shape for access checks: it receives the permission manager, the permission asked
    /// for and the user, and returns nothing.
    /// </summary>
    public delegate void AccessCheckDelegate(PermissionManager pm, Permission permission, UserConfig user);

    /// <summary>
    /// Each member is a single bit, so masks combine with |; for example ReadAccess | PostAccess is
    /// 3.
    /// </summary>
    [Flags]
    public enum AccessMask
    {
        ReadAccess = 1,
        PostAccess = 2,
        ReplyAccess = 4,
        PriorityAccess = 8,
        PollAccess = 16,
        VoteAccess = 32,
        ModeratorAccess = 64,
        EditAccess = 128,
        DeleteAccess = 256,
        UploadAccess = 512,
    }

    public enum AccountBindType
    {
        MSN = 1,
        GTalk = 2,
        QQ = 3,
        Mobile = 4,
    }

    /// <summary>
    /// Weblog, File, Photo and Music management codes are their base code plus 100, so Weblog 2
    /// gives WeblogManagement 102; User and System are other names for Spaces and SystemManagement.
    /// </summary>
    public enum ApplicationType
    {
        Unknown = 0,
        Spaces = 1,
        Weblog = 2,
        File = 3,
        Photo = 4,
        Music = 5,
        Video = 6,
        Club = 7,
        WeblogManagement = 102,
        FileManagement = 103,
        PhotoManagement = 104,
        MusicManagement = 105,
        UserManagement = 106,
        VideoManagement = 107,
        SystemManagement = 9999,
        All = 99999,
        User = Spaces,
        System = SystemManagement,
    }

    public enum CacheType
    {
        MultEntity = 1,
        SingleEntity = 2,
    }

    /// <summary>
    /// Being a struct, it is copied on assignment; a default instance has all three strings null.
    /// </summary>
    public struct CachedSpacesConfigData
    {
        public string ProviderTypeName;
        public string DatabaseOwner;
        public string ConnectionString;
    }

    public enum CheckType
    {
        Username = 1,
        LoginAccount = 2,
        Register = 3,
        IPAddress = 4,
        NickName = 5,
        Title = 6,
        Content = 7,
    }

    public enum CommentStatus
    {
        Normal = 1,
        WaitVerify = 2,
        /// <summary>
        /// WaitingApproval is the same value as WaitVerify.
        /// </summary>
        WaitingApproval = WaitVerify,
    }

    public enum CommentType
    {
        None = 0,
        BlogTopic = 1,
        Photo = 2,
        File = 3,
        MusicBox = 4,
        Video = 5,
        GuestBook = 6,
        PlayVideo = Video,
    }

    public enum ContextType
    {
        WebSite = 0,
        Wap = 1,
    }

    public enum CreateUserStatus
    {
        UnknownFailure = 0,
        Created = 1,
        DuplicateUsername = 2,
        DuplicateAccount = 3,
        DuplicateEmailAddress = 4,
        DisallowedUsername = 5,
        InvalidEmail = 6,
        InvalidUserName = 7,
    }

    [Serializable]
    public enum DirAttribute
    {
        /// <summary>
        /// Values are plain codes, not bits; All is 0, the value an unassigned DirAttribute field
        /// holds.
        /// </summary>
        Default = 1,
        Files = 2,
        Picture = 3,
        Music = 4,
        UrlAddress = 5,
        WebSite = 6,
        System = 7,
        Video = 9,
        Encrypt = 8,
        All = 0,
    }

    public enum DirectoryAccess
    {
        Success = 0,
        SecurityException = 1,
        UnauthorizedAccessException = 2,
    }

    public enum DomainFlag
    {
        Register = 1,
        Other = 2,
        All = 0,
    }

    public enum DownloadLimitType
    {
        Guest = 1,
        Internal = 2,
        Member = 3,
        /// <summary>
        /// OnlyFromLocal equals Internal, while Login and NeedLogin both equal Member.
        /// </summary>
        OnlyFromLocal = Internal,
        Login = Member,
        NeedLogin = Member,
    }

    public enum FavoriteFlag
    {
        Favorites = 1,
        Updated = 2,
        Friend = 3,
        All = 0,
    }

    [Serializable]
    [Flags]
    public enum FileAttribute
    {
        Default = 1,
        Music = 3,
        MusicLink = 4,
        PictureLink = 5,
        PageLink = 6,
        ReadOnly = 7,
        System = 8,
        Video = 9,
        Common = Default,
        Document = Music,
        Link = MusicLink,
        /// <summary>
        /// Link, Url, WebMedia, MediaFile and MusicStream all equal MusicLink (4), and Document
        /// equals Music (3).
        /// </summary>
        Url = MusicLink,
        WebMedia = MusicLink,
        MediaFile = MusicLink,
        HyperLink = PageLink,
        Rss = 10,
        All = 0,
        MusicStream = MusicLink,
    }

    [Flags]
    public enum FilterType
    {
        Script = 1,
        Html = 2,
        Object = 3,
        AHrefScript = 4,
        Iframe = 5,
        Frameset = 6,
        Src = 7,
        BadWords = 8,
        All = 16,
    }

    public enum FriendSet
    {
        Enveyone = 1,
        Ignore = 2,
        Disapproved = 3,
    }

    public enum FriendType
    {
        Friend = 1,
        Other = 2,
        Blacklist = 3,
    }

    public enum Gender
    {
        None = 0,
        Male = 1,
        Female = 2,
    }

    public enum IdentityType
    {
        /// <summary>
        /// All is 999999 rather than a combination of the other values, and Registe is the same
        /// value as Member.
        /// </summary>
        All = 999999,
        Member = 1,
        Guest = 2,
        Administrator = 8,
        Registe = Member,
    }

    public enum LinkType
    {
        Link = 1,
        Menu = 2,
        /// <summary>
        /// Only two distinct values exist: Friend, Internal and DefaultLinks equal Link, and
        /// Personal, TopMenu and External equal Menu.
        /// </summary>
        Friend = Link,
        Internal = Link,
        DefaultLinks = Link,
        Personal = Menu,
        TopMenu = Menu,
        External = Menu,
    }

    public enum MessageType
    {
        LoginBanned = 3,
        RegisterBanned = 4,
        IpAddressBanned = 5,
        UserNotFound = 6,
        LoginTimeOut = 7,
        ConfigFileError = 8,
    }

    public enum ModuleType
    {
        BlogManage = 0,
        FileManage = 1,
        HomeManage = 2,
    }

    public enum MsgType
    {
        System = 1,
        Private = 2,
        AddFriend = 3,
        Anonymous = 4,
    }

    /// <summary>
    /// Based on long because the top values go past 32 bits: CreatePoll is 2 to the 32nd and
    /// SystemAdmin is 2 to the 62nd. Each member is one bit, so View | Post is 5; CanManageSpace is
    /// Administer under another name.
    /// </summary>
    [Flags]
    public enum Permission : long
    {
        Undefined = 0L,
        View = 1L,
        Read = 2L,
        Post = 4L,
        Reply = 8L,
        Edit = 16L,
        Delete = 32L,
        LocalAttachment = 64L,
        Vote = 128L,
        Verify = 256L,
        RemoteAttachment = 512L,
        Video = 1024L,
        Ink = 2048L,
        Invite = 1048576L,
        ClubVerify = 2097152L,
        ClubUpgradeUser = 4194304L,
        ClubRemoveUser = 8388608L,
        Participate = 16777216L,
        CreateParty = 33554432L,
        DeleteParty = 67108864L,
        CreatePoll = 4294967296L,
        Sticky = 8589934592L,
        Announcement = 17179869184L,
        EditOthers = 34359738368L,
        Moderate = 17592186044416L,
        Administer = 72057594037927936L,
        SystemLogin = 2305843009213693952L,
        SystemAdmin = 4611686018427387904L,
        CanManageSpace = Administer,
    }

    public struct PictureStruct
    {
        public int Width;
        public int Height;
        public string Name;
        public int Size;
    }

    public enum PostShowMode
    {
        All = 1,
        Summary = 2,
        Title = 3,
        /// <summary>
        /// NORMAL and ShowAll equal All, TrimAll and SHOW_FORMAT equal Summary, and TrimComments
        /// and SHOW_DESC equal Title.
        /// </summary>
        ShowAll = All,
        NORMAL = All,
        TrimAll = Summary,
        SHOW_FORMAT = Summary,
        TrimComments = Title,
        SHOW_DESC = Title,
    }

    /// <summary>
    /// Each named value is a single bit apart from Undeclared (0), so types combine with |. Draft,
    /// Unchecked and CheckPost all equal WaitVerifyWeblog (32).
    /// </summary>
    [Flags]
    public enum PostType
    {
        BlogPost = 1,
        Article = 2,
        Comment = 8,
        PingTrack = 4,
        Message = 16,
        WaitVerifyWeblog = 32,
        WaitVerifyWeblogComment = 64,
        Undeclared = 0,
        Normal = BlogPost,
        TrackBack = PingTrack,
        CheckPost = WaitVerifyWeblog,
        Unchecked = WaitVerifyWeblog,
        Draft = WaitVerifyWeblog,
        PrivateMessageReply = WaitVerifyWeblogComment,
    }

}
