/*
 * Thin static front for user lists: create, update and delete call the data provider and return
 * its int result, while reads by account and clearing go through Cacher.
 */
using System.Web.Security;
using System.Collections.Generic;
using Spaces;

namespace Spaces
{
	public static class UserLists
	{
        public static int CreateUserList(UserList ul)
        {
            return SpacesDataProvider.Instance().CreateUserList(ul);
        }

        public static int UpdateUserList(UserList ul)
        {
            return SpacesDataProvider.Instance().UpdateUserList(ul);
        }
        public static int DelUserList(int ID)
        {
            return SpacesDataProvider.Instance().DelUserList(ID);
        }

        public static List<UserList> GetUserListByAccount(string account)
        {
            return Cacher.GetUserListByAccount(account);
        }

        /// <summary>
        /// Clears through Cacher by the same account string used for the read.
        /// </summary>
        public static void ClearUserList(string account)
        {
            Cacher.ClearUserList(account);
        }
    }
}
