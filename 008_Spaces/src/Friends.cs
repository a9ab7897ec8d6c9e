/*
 * Answers whether one account lists another as a friend by scanning the provider's friend list of
 * the first account.
 */
using System;
using System.Collections.Generic;

namespace Spaces
{
    /// <summary>
    /// 好友
    /// </summary>
    public static class Friends
    {
        /// <summary>
        /// friendAccount 是否在 account 的好友列表中（黑名单不算）
        /// </summary>
        public static bool IsFriend(string account, string friendAccount)
        {
            if (string.IsNullOrEmpty(account) || string.IsNullOrEmpty(friendAccount))
                return false;
            foreach (Friend f in SpacesDataProvider.Instance().GetFriends(account))
            {
                // The first entry whose account matches without regard to case decides; a
                // blacklisted entry yields false.
                if (string.Compare(f.Account, friendAccount, true) == 0)
                    return f.FriendType == FriendType.Friend;
            }
            return false;
        }
    }
}
