namespace Spaces
{
    /// <summary>
    /// 授权类型，与 Config.LicenseType 比较（未授权时为 -1）
    /// </summary>
    public enum LicenseType
    {
        DorsaniaCommerceBlog = 2,
    }
}
