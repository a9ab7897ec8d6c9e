/*
 * Bundles photo search criteria into one object instead of many parameters. Its defaults request
 * page 1 of 20 photos, newest first, with date filtering off.
 */
using System;
using System.Web;
using System.Web.Caching;
using System.Collections.Generic;


namespace Spaces
{
	/// <summary>
	/// 获取照片的查询条件，减少方法的参数数量
	/// </summary>
	public class PhotoQuery
	{
		/// <summary>
		/// Always yields an empty string, whatever the other fields hold.
		/// </summary>
		public string Key { get { return string.Empty; } }//缓存用的Key
		public string SearchText;
		public int PageIndex = 1;
		public int PageSize = 20;
		public string Name; //照片名字
		public string Account;//用户标识
		public string CategoryName;
		public string Tag;
		public List<string> Tags;
		public SortPhotosBy SortBy = SortPhotosBy.DateCreated;
		public SortOrder Order = SortOrder.Descending;
		public bool SearchDateCreated = false;
        /// <summary>
        /// The start and end defaults span the whole DateTime range.
        /// </summary>
        public DateTime StartDateCreated = DateTime.MinValue;
        public DateTime EndDateCreated = DateTime.MaxValue;
		public int TotalRecords = 0;//返回的搜索结果总数
		public bool IsCover = false;// 只获取封面照片数据
	}
}
