/*
 * Club membership record that extends UserItem with the club ID, a status flag, a rights string,
 * the join time and a member type, each starting from a default. Its UserConfig and User
 * properties are not stored: each access looks them up through Users by the inherited Account.
 */
using System;

namespace Spaces.Club
{
    /// <summary>
    ///  圈子成员实体
    /// </summary>
    public class ClubMember : UserItem
    {

        private int clubID;
        /// <summary>
        /// 圈子ID
        /// </summary>
        public int ClubID
        {
            get { return clubID; }
            set { clubID = value; }
        }

        /// <summary>
        /// Defaults to 1, which the property's summary gives as the normal state, so a new member
        /// is active until set otherwise.
        /// </summary>
        private int status = 1;
        /// <summary>
        /// 成员状态,1正常,0禁止
        /// </summary>
        public int Status
        {
            get { return status; }
            set { status = value; }
        }

        /// <summary>
        /// Starts as "LR" and is read and written through the property spelled Limlits.
        /// </summary>
        private string limits = "LR";
        /// <summary>
        /// 成员权限
        /// </summary>
        public string Limlits
        {
            get { return limits; }
            set { limits = value; }
        }

        /// <summary>
        /// The join time defaults to the moment the object is constructed, not to when it is saved.
        /// </summary>
        private DateTime addDated = DateTime.Now;
        /// <summary>
        /// 加入时间
        /// </summary>
        public DateTime AddDated
        {
            get { return addDated; }
            set { addDated = value; }
        }

        /// <summary>
        /// New members default to ClubMemberType.Member unless the type is assigned.
        /// </summary>
        private ClubMemberType memberType = ClubMemberType.Member;
        /// <summary>
        /// 成员类型
        /// </summary>
        public ClubMemberType MemberType
        {
            get { return memberType; }
            set { memberType = value; }
        }

        /// <summary>
        /// 成员个人配置
        /// </summary>
        public UserConfig UserConfig { get { return Users.GetUserConfig(Account); } }
        /// <summary>
        /// 成员信息
        /// </summary>
        public User User { get { return Users.GetUserByAccount(Account); } }
    }
}
