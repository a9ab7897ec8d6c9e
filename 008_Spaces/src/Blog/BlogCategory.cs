/*
 * Data record of a blog category. ParentID points to another category, and CategoryType Global
 * marks site-wide categories rather than a user's own.
 */
namespace Spaces.Blog
{
    /// <summary>
    /// 日志分类。
    /// </summary>
    public class BlogCategory
    {
        public int CategoryID { get; set; }
        public int BlogID { get; set; }
        public int ParentID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public BlogCategoryType CategoryType { get; set; }
    }
}
