/*
 * Plain data holder for a link record, with IDs for the link, category, blog and post, two flags
 * and an update time. Each property reads or writes its field directly, with no checks.
 */
using System;

namespace Spaces.Blog
{
    /// <summary>
    /// 链接实体类
    /// </summary>
    public class Link
    {
        int linkID;
		int categoryID;
        int blogID;
        int postID;
        bool newWindow;
        bool isActive;
        /// <summary>
        /// The numeric fields start at 0, the flags at false, and this time at DateTime.MinValue
        /// until a setter runs.
        /// </summary>
        DateTime updated;

		public int LinkID
		{
			get{return linkID;}
			set{linkID = value;}
		}
		public int CategoryID
		{
			get{return categoryID;}
			set{categoryID = value;}
		}
		public int BlogID
		{
            get { return blogID; }
			set{blogID = value;}
		}
        public int PostID
        {
            get { return postID; }
            set { postID = value; }
        }
        public bool NewWindow
        {
            get { return newWindow; }
            set { newWindow = value; }
        }
        public bool IsActive
        {
            get { return isActive; }
            set { isActive = value; }
        }
        public DateTime Updated
        {
            get { return updated; }
            set { updated = value; }
        }
	}

}
