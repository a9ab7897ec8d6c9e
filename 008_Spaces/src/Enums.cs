namespace Spaces
{
    /// <summary>
    /// Stored in tbl_entitytotag.TagType and in the rank rows. The SQL of the data providers
    /// uses the literals 1 (blog post), 2 (file), 3 (photo) and 16 (video), so these numbers are
    /// fixed. The other names are older spellings of the same kinds and keep the same values.
    /// All and unknown mean no filter by type.
    /// </summary>
    public enum TagType
    {
        All = 0,
        unknown = All,
        BlogTopic = 1,
        Blog = BlogTopic,
        BlogTag = BlogTopic,
        Topic = BlogTopic,
        File = 2,
        UserFile = File,
        UserDisk = File,
        DiskFileTag = File,
        Photo = 3,
        PhotoTags = Photo,
        PhotoTag = Photo,
        Forum = 4,
        BbsTag = Forum,
        Video = 16,
    }

    /// <summary>
    /// Read as an int from the userPasswordFormat attribute of the spaces config section; the
    /// numbers follow the order of the cases in Utils.PasswordFormat.
    /// </summary>
    public enum UserPasswordFormat
    {
        ClearText = 0,
        Des = 1,
        MD5Hash16 = 2,
        MD5Hash32 = 3,
    }

    /// <summary>
    /// Read as an int from the urlRewriteType attribute of the spaces config section.
    /// FullyQualifiedUrl uses SiteUrls.config; MakeDirForUser uses SiteUrls2.config and gives each
    /// new user a folder of its own.
    /// </summary>
    public enum UrlRewriteType
    {
        FullyQualifiedUrl = 0,
        MakeDirForUser = 1,
    }

    /// <summary>
    /// Kept in the site settings as "R" (Replace) or "V" (AdminValidate), not as a number.
    /// </summary>
    public enum ValidatePostMode
    {
        Replace = 1,
        AdminValidate = 2,
    }

    /// <summary>
    /// Topic is the providers' name for a search in the title.
    /// </summary>
    public enum SearchType
    {
        Title = 1,
        Topic = Title,
        Author = 2,
        Content = 3,
    }

    public enum SortOrder
    {
        Ascending = 0,
        Asc = Ascending,
        Descending = 1,
    }

    /// <summary>
    /// The providers name the same sort keys differently; equal values sort by the same column.
    /// </summary>
    public enum SortPhotosBy
    {
        DateCreated = 0,
        CreateTime = DateCreated,
        Created = DateCreated,
        AccountName = 1,
        Author = AccountName,
        Name = 2,
        Title = Name,
    }

    /// <summary>
    /// The providers name the same sort keys differently; equal values sort by the same column
    /// (DateAdded, Account, DateUpdated, FeedBackCount, WebCount, Title, AggLastUpdated,
    /// WebLastUpdated).
    /// </summary>
    public enum WeblogsBy
    {
        DateCreated = 0,
        DateAdded = DateCreated,
        WeblogCreateDate = DateCreated,
        Account = 1,
        AccountName = Account,
        DateUpdated = 2,
        WeblogUpdateDate = DateUpdated,
        FeedBackCount = 3,
        ShowPostCount = 4,
        ReadCount = ShowPostCount,
        Title = 5,
        AggUpdated = 6,
        ProcessLastUpdateDate = AggUpdated,
        WebUpdated = 7,
        WebLastUpdateDate = WebUpdated,
    }

    /// <summary>
    /// Serialized with WatermarkConfig, so the number must not change.
    /// </summary>
    public enum WatermarkMode
    {
        Text = 1,
    }

    /// <summary>
    /// Serialized with WatermarkConfig, so the number must not change.
    /// </summary>
    public enum WatermarkDirection
    {
        BottomRight = 1,
    }

    /// <summary>
    /// Stored in the ListType column of a user list (the name is spelled this way everywhere).
    /// </summary>
    public enum UserListTyle
    {
        RSS = 1,
        LINK = 2,
        HTML = 3,
    }

    /// <summary>
    /// Stored in the Permission column of the user config; 0, the column default, opens the space
    /// to everyone. The templates use three spellings for each value.
    /// </summary>
    public enum SpaceVisitPermission
    {
        Public = 0,
        All = Public,
        AllowAll = Public,
        Friend = 1,
        FriendOnly = Friend,
        Private = 2,
        Onlyself = Private,
        AllowOnlySelf = Private,
    }

    /// <summary>
    /// Sort key of a comment search (CommentQuery.SortBy).
    /// </summary>
    public enum SortCommentsBy
    {
        DateCreated = 0,
        EntityID = 1,
        Title = 2,
    }

    /// <summary>
    /// Sort key of a user search (UserQuery.SortBy); the providers name the same keys
    /// differently.
    /// </summary>
    public enum SortUsersBy
    {
        JoinedDate = 0,
        Account = 1,
        AccountName = Account,
        Email = 2,
        LastLogin = 3,
        LastLoginDate = LastLogin,
        Username = 4,
        Name = Username,
        PostCount = 5,
    }

    /// <summary>
    /// Sort key of a file search (FileQuery.SortBy); the providers name the same keys
    /// differently.
    /// </summary>
    public enum SortFilesBy
    {
        CreateDate = 0,
        Account = 1,
        AccountName = Account,
        LastUpdated = 2,
        UpdateDate = LastUpdated,
        Size = 3,
        Name = 4,
        SourceName = 5,
    }
}
