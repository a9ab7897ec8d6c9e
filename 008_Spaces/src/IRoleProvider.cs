/*
 * Role storage contract: list, read, create, update and delete roles, and add or remove users by
 * user name, role name or role ID.
 */
using System.Collections.Generic;

namespace Spaces
{
    public interface IRoleProvider
    {
        List<Role> Roles_GetRoles();
        Role Roles_GetRole(int roleID, string roleName);
        int Roles_CreateRole(Role role);
        void Roles_Update(Role role);
        void Roles_RemoveUserFromRole(string userName, int roleID);
        void Roles_RemoveUserFromRoles(string userName, int[] roleIDs);
        void AddUserToRole(string username, string roleName);
        /// <summary>
        /// AddUsersToRoles and RemoveUsersToRoles take single strings for users and roles, unlike
        /// AddUserToRoles, which takes a string array.
        /// </summary>
        void AddUsersToRoles(string users, string roles);
        void RemoveUsersToRoles(string users, string roles);
        void AddUserToRoles(string username, string[] roles);
        List<Role> GetUserRoles(string userName);
        void DeleteRole(int roleID);
    }
}
