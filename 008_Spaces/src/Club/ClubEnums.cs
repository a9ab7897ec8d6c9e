namespace Spaces.Club
{
    /// <summary>
    /// Stored in the MemberType column of members and club permissions. All (0) means no filter
    /// by type. The controls use older names for the same ranks: Partner and MEDAL (贵宾),
    /// GENERAL and BOSS (圈副), Manager (the owner); Noclubmember is a visitor who has not joined.
    /// </summary>
    public enum ClubMemberType
    {
        All = 0,
        Noclubmember = 1,
        Member = 2,
        Distinguished = 3,
        Partner = Distinguished,
        MEDAL = Distinguished,
        Portreeve = 4,
        GENERAL = Portreeve,
        BOSS = Portreeve,
        Owner = 5,
        Manager = Owner,
    }

    /// <summary>
    /// NotSet means no filter by status. A new activity is Beginning (进行中, Waiting in the
    /// controls); WaitforRegStart is open for registration (报名中); End is over (已结束).
    /// </summary>
    public enum ActivityStatus
    {
        NotSet = 0,
        Beginning = 1,
        Waiting = Beginning,
        WaitforRegStart = 2,
        End = 3,
    }

    /// <summary>
    /// NoSet means no filter by verify type. Public has the number of GroupVerifyType.Public.
    /// </summary>
    public enum ClubVerifyType
    {
        NoSet = 0,
        Public = 1,
    }

    /// <summary>
    /// Stored in the Type column of a club; the values come from the database.
    /// </summary>
    public enum ClubType
    {
    }

    /// <summary>
    /// Stored in the Status column of a membership; the values come from the database.
    /// </summary>
    public enum ClubMemberStatus
    {
    }

    public enum SortClubsBy
    {
        DateCreated = 0,
    }

    public enum SortActivtiyBy
    {
        DateCreated = 0,
    }

    public enum SortClubMembersBy
    {
        Popular = 1,
    }

    /// <summary>
    /// Put into the club message URL as its number.
    /// </summary>
    public enum ClubMessageType
    {
        CanNotViewClub = 1,
        NoPostPermission = 2,
    }

    /// <summary>
    /// Stored in the Status column of an application or invitation; JoinDated is set once Joined.
    /// </summary>
    public enum ClubApplyStatus
    {
        Applying = 1,
        Joined = 2,
    }

    /// <summary>
    /// Whether the user asked to join (Apply) or was invited by a member (Invitation).
    /// </summary>
    public enum JoinMode
    {
        Apply = 1,
        Invitation = 2,
    }

    /// <summary>
    /// Stored in the Status column of an activity member; the values come from the database.
    /// </summary>
    public enum ActivityJoinStatus
    {
    }
}
