/*
 * Store for PermissionBase entries: add, update and remove them, and list those held for one role
 * ID and application type.
 */
using System.Collections.Generic;

namespace Spaces
{
    public interface IPermissionProvider
    {
        void UpdatePermission(PermissionBase pb);
        void RemovePermission(PermissionBase pb);
        void AddPermission(PermissionBase p);
        List<PermissionBase> GetPermssions(int roleID, ApplicationType appType);
    }
}
