/*
 * Holds club search criteria and paging values for a club listing query. The defaults are page 1,
 * page size 10, club ID -1, an unset verify type and descending sort by creation date. Most
 * members store exactly what they are given. Only Tag passes its value through Utils.SqlInput on
 * assignment, so reading Tag returns the processed text rather than the raw input.
 */
namespace Spaces.Club
{
	public class ClubQuery
	{
		int pageIndex =1;
		int pageSize = 10;

		/// <summary>
		/// -1 is the club ID until a caller sets one.
		/// </summary>
		int clubID=-1;
		public int ClubID
		{
			get{ return clubID;}
			set{ clubID=value;}
		}

		bool Locked=false;
		public ClubVerifyType VerifyType=ClubVerifyType.NoSet;
		public SortClubsBy SortBy = SortClubsBy.DateCreated;
		public SortOrder Order=SortOrder.Descending;
		public int TotalRecords=0;

        /// <summary>
        /// 关键词查询
        /// </summary>
        public string CatchWord;

        /// <summary>
        /// 站内查询
        /// </summary>
        public string SearchText;

        /// <summary>
        /// 城市查询
        /// </summary>
        public string City;

        string name;
        /// <summary>
        /// 圈子名 查询
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        string tag;
		/// <summary>
		/// 标签查询
		/// </summary>
		public string Tag
		{
			get
			{
				return tag;
			}
			set
			{
				// The value is processed on the way in, so assigning the same text twice gives the
				// same stored result.
				tag = Utils.SqlInput(value);
			}
		}
		/// <summary>
		/// 分页尺寸
		/// </summary>
		public int PageSize
		{
			get{ return pageSize;}
			set{ pageSize = value;}
		}
		/// <summary>
		/// 分页索引
		/// </summary>
		public int PageIndex
		{
			get{ return pageIndex;}
			set{ pageIndex = value;}
		}
	}
}
