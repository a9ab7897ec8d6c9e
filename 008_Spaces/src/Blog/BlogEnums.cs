namespace Spaces.Blog
{
    /// <summary>
    /// Stored as an unsigned byte in blog_categories.CategoryType. The providers select the
    /// site-wide categories with CategoryType=6; a user's own categories keep the default 0.
    /// </summary>
    public enum BlogCategoryType : byte
    {
        Global = 6,
    }
}
