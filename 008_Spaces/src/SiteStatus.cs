/*
 * Holds a snapshot of site-wide statistics as independent read-write counters for users, content,
 * files, tags and related items. Nothing is computed or checked here: each property stores exactly
 * what a caller assigns, so any value, even a negative one, is kept as given, and a counter never
 * assigned reads as zero.
 */
using System.Web;
using System.Xml.XPath;
using System.Web.Security;
using System.Net.Mail;
using System.Security.Cryptography;

namespace Spaces
{
	public class SiteStatus
    {
		private int userCount;
        private int postCount;
        private int commentCount;
		private int postHitCount;
		private int directoryCount;
		private int fileCount;
		/// <summary>
		/// This is the only 64-bit field, so a combined file size above int's 2,147,483,647 maximum
		/// still fits; the other members are counts kept as int.
		/// </summary>
		private long fileSize;
		private int fileKeyCount;
        private int tagCount;
        private int tagRefCount;
        private int blogCategoryCount;
        private int linkCount;
        private int listCount;

		/// <summary>
		/// Every counter follows this pattern, a plain field behind get and set, with no change
		/// notification.
		/// </summary>
		public int UserCount
		{
			get {return userCount;}
			set {userCount = value;}
		}

        public int PostCount
        {
            get { return postCount; }
            set { postCount = value; }
        }

        public int CommentCount
        {
            get { return commentCount; }
            set { commentCount = value; }
        }

		public int PostHitCount
		{
			get {return postHitCount;}
			set {postHitCount = value;}
		}

		public int DirectoryCount
		{
			get {return directoryCount;}
			set {directoryCount = value;}
		}

		public int FileCount
		{
			get {return fileCount;}
			set {fileCount = value;}
		}

		public long FileSize
		{
			get {return fileSize;}
			set {fileSize = value;}
		}

		public int FileKeyCount
		{
			get {return fileKeyCount;}
			set {fileKeyCount = value;}
		}

        public int TagCount
        {
            get { return tagCount; }
            set { tagCount = value; }
        }

        public int TagRefCount
        {
            get { return tagRefCount; }
            set { tagRefCount = value; }
        }

        public int BlogCategoryCount
        {
            get { return blogCategoryCount; }
            set { blogCategoryCount = value; }
        }

        public int LinkCount
        {
            get { return linkCount; }
            set { linkCount = value; }
        }

        public int ListCount
        {
            get { return listCount; }
            set { listCount = value; }
        }
    }
}
