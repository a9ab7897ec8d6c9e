using System;
using System.Collections.Generic;

namespace Spaces
{
	/// <summary>
	/// 传递文章查询参数的类。
	/// </summary>
	public class WeblogQuery
	{
		#region 成员

		/// <summary>
		///  页码
		/// </summary>
		public int PageIndex = 1;

		/// <summary>
		///  每页的记录数
		/// </summary>
		public int PageSize = 20;

		/// <summary>
		///  排序字段
		/// </summary>
		public WeblogsBy SortBy = WeblogsBy.DateCreated;

		/// <summary>
		///  排序顺序
		/// </summary>
		public SortOrder Order = SortOrder.Descending;
		
		/// <summary>
		///  文章类型
		/// </summary>
		public PostType PostType = PostType.Undeclared;
		
		///  博客ID
		public int BlogID = -1;

		///  父文章ID
		public int ParentID = -1;

		///  回复数
		public int FeedBackCount = -1;

		/// <summary>
		///  是否按关键字搜索
		/// </summary>
		public string SearchText;
		
		/// <summary>
		///  是否按作者搜索
		/// </summary>
		public string Author;

		/// <summary>
		///  是否按日期搜索
		/// </summary>
		public bool SearchDateCreated = false;
		
		/// <summary>
		///  是否按日期搜索
		/// </summary>
		public bool SearchDateUpdated = false;
		
		/// <summary>
		///  是否按文件大小搜索
		/// </summary>
		public bool SearchFileSize = false;

		public int ShowPostCount = -1;

		public int CategoryID = -1;

		public DirAttribute DirAttribute = DirAttribute.Default;

		/// <summary>
		///  日期起始
		/// </summary>
		public DateTime StartDateCreated = DateTime.MinValue;
		/// <summary>
		///  日期终止
		/// </summary>
		public DateTime EndDateCreated = DateTime.MaxValue;

		/// <summary>
		/// MinValue and MaxValue leave the update-date range open on both ends.
		/// </summary>
		public DateTime StartDateUpdated = DateTime.MinValue;
		public DateTime EndDateUpdated = DateTime.MaxValue;

		/// <summary>
		///  要返回的查询结果的记录数
		/// </summary>
		public int TotalRecords = 0;


		private string title;

		/// <summary>
		///  标题中包含的字符串
		/// </summary>
		public string Title
		{
			get { return title; }
			// Title, Tag and Language pass through Utils.SqlInput; SearchText, Author, Account and
			// the other public fields are stored as given.
			set { title = Utils.SqlInput(value); }
		}

		/// <summary>
		///  文章地址
		/// </summary>
		public string TitleUrl;

		/// <summary>
		///  源文件名
		/// </summary>
		public string SourceName;

		/// <summary>
		///  是否隐藏的
		/// </summary>
		public bool Hide = false;

		private string tag;

		/// <summary>
		///  标签包含的字符串
		/// </summary>
		public string Tag
		{
			get { return tag; }
			set { tag = Utils.SqlInput(value); }
		}

		/// <summary>
		///  博客的所有者
		/// </summary>
		public string Account;
		
		private string language;
		/// <summary>
		/// 语言
		/// </summary>
		public string Language
		{
			get { return language; }
			set { language = Utils.SqlInput(value); }
		}
		
		/// <summary>
		/// Unlike Photo.Tags, this starts as null.
		/// </summary>
		public List<string> Tags;
		
		[Obsolete("注意，还没写")]
		public string Key
		{
			get { return string.Empty; } }
		#endregion
		
	}

}
