using System;

namespace Spaces
{
    /// <summary>
    /// 用户查询条件。Empty text fields, a GroupID below 1 and a null RoleNames add no filter;
    /// the date ranges apply only when their Search flag is set. PageIndex starts at 1;
    /// TotalRecords is filled by the search.
    /// </summary>
    public class UserQuery
    {
        public string Account { get; set; }
        public string Username { get; set; }
        public string NickName { get; set; }
        public string Email { get; set; }
        public string City { get; set; }
        public string JoinedIP { get; set; }
        public string LastLoginIP { get; set; }
        /// <summary>
        /// First letters of the account, for the alphabetical list.
        /// </summary>
        public string Letter { get; set; }
        public int GroupID { get; set; }
        public string[] RoleNames { get; set; }
        public bool SearchJoinedDate { get; set; }
        public DateTime StartJoinedDate { get; set; } = DateTime.MinValue;
        public DateTime EndJoinedDate { get; set; } = DateTime.MaxValue;
        public bool SearchLastLoginDate { get; set; }
        public DateTime StartLoginDate { get; set; } = DateTime.MinValue;
        public DateTime EndLoginDate { get; set; } = DateTime.MaxValue;
        /// <summary>
        /// A ready search condition; when set, the SQL Server provider uses it instead of the one
        /// it builds from the fields above.
        /// </summary>
        public string SearchText { get; set; }
        public SortUsersBy SortBy { get; set; } = SortUsersBy.JoinedDate;
        public SortOrder Order { get; set; } = SortOrder.Descending;
        public int PageIndex { get; set; } = 1;
        public int PageSize { get; set; } = 20;
        public int TotalRecords { get; set; }
    }
}
