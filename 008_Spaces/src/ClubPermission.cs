/*
 * Permission set of one member type in one club. Each bool property asks the base class's GetBit
 * for one Permission flag, and nothing here stores the flags. These properties are read-only, so
 * they change only with the data GetBit reads.
 */
using Spaces.Club;

namespace Spaces
{
    /// <summary>
    /// 圈子中某一成员类型的权限；各项权限取自 AllowMask 的位。
    /// </summary>
    public class ClubPermission : PermissionBase
    {
        public int ClubID { get; set; }
        public ClubMemberType MemberType { get; set; }

        public bool View
        {
            get { return GetBit(Permission.View); }
        }

        public bool Post
        {
            get { return GetBit(Permission.Post); }
        }

        public bool Delete
        {
            get { return GetBit(Permission.Delete); }
        }

        public bool Moderate
        {
            get { return GetBit(Permission.Moderate); }
        }

        public bool Administer
        {
            get { return GetBit(Permission.Administer); }
        }

        /// <summary>
        /// Reads the SystemAdmin flag, which is separate from the Administer flag.
        /// </summary>
        public bool SystemAdminister
        {
            get { return GetBit(Permission.SystemAdmin); }
        }
    }
}
