/*
 * Holds a tag name with its reference count; data only.
 */
namespace Spaces
{
    /// <summary>
    /// 标签及其引用次数。
    /// </summary>
    public class TagItem
    {
        public string TagName { get; set; }
        public int RefCount { get; set; }
    }
}
