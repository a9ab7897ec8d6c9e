/*
 * Holds the page index and size for a user listing, plus either a group ID or a letter; each
 * constructor sets the other one to 0 or '\0'.
 */
namespace Spaces
{
	public struct PagedUser
	{
		public int PageIndex;
		public int PageSize;
		public int GroupID;
		public char Letter;

		public PagedUser(int _pageIndex, int _pageSize, int _groupID)
		{
			PageIndex = _pageIndex;
			PageSize = _pageSize;
			GroupID = _groupID;
			Letter = '\0';
		}

		public PagedUser(int _pageIndex, int _pageSize, char _letter)
		{
			PageIndex = _pageIndex;
			PageSize = _pageSize;
			GroupID = 0;
			Letter = _letter;
		}
	}
}
