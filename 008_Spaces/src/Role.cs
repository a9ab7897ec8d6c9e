/*
 * Holds a role's number, name and description as plain properties.
 */
namespace Spaces
{
    /// <summary>
    /// 角色。
    /// </summary>
    public class Role
    {
        public int RoleID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
