/*
 * Represents one club a user has either created or joined, as a plain data object. Each public
 * property reads and writes its own private field with no checks, so null or empty strings pass
 * through unchanged.
 */
using System;

namespace Spaces.Club
{
    /// <summary>
    /// 用户的俱乐部id,包括创建及参加
    /// </summary>
    public class ClubJoined
    {
        
        /// <summary>
        /// Stays 0 until ClubID is assigned.
        /// </summary>
        private int clubID;

        /// <summary>
        /// 俱乐部ID
        /// </summary>
        public int ClubID
        {
            get { return clubID; }
            set { clubID = value; }
        }

        private string _name;

        /// <summary>
        /// 俱乐部名字
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private string _account;

        /// <summary>
        /// 创建此俱乐部的用户账号
        /// </summary>
        public string Account
        {
            get { return _account; }
            set { _account = value; }
        }

        /// <summary>
        /// Combined with MemberStatus, this describes the user's standing in the club rather than
        /// the club itself.
        /// </summary>
        private ClubMemberType _memberType;

        /// <summary>
        /// 用户在此俱乐部的权限
        /// </summary>
        public ClubMemberType MemberType
        {
            get { return _memberType; }
            set { _memberType = value; }
        }

        private ClubMemberStatus _memberStatus;

        /// <summary>
        /// 加入此俱乐部的审核状态
        /// </summary>
        public ClubMemberStatus MemberStatus
        {
            get { return _memberStatus; }
            set { _memberStatus = value; }
        }

        /// <summary>
        /// Holds DateTime.MinValue when the join time was never assigned.
        /// </summary>
        private DateTime _addDated;

        /// <summary>
        /// 加入此俱乐部的时间
        /// </summary>
        public DateTime AddDated
        {
            get { return _addDated; }
            set { _addDated = value; }
        }

        private string _description;

        /// <summary>
        /// 此俱乐部的简单说明
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
    }
}
