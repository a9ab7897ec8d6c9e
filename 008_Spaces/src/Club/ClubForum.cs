/*
 * A forum tied to a club by ClubID. The copy constructor turns an existing Forum into one.
 */
using Spaces.BBS;

namespace Spaces.Club
{
    /// <summary>
    /// 圈子的讨论区：属于一个圈子的版块。
    /// </summary>
    public class ClubForum : Forum
    {
        public ClubForum()
        {
        }

        public ClubForum(Forum f)
            : base(f)
        {
        }

        public int ClubID { get; set; }
    }
}
