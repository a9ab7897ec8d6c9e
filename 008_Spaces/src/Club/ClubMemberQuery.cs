namespace Spaces.Club
{
    /// <summary>
    /// 圈子成员查询条件。MemberType All adds no type filter; TotalRecords is filled by the search.
    /// </summary>
    public class ClubMemberQuery
    {
        public int ClubID { get; set; }
        public ClubMemberType MemberType { get; set; } = ClubMemberType.All;
        public string KeyWord { get; set; }
        public SortClubMembersBy SortBy { get; set; } = SortClubMembersBy.Popular;
        public int PageIndex { get; set; } = 1;
        public int PageSize { get; set; } = 20;
        public int TotalRecords { get; set; }
    }
}
