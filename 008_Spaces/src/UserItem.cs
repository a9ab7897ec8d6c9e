/*
 * A flat summary of a user (account, names, avatar, email, city, gender and Active value) with no
 * logic, for lists showing many users.
 */
namespace Spaces
{
    /// <summary>
    /// 用户摘要：账户、昵称、头像等，供圈子成员、评分者等列表使用。
    /// </summary>
    public class UserItem
    {
        public string Account { get; set; }
        public string Username { get; set; }
        public string NickName { get; set; }
        public string AvatarImage { get; set; }
        public string Email { get; set; }
        public string City { get; set; }
        public Gender Gender { get; set; }
        public int Active { get; set; }
    }
}
