using System;

namespace Spaces
{
    /// <summary>
    /// 一次空间访问的记录。DateVisited is the day of the visit as text; the counter keeps it in a
    /// cookie and starts a new visit when the day differs.
    /// </summary>
    public class WebVisitor
    {
        public WebVisitor(string account, string language, string currentPage, string referrer, string ipAddress, int detailID)
        {
            Account = account;
            Language = language;
            CurrentPage = currentPage;
            Referrer = referrer;
            IPAddress = ipAddress;
            DetailID = detailID;
            VisitTime = DateTime.Now;
        }

        public string Account { get; set; }
        public string Language { get; set; }
        public string CurrentPage { get; set; }
        public string Referrer { get; set; }
        public string IPAddress { get; set; }
        /// <summary>
        /// ID of the visit record kept in the cookie; below 1 for a new visit.
        /// </summary>
        public int DetailID { get; set; }
        public DateTime VisitTime { get; set; }

        public string DateVisited
        {
            get { return VisitTime.ToString("yyyy-MM-dd"); }
        }
    }
}
