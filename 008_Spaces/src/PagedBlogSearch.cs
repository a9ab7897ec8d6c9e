/*
 * Carries the parameters of one paged blog-post search as a value type: keyword, blog, search
 * type, post type, page position and size, and a hidden flag.
 */
namespace Spaces
{
	public struct PagedBlogSearch
	{
		public SearchType SearchType;
		public int PageIndex;
		public int PageSize;
		public int BlogID;
		public PostType PostType;
		/// <summary>
		/// Every constructor sets this to true; only a default-initialized struct, which runs none
		/// of them, leaves it false.
		/// </summary>
		public bool Hidden;
		public string KeyWord;

		public PagedBlogSearch(string keyWord, int blogID, SearchType searchType, PostType postType, int index, int size)
		{
			PageIndex = index;
			PageSize = size;
			BlogID = blogID;
			PostType = postType;
			SearchType = searchType;
			KeyWord = keyWord;
			Hidden = true;
		}

		public PagedBlogSearch(string keyWord, int blogID, int index, int size)
		{
			PageIndex = index;
			PageSize = size;
			BlogID = blogID;
			PostType = PostType.BlogPost;
			SearchType = SearchType.Title;
			KeyWord = keyWord;
			Hidden = true;
		}

		public PagedBlogSearch(string keyWord, int index, int size)
		{
			PageIndex = index;
			PageSize = size;
			BlogID = -1;
			PostType = PostType.BlogPost;
			SearchType = SearchType.Title;
			KeyWord = keyWord;
			Hidden = true;
		}
	}
}
