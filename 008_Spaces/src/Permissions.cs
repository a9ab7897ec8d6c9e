/*
 * Manages permission records through the provider and caches only the full unfiltered list under a
 * single key. Add, update and remove each write through the provider and then drop that cache
 * entry so the next full read reloads it. The role-ID, role-name and application-type lookups
 * filter the cached full list in memory instead of querying.
 */
using System.Collections.Generic;

namespace Spaces
{
    public static class Permissions
    {
        public static void AddPermission(PermissionBase pb)
        {
            Provider.AddPermission(pb);

            IFCache.Remove(IFCache.KeyWords.PermissionsKey);
        }

        public static void UpdatePermission(PermissionBase pb)
        {
            Provider.UpdatePermission(pb);

            IFCache.Remove(IFCache.KeyWords.PermissionsKey);
        }

        public static void RemovePermission(PermissionBase pb)
        {
            Provider.RemovePermission(pb);

            IFCache.Remove(IFCache.KeyWords.PermissionsKey);
        }

        /// <summary>
        /// Only roleID -1 with ApplicationType.All uses the cache; any other pair, e.g. role 3 with
        /// All, queries the provider on every call. isCacheable false still removes the shared
        /// entry first, even for a filtered call.
        /// </summary>
        public static List<PermissionBase> GetPermssions(int roleID, ApplicationType appType, bool isCacheable)
        {
            string key = IFCache.KeyWords.PermissionsKey;
            List<PermissionBase> perms = null;

            if (!isCacheable)
            {
                IFCache.Remove(key);
            }
            if (roleID != -1 || appType != ApplicationType.All)
            {
                return Provider.GetPermssions(roleID, appType);
            }
            perms = IFCache.Get(key) as List<PermissionBase>;
            if (perms == null)
            {
                perms = Provider.GetPermssions(roleID, appType);

                // Stores the loaded list with IFCache.Max under the same key the write methods
                // remove.
                IFCache.Max(key, perms);
            }
            return perms;
        }

        public static List<PermissionBase> GetPermssions(int roleID, ApplicationType appType)
        {
            return GetPermssions(roleID, appType, true);
        }

        public static List<PermissionBase> GetPermssions(bool isCacheable)
        {
            return GetPermssions(-1,ApplicationType.All, isCacheable);
        }

        public static List<PermissionBase> GetPermssions()
        {
            return GetPermssions(true);
        }

        /// <summary>
        /// An empty result means no permission in the cached full list has that RoleID.
        /// </summary>
        public static List<PermissionBase> GetPermssionsByRoleID(int roleID)
        {
            List<PermissionBase> pes = new List<PermissionBase>();
            foreach (PermissionBase p in GetPermssions())
            {
                if (p.RoleID == roleID) pes.Add(p);
            }
            return pes;
        }
        public static List<PermissionBase> GetPermssionsByRoleName(string roleName)
        {
            List<PermissionBase> pes = new List<PermissionBase>();
            foreach (PermissionBase p in GetPermssions())
            {
                if (p.RoleName == roleName) pes.Add(p);
            }
            return pes;
        }

        public static List<PermissionBase> GetPermssionsByApplicationType(ApplicationType type)
        {
            List<PermissionBase> pes = new List<PermissionBase>();
            foreach (PermissionBase p in GetPermssions())
            {
                if (p.ApplicationType == type) pes.Add(p);
            }
            return pes;
        }



        /// <summary>
        /// Each read returns SpacesDataProvider.Instance(), so every call here reaches the same
        /// provider the other data classes use.
        /// </summary>
        public static IPermissionProvider Provider
        {
            get
            {
                return SpacesDataProvider.Instance();
            }
        }

        /// <summary>
        /// 验证权限
        /// </summary>
        /// <returns></returns>
        public static bool ValidatePermissions(PermissionManager pm, Permission permission, UserConfig uc)
        {
            // Delegates to the PermissionManager's own method, passing pm itself as the first
            // argument.
            return pm.ValidatePermissions(pm, permission, uc);
        }


    }

}
