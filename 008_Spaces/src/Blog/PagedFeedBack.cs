namespace Spaces.Blog
{
    /// <summary>
    /// One page of the comments and trackbacks of a post (ParentID), or of a whole blog (BlogID).
    /// </summary>
    public struct PagedFeedBack
    {
        public int BlogID { get; set; }
        public int ParentID { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }

        public PagedFeedBack(int postID, int pageIndex, int pageSize)
        {
            BlogID = 0;
            ParentID = postID;
            PageIndex = pageIndex;
            PageSize = pageSize;
        }

        /// <summary>
        /// Cache key of the page, built from every field.
        /// </summary>
        public string Key
        {
            get { return string.Format("Spaces_PagedFeedBack_{0}_{1}_{2}_{3}", BlogID, ParentID, PageIndex, PageSize); }
        }
    }
}
