/*
 * Models and helpers for blog posts, comments, tag lookups, paged queries and role permissions.
 * BlogTopic holds a post together with its rank tallies and comments, and it recomputes rating
 * figures from those lists on every read. The query classes carry paging and filter values, and
 * some setters pass text through Utils.SqlInput before storing it. Tags reads tag lists through
 * IFCache and falls back to SpacesDataProvider on a miss. It stores each result with its record
 * count so that query.TotalRecords is filled on both cache hits and misses. PermissionBase keeps a
 * Permission flag mask and changes it with bitwise operations.
 */
namespace Spaces
{
	using System;
	using System.Collections.Generic;
 
	/// <summary>
	/// Ranks and Comments are created in the constructor and have no setters, so callers add to
	/// these lists in place; they are never null after construction.
	/// </summary>
	public class BlogTopic
	{
		private WeblogPost topic;
		public WeblogPost Topic
		{
			get
			{
				return topic;
			}
			set
			{
				topic = value;
			}
		}

		private List<RankInfo> ranks;
		public List<RankInfo> Ranks
		{
			get
			{
				return ranks;
			}
		}

		private List<BlogComment> comments;
		public List<BlogComment> Comments
		{
			get
			{
				return comments;
			}
		}

		public BlogTopic()
		{
			ranks = new List<RankInfo>();
			comments = new List<BlogComment>();
		}

		public int NumComments
		{
			get
			{
				return comments.Count;
			}
		}

		/// <summary>
		/// Adds up NumOfPeople over every rank entry and returns 0 for an empty list; for entries
		/// (rank 5, 3 people) and (rank 4, 2 people) it returns 5.
		/// </summary>
		public int RatingOfPeople
		{
			get
			{
				int num = 0;
				foreach (RankInfo info in ranks)
				{
					num += info.NumOfPeople;
				}
				return num;
			}
		}

		/// <summary>
		/// Returns the Rank of the entry with the most people, not the head count itself. Because
		/// the test is a strict less-than, a tie keeps the earlier entry: (5, 3 people), (4, 3
		/// people), (2, 1 person) gives 5. An empty list, or one where every count is zero, gives
		/// 0.
		/// </summary>
		public int BestMaxOfRank
		{
			get
			{
				int num = 0;
				int res = 0;
				foreach (RankInfo info in ranks)
				{
					if (num < info.NumOfPeople)
					{
						num = info.NumOfPeople;
						res = info.Rank;
					}
				}
				return res;
			}
		}

		/// <summary>
		/// Weighted sum of Rank times NumOfPeople; for (5, 3 people) and (4, 2 people) it is 15 + 8
		/// = 23. An empty list gives 0.
		/// </summary>
		public int TotalPoint
		{
			get
			{
				int res = 0;
				foreach (RankInfo info in ranks)
				{
					res += info.Rank*info.NumOfPeople;
				}
				return res;
			}
		}
	}

	/// <summary>
	/// Plain record for a comment, with no validation on any field.
	/// </summary>
	public class BlogComment
    {
        private int id;
        public int ID
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }
        private int parentID;
        public int ParentID
        {
            get
            {
                return parentID;
            }
            set
            {
                parentID = value;
            }
        }

        private string title;
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }
        private string titleURL;
        public string TitleUrl
        {
            get
            {
                return titleURL;
            }
            set
            {
                titleURL = value;
            }
        }
        private string author;
        public string Author
        {
            get
            {
                return author;
            }
            set
            {
                author = value;
            }
        }
        private string link;
        public string Link
        {
            get
            {
                return link;
            }
            set
            {
                link = value;
            }
        }
        private PostType postType;
        public PostType PostType
        {
            get
            {
                return postType;
            }
            set
            {
                postType = value;
            }
        }
        private DateTime dateAdded;
        public DateTime DateAdded
        {
            get
            {
                return dateAdded;
            }
            set
            {
                dateAdded = value;
            }
        }
        private string content;
        public string Content
        {
            get
            {
                return content;
            }
            set
            {
                content = value;
            }
        }
        public bool HasTitleUrl
        {
            get
            {
                // Only the empty string counts as having no title URL, so a null TitleUrl makes
                // this return true.
                return TitleUrl != string.Empty;
            }
        }
    }
}
namespace Spaces
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// KeyWord and Tag store the result of Utils.SqlInput rather than the assigned text.
    /// TotalRecords is an output that the Tags methods write back after a lookup.
    /// </summary>
    public class PageQuery
    {
        private string keyWord = null;
        public string KeyWord
        {
            get
            {
                return keyWord;
            }
            set
            {
                keyWord = Utils.SqlInput(value);
            }
        }

        private string tag;
        public string Tag
        {
            get
            {
                return tag;
            }
            set
            {
                tag = Utils.SqlInput(value);
            }
        }

        // page
        public int PageIndex = 1;
        public int PageSize = 20;
        public string Account;

        /// <summary>
        /// Set by Tags.GetTagPaged and Tags.SearchTags from the cached record count, whether the
        /// data came from the cache or the provider.
        /// </summary>
        public int TotalRecords = 0;

        // date
        public bool SearchDateCreated = false;
        public DateTime StartDateTime;
        public DateTime EndDateTime;

        // TagType
        public TagType TagType = TagType.BlogTopic;
    }

    /// <summary>
    /// Pairs a cached result with its record count, so that a cache hit can restore the total
    /// without calling the provider again.
    /// </summary>
    public class CacherObj<T>
    {
        private T _data;

        public T Data
        {
            get { return _data; }
            set { this._data = value; }
        }
        public int RecordCount = 0;

        public CacherObj()
        { }
        public CacherObj(T data, int records)
        {
            this.Data = data;
            this.RecordCount = records;
        }
    }

    public static class Tags
    {
        /// <summary>
        /// The cache key is built from the tag, type and count as passed in. On a miss the provider
        /// receives the tag after one more pass through Utils.SqlInput, and the list is stored for
        /// 60 in IFCache's time units. A null result from the provider reads as a miss on the next
        /// call.
        /// </summary>
        public static List<TagItem> RelationsToTag(string tag, TagType type, int count)
        {
            string cacheKey = IFCache.KeyWords.RelationsToTagKey(tag, type, count);
            List<TagItem> list = IFCache.Get(cacheKey) as List<TagItem>;
            if (list == null)
            {
                list = SpacesDataProvider.Instance().Tag_RelationsTo(Utils.SqlInput(tag), type, count);
                IFCache.Insert(cacheKey, list, 60);
            }
            return list;
        }

        /// <summary>
        /// The tag goes through Utils.SqlInput here, and RelationsToTag applies it once more before
        /// calling the provider. The weblog, file, photo and forum variants differ only in the
        /// TagType they pass.
        /// </summary>
        public static List<TagItem> RelToTagByWeblog(string tag, int count)
        {
            return Tags.RelationsToTag(Utils.SqlInput(tag), TagType.BlogTopic, count);
        }

        public static List<TagItem> RelToTagByFiles(string tag, int count)
        {
            return Tags.RelationsToTag(Utils.SqlInput(tag), TagType.File, count);
        }

        public static List<TagItem> RelToTagByPhotos(string tag, int count)
        {
            return Tags.RelationsToTag(Utils.SqlInput(tag), TagType.Photo, count);
        }

        public static List<TagItem> RelToTagByForums(string tag, int count)
        {
            return Tags.RelationsToTag(Utils.SqlInput(tag), TagType.Forum, count);
        }

        public static List<TagItem> GetTagPaged(PageQuery query)
        {
            // The key uses only PageIndex, PageSize, TagType and KeyWord; Tag, Account and the
            // date fields do not affect it. Page 2, size 20, BlogTopic and keyword "net" give
            // "tt_2_20_BlogTopic_net".
            string tagKey = string.Format("tt_{0}_{1}_{2}_{3}", query.PageIndex, query.PageSize, query.TagType, query.KeyWord);
            CacherObj<List<TagItem>> obj = IFCache.Get(tagKey) as CacherObj<List<TagItem>>;

            if (obj == null)
            {
                obj = new CacherObj<List<TagItem>>();
                // A non-empty keyword routes to the provider's search, and a null or empty one
                // routes to the plain paged listing.
                if (!string.IsNullOrEmpty(query.KeyWord))
                    obj.Data = SpacesDataProvider.Instance().SearchTags(query);
                else
                    obj.Data = SpacesDataProvider.Instance().GetTagPage(query);

                // Read after the provider call, so the provider's write to query.TotalRecords is
                // what gets cached with the list.
                obj.RecordCount = query.TotalRecords;
                // Cached for 600, ten times longer than the related-tag lists.
                IFCache.Insert(tagKey, obj, 600);
            }
            // Copies the count back into the caller's query on both paths, so callers can rely on
            // TotalRecords after the call.
            query.TotalRecords = obj.RecordCount;
            return obj.Data;
        }

        /// <summary>
        /// Builds its key in the same format as GetTagPaged, so the two methods read and write the
        /// same cache entries for equal query values.
        /// </summary>
        public static List<TagItem> SearchTags(PageQuery query)
        {
            string tagKey = string.Format("tt_{0}_{1}_{2}_{3}", query.PageIndex, query.PageSize, query.TagType, query.KeyWord);
            CacherObj<List<TagItem>> obj = IFCache.Get(tagKey) as CacherObj<List<TagItem>>;

            if (obj == null)
            {
                obj = new CacherObj<List<TagItem>>();
                obj.Data = SpacesDataProvider.Instance().SearchTags(query);

                obj.RecordCount = query.TotalRecords;
                IFCache.Insert(tagKey, obj, 600);
            }
            query.TotalRecords = obj.RecordCount;
            return obj.Data;
        }

        /// <summary>
        /// Pass-through methods that keep tag-based file and photo paging reachable from Tags.
        /// </summary>
        public static List<UserFile> GetFilePageByTag(PageQuery query)
        {
            return Files.GetPageByTag(query);
        }

        public static List<Photo> GetPhotoPageByTag(PageQuery query)
        {
            return Photos.GetPageByTag(query);
        }
    }

    /// <summary>
    /// Permission
    /// </summary>
    public class PermissionBase
    {
        private int roleID;
        /// <summary>
        /// Role ID.
        /// </summary>
        public int RoleID
        {
            get { return roleID; }
            set { roleID = value; }
        }

        private string roleName;
        /// <summary>
        /// Role name.
        /// </summary>
        public string RoleName
        {
            get { return roleName; }
            set { roleName = value; }
        }

        private Permission allowMask;
        /// <summary>
        /// Allow mask.
        /// </summary>
        public Permission AllowMask
        {
            get { return allowMask; }
            set { allowMask = value; }
        }

        private ApplicationType appType = ApplicationType.Unknown;
        /// <summary>
        /// Application Type.
        /// </summary>
        public ApplicationType ApplicationType
        {
            get { return appType; }
            set { appType = value; }
        }

        /// <summary>
        /// Checks if a mask bit is set.
        /// </summary>
        public bool GetBit(Permission mask)
        {
            bool ret = false;
            // True only when every bit in mask is set. With allowMask 0101, mask 0100 gives true
            // and mask 0110 gives false. A zero mask always gives true.
            if ((allowMask & mask) == mask)
                ret = true;
            return ret;
        }

        /// <summary>
        /// Sets a mask bit to true.
        /// </summary>
        public void SetBit(Permission mask)
        {
            // Turns on the given bits and leaves all others unchanged.
            allowMask |= mask;
        }

        /// <summary>
        /// Sets a mask bit to false.
        /// </summary>
        public void Deny(Permission mask)
        {
            // Clears only the bits in mask, because ~mask keeps every other bit.
            allowMask &= ~mask;
        }

        /// <summary>
        /// Merges two role.
        /// </summary>
        public void Merge(PermissionBase permissionBase)
        {
            // Combines with a bitwise OR, so a merge can add permissions but never remove them.
            // RoleID, RoleName and ApplicationType keep their own values.
            allowMask |= permissionBase.AllowMask;
        }
    }
}

namespace Spaces.Video
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Search all videos
	/// </summary>
	public class VideoQuery
	{
		public string SearchText;
		public string Name;
		public string Extension;

		public string Account;

		/// <summary>
		/// Always returns string.Empty, whatever the other fields hold.
		/// </summary>
		public string Key
		{
			get { return string.Empty; }
		}
		public string CategoryName;

		public string Tag;
		/// <summary>
		/// Tag holds a single tag and Tags a list. Tags is never created here, so it is null until
		/// a caller sets it.
		/// </summary>
		public List<string> Tags;

		/// <summary>
		/// Item index for this request.
		/// </summary>
		public int PageIndex = 1;

		/// <summary>
		/// Number of items per page.
		/// </summary>
		public int PageSize = 20;

		public SortVideosBy SortBy = SortVideosBy.DateCreated;

		public SortOrder Order = SortOrder.Descending;

		public bool SearchDateCreated = false;

		/// <summary>
		/// With MinValue and MaxValue as defaults, the date range covers all dates until a caller
		/// narrows it.
		/// </summary>
		public DateTime StartDateCreated = DateTime.MinValue;

		public DateTime EndDateCreated = DateTime.MaxValue;

		/// <summary>
		/// Total items after query.
		/// </summary>
		public int TotalRecords = 0;

		public bool IsCover = false;
	}
}

namespace Spaces
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// "*" in Tag and Account, and -1 in PostID, BlogID and CategoryID, are the defaults for unset
    /// filters.
    /// </summary>
    public class BlogThreadQuery
    {
        #region Query Conditions
        private string tag = "*";
        public string Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        /// <summary>
        /// Item index for this request.
        /// </summary>
        private int pageIndex = 1;
        public int PageIndex
        {
            get { return pageIndex; }
            set { pageIndex = value; }
        }

        /// <summary>
        /// Number of items per page.
        /// </summary>
        private int pageSize = 10;
        public int PageSize
        {
            get { return pageSize; }
            set { pageSize = value; }
        }

        private int postID = -1;
        public int PostID
        {
            get { return postID; }
            set { postID = value; }
        }

        /// <summary>
        /// Writing this public field directly stores the value as given. Only the KeyWord setter
        /// passes it through Utils.SqlInput.
        /// </summary>
        public string keyWord;
        public string KeyWord
        {
            get { return keyWord; }
            set
            { keyWord = Utils.SqlInput(value); }
        }
        public SearchType SearchType = SearchType.Title;

        public SortOrder Order = SortOrder.Descending;

        private string account = "*";
        /// <summary>
        /// Post author or * for all post authors.
        /// </summary>
        public string Account
        {
            get { return account; }
            set { account = value; }
        }

        private int totalRecords = 0;
        /// <summary>
        /// Total posts matching this query.
        /// </summary>
        public int TotalRecords
        {
            get { return totalRecords; }
            set { totalRecords = value; }
        }

        private PostType postType = PostType.BlogPost;
        public PostType PostType
        {
            get { return postType; }
            set { postType = value; }
        }

        public BlogThreadSortBy BlogThreadSortBy = BlogThreadSortBy.MostRecent;

        private int blogID = -1;
        public int BlogID
        {
            get { return blogID; }
            set { blogID = value; }
        }

        private int categoryID = -1;
        public int CategoryID
        {
            get { return categoryID; }
            set { categoryID = value; }
        }

        public int ParentID = 0;

        public bool Hidden = false;
        #endregion

        #region Constructors
        /// <summary>
        /// Leaves CategoryID at -1; the overload below also sets the category.
        /// </summary>
        public BlogThreadQuery(int _BlogID, int _PageIndex, int _PageSize, PostType type)
        {
            blogID = _BlogID;
            pageIndex = _PageIndex;
            pageSize = _PageSize;
            postType = type;   
        }

        public BlogThreadQuery(int _BlogID, int _CategoryID, int _PageIndex, int _PageSize, PostType type)
        {
            blogID = _BlogID;
            pageIndex = _PageIndex;
            pageSize = _PageSize;
            categoryID = _CategoryID;
            postType = type;
        }

        #endregion

        public string Key
        {
            get
            {
                // PostID and ParentID are not part of the key, so queries differing
                // only in those map to the same cache entry.
                return string.Format("{0}_pi:{1}_ps:{2}_cate:{3}_py:{4}_tag:{5}_bby:{6}_or:{7}_h:{8}:ID{9}:kw{10}:st{11}",
                        IFCache.KeyWords.WeblogPaged(account),
                        pageIndex, pageSize,
                        categoryID, postType, tag,
                        this.BlogThreadSortBy, Order, Hidden, blogID, keyWord, SearchType);
            }
        }
    }
}
