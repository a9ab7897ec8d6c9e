/*
 * Per-request context contract for Spaces pages. It exposes the current account and user, the
 * HttpContext, and IDs for the blog, club, forum, post, file, video and other items. It also
 * carries paging, timing and query counting. It is marked Obsolete, so every reference to it draws
 * a compiler warning.
 */
using System;
using System.Diagnostics;
using System.Web;

namespace Spaces
{
    [Obsolete("暂时不使用的")]
    public interface ISpacesContext
    {
        string Account { get; }
        int ActivityID { get; }
        void AddQuery();
        int BlogID { get; }
        int CategoryID { get; }
        /// <summary>
        /// ClubID, ClubIDByDomain, IsBoundDomain, Language and UserByDomain are the only members
        /// with setters; all the rest are read-only.
        /// </summary>
        int ClubID { get; set; }
        int ClubIDByDomain { get; set; }
        Club.ClubInfo ClubInfo { get; }
        HttpContext Context { get; }
        string CurrentDirectory { get; }
        int DirectoryID { get; }
        string Domain { get; }
        bool EditMode { get; }
        int FileID { get; }
        string FileName { get; }
        int ForumID { get; }
        bool IsAuthenticated { get; }
        bool IsBoundDomain { get; set; }
        string Language { get; set; }
        int MessageID { get; }
        int Page { get; }
        int PostID { get; }
        int Queries { get; }
        DateTime RequestStartTime { get; }
        Stopwatch Stopwatch { get; }
        string Tag { get; }
        User User { get; }
        string UserByDomain { get; set; }
        UserConfig UserConfig { get; }
        int UserID { get; }
        string UserIpAddress { get; }
        int VideoID { get; }
    }
}
