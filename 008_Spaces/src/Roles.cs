/*
 * Static role service that combines a provider with IFCache. The full role list is cached under
 * RolesKey. Each user's role list is cached under UserRolesKey(user) and expires after
 * IFCache.HourFactor. Name-based lookups scan these cached lists. Every write goes to the provider
 * first and then removes the cache keys it affects, so the next read reloads from the provider.
 * Creating, updating and deleting a role also clears PermissionsKey.
 */
using System;
using System.Collections.Generic;

namespace Spaces
{
    /// <summary>
    /// 角色管理类
    /// </summary>
    public class Roles
    {
        /// <summary>
        /// 获取所有角色列表
        /// </summary>
        /// <returns>获取所有角色列表</returns>
        public static List<Role> GetAllRoles()
        {
            // Defaults to reading from the cache without a forced refresh.
            return GetAllRoles(true, false);
        }

        /// <summary>
        /// 获取所有角色列表
        /// </summary>
        /// <param name="cacheable">是否从缓存中读取</param>
        /// <returns>获取所有角色列表</returns>
        public static List<Role> GetAllRoles(bool cacheable)
        {
            return GetAllRoles(cacheable, false);
        }

        /// <summary>
        /// 获取所有角色列表
        /// </summary>
        /// <returns>获取所有角色列表</returns>
        public static List<Role> GetAllRoles(bool cacheable, bool flush)
        {
            // Either flag removes the cached list, so the Get below misses and reloads from the
            // provider. For example, GetAllRoles(false) removes the entry, reads null, loads from
            // Provider, then caches the fresh list for later calls.
            if (flush || !cacheable)
            {
                IFCache.Remove(IFCache.KeyWords.RolesKey);
            }
            List<Role> list = null;
            string key = IFCache.KeyWords.RolesKey;
            list = IFCache.Get(key) as List<Role>;
            if (list == null)
            {
                list = Provider.Roles_GetRoles();
                // The loaded list is stored so the next call with cacheable true skips the
                // provider.
                IFCache.Max(key, list);
            }
            return list;
        }

        /// <summary>
        /// 获取所有角色名称
        /// </summary>
        /// <returns>所有角色名称列表</returns>
        public static string[] GetAllRoleNames()
        {
            List<string> list = new List<string>();
            // Names come from the cached role list, in the same order.
            List<Role> roles = Roles.GetAllRoles();
            foreach (Role r in roles)
            {
                list.Add(r.Name);
            }
            return list.ToArray();
        }

        /// <summary>
        /// 取指定名称的角色
        /// </summary>
        /// <param name="name">角色名称</param>
        /// <returns>角色对象</returns>
        public static Role GetRole(string name)
        {
            // The == match is ordinal and case-sensitive. The first match is returned; an unknown
            // name returns null.
            List<Role> roles = GetAllRoles();
            foreach (Role r in roles)
            {
                if (r.Name == name)
                    return r;
            }
            return null;
        }

        /// <summary>
        /// 取得角色对象
        /// </summary>
        /// <param name="roleID">角色ID</param>
        /// <returns>角色对象</returns>
        public static Role GetRole(int roleID)
        {
            // Goes straight to the provider with a null name, skipping the role cache.
            return SpacesDataProvider.Instance().Roles_GetRole(roleID, null);
        }

        /// <summary>
        /// 根据角色名称取得对象
        /// </summary>
        /// <param name="name">角色名称</param>
        /// <returns>角色对象</returns>
        public static Role GetRoleByName(string name)
        {
            // Passes -1 as the ID along with the name; this also skips the cache.
            return SpacesDataProvider.Instance().Roles_GetRole(-1, name);
        }

        /// <summary>
        /// 更新角色
        /// </summary>
        /// <param name="r">角色对象</param>
        public static void UpdateRole(Role r)
        {
            // The store is updated before the role and permission caches are dropped, so a read in
            // between still sees the old cached data rather than nothing.
            SpacesDataProvider.Instance().Roles_Update(r);
            IFCache.Remove(IFCache.KeyWords.RolesKey);
            IFCache.Remove(IFCache.KeyWords.PermissionsKey);

        }

        /// <summary>
        /// 将用户加入到指定角色中
        /// </summary>
        /// <param name="users">用户列表，用逗号分割</param>
        /// <param name="roles">角色列表，用逗号分割</param>
        public static void AddUsersToRoles(string users, string roles)
        {
            // The provider receives the raw comma-separated strings. After that, a null users
            // string ends the method before any cache work. Otherwise each piece from the split,
            // used as-is, clears its own per-user entry; for example, "a,b" clears the keys for
            // "a" and "b".
            SpacesDataProvider.Instance().AddUsersToRoles(users, roles);
            if (users == null)
                return;
            foreach (string u in users.Split(','))
            {
                IFCache.Remove(IFCache.KeyWords.UserRolesKey(u));
            }
        }

        /// <summary>
        /// 将用户从指定角色中删除
        /// </summary>
        /// <param name="users">用户列表，用逗号分割</param>
        /// <param name="roles">角色列表，用逗号分割</param>
        public static void RemoveUsersToRoles(string users, string roles)
        {
            SpacesDataProvider.Instance().RemoveUsersToRoles(users, roles);
            // There is no null guard here, so users must not be null.
            foreach (string u in users.Split(','))
            {
                IFCache.Remove(IFCache.KeyWords.UserRolesKey(u));
            }

        }

        /// <summary>
        /// 将用户从指定角色中删除
        /// </summary>
        /// <param name="userName">用户编号</param>
        /// <param name="roleName">角色名称</param>
        public static void RemoveUserFromRole(string userName, string roleName)
        {
            // The name is resolved through the cached role list; an unknown name does nothing.
            Role r = Roles.GetRole(roleName);
            if (r == null)
                return;
            RemoveUserFromRole(userName, r.RoleID);
        }

        /// <summary>
        /// 将用户从指定角色中删除
        /// </summary>
        /// <param name="userName">用户编号</param>
        /// <param name="roleNames">角色名称数组</param>
        public static void RemoveUserFromRoles(string userName,
            string[] roleNames)
        {
            List<Role> roles = Roles.GetAllRoles();
            List<int> roleIDs = new List<int>();
            foreach (Role r in roles)
            {
                // Keeps only roles with a positive ID whose name is in roleNames. For example,
                // roles Admin (3) and Guest (0) with roleNames {"Admin","Guest"} give [3]. A null
                // roleNames gives an empty array, which is still sent to the provider.
                if (r.RoleID > 0 && roleNames != null && Array.IndexOf(roleNames, r.Name) >= 0)
                    roleIDs.Add(r.RoleID);
            }
            RemoveUserFromRoles(userName, roleIDs.ToArray());
        }

        /// <summary>
        /// 将用户从指定角色中删除
        /// </summary>
        /// <param name="userName">用户编号</param>
        /// <param name="roleID">角色ID</param>
        public static void RemoveUserFromRole(string userName, int roleID)
        {
            Provider.Roles_RemoveUserFromRole(userName, roleID);
            // Only this user's cached role list is dropped; the global role list does not change.
            IFCache.Remove(IFCache.KeyWords.UserRolesKey(userName));
        }

        /// <summary>
        /// 将用户从指定角色中删除
        /// </summary>
        /// <param name="userName">用户编号</param>
        /// <param name="roleIDs">角色ID数组</param>
        public static void RemoveUserFromRoles(string userName, int[] roleIDs)
        {
            Provider.Roles_RemoveUserFromRoles(userName, roleIDs);
            IFCache.Remove(IFCache.KeyWords.UserRolesKey(userName));
        }

        /// <summary>
        /// 将用户从所有角色中删除
        /// </summary>
        /// <param name="userName">用户编号</param>
        public static void RemoveUserAllRoles(string userName)
        {
            // Uses the single-role overload with -1 as the role ID.
            RemoveUserFromRole(userName, -1);
        }

        /// <summary>
        /// 创建角色
        /// </summary>
        /// <param name="role">角色对象</param>
        public static void CreateRole(Role role)
        {
            // The role is created first, then the role and permission caches are cleared so both
            // reload with it included.
            Provider.Roles_CreateRole(role);
            IFCache.Remove(IFCache.KeyWords.RolesKey); 
            IFCache.Remove(IFCache.KeyWords.PermissionsKey);
        }

        /// <summary>
        /// 判断用户是否属于某个角色
        /// </summary>
        /// <param name="username">用户名</param>
        /// <param name="roleName">角色名称</param>
        /// <returns>是否属于某个角色</returns>
        public static bool IsUserInRole(string username,string roleName)
        {
            // Uses the cached per-user list, so the answer can lag the store until that entry
            // expires or is removed. Names match case-sensitively.
            List<Role> roles = Roles.GetUserRoles(username);
            foreach (Role r in roles)
            {
                if (r.Name == roleName)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 删除角色
        /// </summary>
        /// <param name="roleID">角色ID</param>
        public static void DeleteRole(int roleID)
        {
            // Same provider as Provider; both caches are cleared after deletion.
            Roles.Provider.DeleteRole(roleID);
            IFCache.Remove(IFCache.KeyWords.RolesKey); 
            IFCache.Remove(IFCache.KeyWords.PermissionsKey);
        }

        /// <summary>
        /// 删除角色
        /// </summary>
        /// <param name="roleName">角色名称</param>
        public static void DeleteRole(string roleName)
        {
            // An unknown name does nothing.
            Role r = GetRole(roleName);
            if (r != null)
                DeleteRole(r.RoleID);
        }

        /// <summary>
        /// 获取用户角色
        /// </summary>
        /// <param name="userName">用户名</param>
        /// <returns>角色名称列表</returns>
        public static string[] GetUserRoleNames(string userName)
        {
            return GetUserRoleNames(userName,true);
        }

        /// <summary>
        /// 获取用户角色
        /// </summary>
        /// <param name="userName">用户名</param>
        /// <param name="cacheable">是否从缓存中读取</param>
        /// <returns>角色名称列表</returns>
        public static string[] GetUserRoleNames(string userName,bool cacheable)
        {
            // Role names are returned in the order of the user's role list.
            List<Role> roles = GetUserRoles(userName, cacheable);
            List<string> list = new List<string>();
            foreach (Role r in roles)
            {
                list.Add(r.Name);
            }
            return list.ToArray();
        }

        /// <summary>
        /// 获取用户角色
        /// </summary>
        /// <param name="userName">用户名</param>
        /// <returns>角色对象列表</returns>
        public static List<Role> GetUserRoles(string userName) {
            return GetUserRoles(userName, true);
        }

        /// <summary>
        /// 获取用户角色
        /// </summary>
        /// <param name="userName">用户名</param>
        /// <param name="cacheable">是否从缓存中读取</param>
        /// <returns>角色对象列表</returns>
        public static List<Role> GetUserRoles(string userName, bool cacheable)
        {
            List<Role> roles = null;
            string key = IFCache.KeyWords.UserRolesKey(userName);
            // With cacheable false the entry is removed, forcing a reload. The reloaded list is
            // still stored below.
            if (!cacheable) IFCache.Remove(key); 
            roles = IFCache.Get(key) as List<Role>;
            if (roles == null)
            {
                roles = Provider.GetUserRoles(userName);
                // The entry expires after IFCache.HourFactor, unlike the full role list.
                IFCache.Insert(key, roles, IFCache.HourFactor);
            }
            return roles;
        }

        /// <summary>
        /// 将用户加入到指定角色中
        /// </summary>
        /// <param name="username">用户名</param>
        /// <param name="roleName">角色名称</param>
        public static void AddUserToRole(string username,string roleName)
        {
            // The provider write comes first, then this user's cached roles are cleared.
            Provider.AddUserToRole(username, roleName);
            IFCache.Remove(IFCache.KeyWords.UserRolesKey(username));
        }

        /// <summary>
        /// 创建角色
        /// </summary>
        /// <param name="roleName">角色名称</param>
        public static void CreateRole(string roleName)
        {
            Role role = new Role();
            role.Name=roleName;
            role.Description=string.Empty;
            // Forwards to the two-argument overload with an empty description, which builds the
            // Role and stores it.
            Roles.CreateRole(roleName,"");
        }

        /// <summary>
        /// 创建角色
        /// </summary>
        /// <param name="roleName">角色名称</param>
        /// <param name="description">角色描述</param>
        public static void CreateRole(string roleName, string description)
        {
            Role role = new Role();
            role.Name = roleName;
            role.Description = description;
            // The chain ends in CreateRole(Role), so the cache is cleared there.
            Roles.CreateRole(role);
        }

        /// <summary>
        /// 将用户加入到指定角色中
        /// </summary>
        /// <param name="username">用户名</param>
        /// <param name="roleNames">角色名称列表</param>
        public static void AddUserToRoles(string username, string[] roleNames)
        {
            Provider.AddUserToRoles(username, roleNames);
            IFCache.Remove(IFCache.KeyWords.UserRolesKey(username));
        }

        /// <summary>
        /// 判断角色是否存在
        /// </summary>
        /// <param name="roleName">角色名称</param>
        /// <returns>角色是否存在</returns>
        public static bool RoleExists(string roleName)
        {
            // A linear, case-sensitive scan over the cached names.
            string[] roles = GetAllRoleNames();
            foreach (string name in roles)
            {
                if (name == roleName)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 获取指定用户角色，如果为游客，则返回null
        /// </summary>
        /// <param name="user">用户</param>
        /// <returns>用户角色列表</returns>
        public static string[] GetRolesFromPrinciple(System.Security.Principal.IPrincipal user)
        {
            // The identity name is passed through the cached per-user lookup as it is.
            string username = user.Identity.Name;
            return GetUserRoleNames(username);
        }

        /// <summary>
        /// 权限提供者
        /// </summary>
        public static IRoleProvider Provider
        {
            get
            {
                // Each access calls SpacesDataProvider.Instance() and exposes it through
                // IRoleProvider, so calls through Provider and direct
                // SpacesDataProvider.Instance() calls reach the same provider.
                return SpacesDataProvider.Instance();
            }
        }
    }
}
