/*
 * Static pass-throughs for a user's forum settings and forum manager assignments; each method
 * forwards its arguments unchanged to SpacesDataProvider.Instance() and returns its result.
 */
namespace Spaces.BBS
{
	public class BBS_Users
	{

		public static UserForumConfig GetUserForumConfig(string account)
		{
			return SpacesDataProvider.Instance().Bbs_GetUserForumConfig(account);
		}

		public static void Bbs_UpdateUserForumConfig(UserForumConfig ufc)
		{
			SpacesDataProvider.Instance().Bbs_UpdateUserForumConfig(ufc);
		}

		public static void Bbs_AddManage(int forumID, string account)
		{
			SpacesDataProvider.Instance().Bbs_AddManage(forumID, account);
		}
	}
}
