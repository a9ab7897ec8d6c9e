/*
 * Base class for role providers that maps every IRoleProvider member to a method that throws. No
 * role data is read or stored here, so any call through this type fails until a derived class
 * supplies its own logic.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;


namespace Spaces
{
    /// <summary>
    /// None of these members is virtual or abstract. A derived class can only replace them by
    /// hiding them with "new" or by re-declaring IRoleProvider so that the interface maps to its
    /// own methods.
    /// </summary>
    public abstract class RoleProvider : IRoleProvider
    {
        #region IRoleProvider 成员


        public List<Role> Roles_GetRoles()
        {
            // This throws a plain System.Exception, not NotImplementedException, so handlers that
            // catch only NotImplementedException will not catch it. The same holds for every
            // method below.
            throw new Exception("The method or operation is not implemented.");
        }

        public Role Roles_GetRole(int roleID, string roleName)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public int Roles_CreateRole(Role role)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void Roles_Update(Role role)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void Roles_RemoveUserFromRole(string userName, int roleID)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void Roles_RemoveUserFromRoles(string userName, int[] roleIDs)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void AddUserToRole(string username, string roleName)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Unlike AddUserToRoles, this takes users and roles as single strings; the shown code
        /// gives no format for them.
        /// </summary>
        public void AddUsersToRoles(string users, string roles)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void RemoveUsersToRoles(string users, string roles)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void AddUserToRoles(string username, string[] roles)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public List<Role> GetUserRoles(string userName)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void Roles_Delete(int RoleID)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void DeleteRole(int roleID)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion
    }
}
