namespace Spaces.BBS
{
    /// <summary>
    /// Bit flags kept in the status column of a topic; a topic may be locked and sticky at once.
    /// Normal (开放主题, an open topic) is no flag at all.
    /// </summary>
    [System.Flags]
    public enum BbsPostStatus
    {
        Normal = 0,
        开放主题 = Normal,
        Lock = 1,
        Top = 2,
        GlobalTop = 4,
        Announce = 8,
        Close = 16,
        NewPost = 32,
        Popular = 64,
    }

    /// <summary>
    /// Stored in the Type column of a topic; the values come from the database.
    /// </summary>
    public enum BbsPostType
    {
    }

    /// <summary>
    /// A forum of the site BBS or the discussion area of a club.
    /// </summary>
    public enum ForumType
    {
        Forum = 1,
        Club = 2,
    }
}
