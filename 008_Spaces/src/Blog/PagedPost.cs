namespace Spaces.Blog
{
    /// <summary>
    /// One page of posts of a blog, optionally of one category or post type. Hidden (Hiding)
    /// leaves hidden posts out; a PostType of 0 and a CategoryID or BlogID below 1 add no filter.
    /// </summary>
    public struct PagedPost
    {
        public int BlogID { get; set; }
        public int CategoryID { get; set; }
        public int ParentID { get; set; }
        public PostType PostType { get; set; }
        public bool Hidden { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }

        /// <summary>
        /// The SQL Server provider's name for Hidden.
        /// </summary>
        public bool Hiding
        {
            get { return Hidden; }
            set { Hidden = value; }
        }

        /// <summary>
        /// Cache key of the page, built from every field.
        /// </summary>
        public string Key
        {
            get { return string.Format("Spaces_PagedPost_{0}_{1}_{2}_{3}_{4}_{5}_{6}", BlogID, CategoryID, ParentID, (int)PostType, Hidden, PageIndex, PageSize); }
        }
    }
}
