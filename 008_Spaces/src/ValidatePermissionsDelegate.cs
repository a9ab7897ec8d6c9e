namespace Spaces
{
    /// <summary>
    /// Checks whether the user holds the permission under the given manager.
    /// </summary>
    public delegate bool ValidatePermissionsDelegate(PermissionManager pm, Permission permission, UserConfig uc);
}
