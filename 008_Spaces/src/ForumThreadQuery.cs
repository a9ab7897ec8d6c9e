/*
 * Carries paging and filter values for a forum thread lookup and folds them all into a string Key.
 * One constructor selects a club and forum, the other a post; both set the page index and size.
 * Fields not given keep their defaults of -1, "*", page 1, size 10 and the 开放主题 status.
 */
namespace Spaces
{

	public class ForumThreadQuery
	{
		private int clubID = -1;
		private int forumID = -1;
		private string tag = "*";
		private int pageIndex = 1;
		private int pageSize = 10;
		private int postID = -1;
		private string account = "*";
		private int totalRecords = 0;
		private Spaces.BBS.BbsPostStatus postStatus = Spaces.BBS.BbsPostStatus.开放主题;

		/// <summary>
		/// 返回包括数量在内的Key
		/// </summary>
		public string Key
		{
			// All fields are included, TotalRecords as well, so the key changes once a total is
			// stored. With the defaults it yields
			// "club_ID:-1forumID:-1tag:*:pi:1ps:10pid:-1:acc:*tr:0bps:开放主题".
			get { return string.Format("club_ID:{0}forumID:{1}tag:{2}:pi:{3}ps:{4}pid:{5}:acc:{6}tr:{7}bps:{8}", clubID, forumID, tag, pageIndex, pageSize, postID, account, totalRecords, postStatus); }
		}

		public Spaces.BBS.BbsPostStatus PostStatus
		{
			get { return postStatus; }
			set { postStatus = value; }
		}

		public ForumThreadQuery()
		{

		}

		public ForumThreadQuery(int _clubID, int _forumID, int _pageIndex, int _pageSize)
		{
			this.clubID = _clubID;
			this.forumID = _forumID;
			this.pageIndex = _pageIndex;
			this.pageSize = _pageSize;
		}

		public ForumThreadQuery(int _postID, int _pageIndex, int _pageSize)
		{
			this.postID = _postID;
			this.pageIndex = _pageIndex;
			this.pageSize = _pageSize;
		}
		public int PostID
		{
			get { return postID; }
			set { postID = value; }
		}

		public int TotalRecords
		{
			get { return totalRecords; }
			set { totalRecords = value; }
		}

		public int ClubID
		{
			get { return clubID; }
			set { clubID = value; }
		}
		public int ForumID
		{
			get { return forumID; }
			set { forumID = value; }
		}

		public string Tag
		{
			get { return tag; }
			// Only the tag goes through Utils.SqlInput; Account and the numeric fields are stored
			// exactly as given.
			set { tag = Utils.SqlInput(value); }
		}
		public int PageSize
		{
			get { return pageSize; }
			set { pageSize = value; }
		}
		public int PageIndex
		{
			get { return pageIndex; }
			set { pageIndex = value; }
		}
		public string Account
		{
			get { return account; }
			set { account = value; }
		}
	}
}
