namespace Spaces.Blog
{
    /// <summary>
    /// One page of the posts of a blog that carry a tag. Hiding leaves hidden posts out.
    /// </summary>
    public struct PagedTag
    {
        public int BlogID { get; set; }
        public string TagName { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public bool Hiding { get; set; }

        /// <summary>
        /// Hiding is set to true, as in PagedBlogSearch.
        /// </summary>
        public PagedTag(int blogID, string tagName, int pageIndex, int pageSize)
        {
            BlogID = blogID;
            TagName = tagName;
            PageIndex = pageIndex;
            PageSize = pageSize;
            Hiding = true;
        }

        /// <summary>
        /// Cache key of the page, built from every field.
        /// </summary>
        public string Key
        {
            get { return string.Format("Spaces_PagedTag_{0}_{1}_{2}_{3}_{4}", BlogID, PageIndex, PageSize, Hiding, TagName); }
        }
    }
}
