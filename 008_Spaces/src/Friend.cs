namespace Spaces
{
    /// <summary>
    /// 好友（或黑名单中的用户），由 FriendType 区分。
    /// </summary>
    public class Friend
    {
        public string Account { get; set; }
        public string NickName { get; set; }
        /// <summary>
        /// Title of the friend's space.
        /// </summary>
        public string Title { get; set; }
        public string HomePage { get; set; }
        public string AvatarImage { get; set; }
        public FriendType FriendType { get; set; }
    }
}
