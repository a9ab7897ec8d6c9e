/*
 * Record of one person registered for a club activity. It holds the registration details and two
 * addresses derived from Account.
 */
using System;

namespace Spaces.Club
{
    /// <summary>
    /// 活动报名者。
    /// </summary>
    public class ActivityMember
    {
        public int ID { get; set; }
        public int ActivityID { get; set; }
        public string Account { get; set; }
        public string NickName { get; set; }
        public string AvatarImage { get; set; }
        public string TrueName { get; set; }
        public string IDNumber { get; set; }
        public string Phone { get; set; }
        public DateTime DateAdded { get; set; }
        public ActivityJoinStatus Status { get; set; }

        /// <summary>
        /// Address of the member's space, built like a friend's home page.
        /// </summary>
        public string HomePage
        {
            // DefaultDomain is used as a format string. Its {0} placeholder receives the account.
            get { return string.Format(Config.GetConfig().DefaultDomain, Account); }
        }

        public string AvatarUrl
        {
            // Built from Account and AvatarImage by the site URL helper.
            get { return Globals.GetSiteUrls().AvatorPhotoUrl(Account, AvatarImage); }
        }
    }
}
