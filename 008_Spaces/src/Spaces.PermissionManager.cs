using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Spaces
{
    /// <summary>
    /// Permission management class, calculates users' permissions, for example, checks whether they have permission to comment.
    /// </summary>
    public class PermissionManager
    {
        private ApplicationType appType;
        /// <summary>
        /// Get the management object
        /// </summary>
        /// <param name="type">The application whose permissions to obtain, such as Weblog, Photo, SNS, etc.</param>
        /// <returns></returns>
        public static PermissionManager Instance(ApplicationType type)
        {
            // A new manager, with its merged role table, is built on every call. No instance is
            // kept.
            return new PermissionManager(type);
        }

        /// <summary>
        /// Get the management object to specify whether to cache it
        /// </summary>
        /// <param name="type">Application type, such as Weblog, Photo, SNS, etc.</param>
        /// <param name="isCacheable">If false, the cache is cleared, and it will be re-read from the database and stored in the cache when it is accessed next time.</param>
        /// <returns></returns>
        public static PermissionManager Instance(ApplicationType type, Boolean isCacheable)
        {
            // Removing the cache entry before construction makes the permissions load read fresh
            // data.
            if (!isCacheable)
                IFCache.Remove(IFCache.KeyWords.PermissionsKey);
            return new PermissionManager(type);
        }

        private Dictionary<String, PermissionBase> permissions = new Dictionary<string, PermissionBase>();
        private ValidatePermissionsDelegate validate = null;

        /// <summary>
        /// Constructor to synthesize permission settings for roles based on different applications, for example, the SNS section may set the blog module to a certain role and then perform a merge operation.
        /// This way higher-level roles such as administrator can be assigned the highest privileges in each module.
        /// </summary>
        /// <param name="type"></param>
        private PermissionManager(ApplicationType type)
        {
            // When the same role name appears more than once, the first PermissionBase is kept and
            // each later one is merged into it. This mutates that first object.
            List<PermissionBase> list = Permissions.GetPermssionsByApplicationType(type);
            appType = type;
            for (int i = 0; i < list.Count; i++)
            {
                String roleName = list[i].RoleName;
                if (!PermissionSet.ContainsKey(roleName))
                {
                    PermissionSet.Add(roleName, list[i]);
                }
                else
                {
                    PermissionSet[roleName].Merge(list[i]);
                }
            }
        }

        /// <summary>
        /// Application Module Type
        /// </summary>
        public ApplicationType ApplicationType
        {
            get { return appType; }
        }

        /// <summary>
        /// Return the default permission settings for role, overriding or not by default
        /// </summary>
        public virtual PermissionBase DefaultRolePermission
        {
            get { return new PermissionBase(); }
        }

        /// <summary>
        /// Collection of Roles and corresponding permission settings
        /// </summary>
        public Dictionary<String, PermissionBase> PermissionSet
        {
            get { return permissions; }
            set { permissions = value; }
        }

        /// <summary>
        /// Returns the Permission settings corresponding to the user account for caller viewing.
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public PermissionBase ResolvePermission(String account)
        {
            // DefaultRolePermission returns a new object each time, so merging into it never
            // changes the PermissionBase objects held in PermissionSet.
            PermissionBase pb = DefaultRolePermission;
            String[] roles = Roles.GetUserRoleNames(account);
            // Roles with no entry in PermissionSet are skipped. A user with no known roles gets
            // only the default permission.
            foreach (String role in roles)
            {
                if (PermissionSet.ContainsKey(role))
                {
                    pb.Merge(PermissionSet[role]);
                }
            }
            return pb;
        }

        /// <summary>
        /// Check the permission for the specified user permission
        /// </summary>
        /// <param name="account"></param>
        /// <param name="permissions"></param>
        /// <returns></returns>
        public Boolean CheckPermession(String account, Permission permissions)
        {
            PermissionBase pb = ResolvePermission(account);
            // A mask that holds the SystemAdmin bit passes every check, whatever was requested.
            if ((pb.AllowMask | Permission.SystemAdmin) == pb.AllowMask)
                return true;
            // This passes only when every requested bit is already in AllowMask. For example, mask
            // 0110 with request 0010 passes, but request 0011 gives 0111 and fails. A request of 0
            // always passes.
            return (permissions | pb.AllowMask) == pb.AllowMask;
        }

        /// <summary>
        /// Returns the PermissionBase object of the specified User, which is only used for caller viewing
        /// </summary>
        /// <param name="u"></param>
        /// <returns></returns>
        public PermissionBase ResolvePermission(User u)
        {
            return ResolvePermission(u.Account);
        }

        /// <summary>
        /// Returns the PermissionBase object of the specified User, which is only used for caller viewing
        /// </summary>
        /// <param name="u"></param>
        /// <returns></returns>
        public PermissionBase ResolvePermission(UserConfig u)
        {
            return ResolvePermission(u.Account);
        }

        /// <summary>
        /// Find the permission object for this role
        /// </summary>
        public virtual PermissionBase RolePermission(String roleName)
        {
            PermissionBase pb = null;
            // A known role returns the stored object itself, so changes to it affect
            // PermissionSet. An unknown role gets a fresh default.
            if (PermissionSet.ContainsKey(roleName))
                pb = PermissionSet[roleName];
            else
                pb = this.DefaultRolePermission;
            return pb;
        }

        /// <summary>
        /// Returns a set of roles that have specified permissions.
        /// </summary>
        /// <param name="permissions"></param>
        /// <returns></returns>
        public String[] AllowedRoles(Permission permissions)
        {
            List<String> list = new List<string>();
            foreach (String key in PermissionSet.Keys)
            {
                // Unlike CheckPermession, a role is listed if it shares any one requested bit, not
                // all of them.
                if (PermissionSet.ContainsKey(key) && (PermissionSet[key].AllowMask & permissions) != 0)
                    list.Add(key);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Whether permission settings are included
        /// </summary>
        public Boolean HasPermissions
        {
            get
            {
                // A null check is needed because the PermissionSet setter accepts null.
                return PermissionSet != null && PermissionSet.Count > 0;
            }
        }

        /// <summary>
        /// Permission verifier
        /// </summary>
        public virtual ValidatePermissionsDelegate ValidatePermissions
        {
            get { return validate; }
        }
    }
}
