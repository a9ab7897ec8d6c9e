/*
 * Empty holder for ActivityImage query parameters.
 */
namespace Spaces.Club
{
    /// <summary>
    /// ActivityImage查询参数
    /// </summary>
    public class ActivityImageQuery
    {
        public ActivityImageQuery()
        { }

    }
}
