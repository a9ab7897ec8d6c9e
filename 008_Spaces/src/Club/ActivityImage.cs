namespace Spaces.Club
{
    /// <summary>
    /// 活动图片。
    /// </summary>
    public class ActivityImage
    {
    }
}
