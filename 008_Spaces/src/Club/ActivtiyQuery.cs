/*
 * Gathers search text, field filters, paging and sort settings for an activity lookup as public
 * fields, defaulting to page 1 of 20, newest created first, status NotSet and ClubID 0.
 */
using System.Web.UI;

namespace Spaces.Club
{
    public class ActivtiyQuery
    {
        public string SearchText;
        public string Title;
        public string Place;
        public string Location;
        public  string Contact;
        public string Charge;
        public string Account;
        public int PageIndex = 1;
        public int PageSize = 20;
        public int TotalRecords = 0;
        public SortActivtiyBy SortBy = SortActivtiyBy.DateCreated;
        public SortOrder Order = SortOrder.Descending;
        public ActivityStatus Status = ActivityStatus.NotSet;
        public int ClubID = 0;
        public int PlanAmount = 0;
    }
}
