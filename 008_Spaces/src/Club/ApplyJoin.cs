/*
 * Record of one application or invitation to join a club. JoinMode tells which it is, and
 * FromAccount names the inviter. JoinDated only has meaning once Status is Joined.
 */
using System;

namespace Spaces.Club
{
    /// <summary>
    /// 加入圈子的申请或邀请。FromAccount is the inviting member.
    /// </summary>
    public class ApplyJoin
    {
        public int ClubID { get; set; }
        public string ClubName { get; set; }
        public string Account { get; set; }
        public string NickName { get; set; }
        public string FromAccount { get; set; }
        public string Description { get; set; }
        public JoinMode JoinMode { get; set; }
        public ClubApplyStatus Status { get; set; }
        public DateTime ApplyDated { get; set; }
        public DateTime JoinDated { get; set; }
    }
}
