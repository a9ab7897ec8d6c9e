using System;
using System.Data;
using System.IO;
using System.Collections.Generic;

namespace Spaces
{
    /// <summary>
    /// Directory management is divided into directory permission settings, directory creation, directory transfer, directory, etc.
    /// </summary>
    public static class Directorys
    {
        /// <summary>
        /// Create a directory in the database
        /// </summary>
        /// <param name="u"></param>
        public static void CreateDirectory(UserDirectory u)
        {
            // The single directory is wrapped in a list so single and batch creation share one
            // provider call.
            List<UserDirectory> list = new List<UserDirectory>();
            list.Add(u);
            CreateDirectoryList(list);
        }

        /// <summary>
        /// Create a directory in the database and also create the corresponding physical directory
        /// </summary>
        /// <param name="u"></param>
        /// <param name="isCreateDir">Whether to create a UserDirectory.Directory physical directory</param>
        public static void CreateDirectory(UserDirectory u, Boolean isCreateDir)
        {
            // The database rows are written before the folder, so a failed folder creation still
            // leaves the rows in place.
            List<UserDirectory> list = new List<UserDirectory>();
            list.Add(u);
            CreateDirectoryList(list);
            // The physical folder is made only when the caller asks and the EnableDisk setting is
            // on; either one being false skips it.
            if (isCreateDir && Config.GetConfig().EnableDisk)
                createFolder(u);
        }

        /// <summary>
        /// Get the default starting directory and music directory
        /// </summary>
        /// <param name="Account"></param>
        /// <returns></returns>
        private static List<UserDirectory> GetDefaultDirectorys(String Account)
        {
            // Every member gets two system directories: the root "/" and the configured
            // DefaultMusic path. Both carry the same Limits and password values.
            List<UserDirectory> list = new List<UserDirectory>();
            UserDirectory ud = new UserDirectory();
            ud.Directory = "/";
            ud.Attribute = DirAttribute.System;
            ud.Created = System.DateTime.Now;
            ud.Description = "";
            ud.Limits = "LR";
            ud.Password = String.Empty;
            ud.Updated = ud.Created;
            ud.Account = Account;
            list.Add(ud);

            UserDirectory ud2 = new UserDirectory();
            ud2.Directory = Config.GetConfig().DefaultMusic;
            ud2.Attribute = DirAttribute.System;
            // Both entries reuse the first timestamp, so Created and Updated are equal across the
            // pair.
            ud2.Created = ud.Created;
            ud2.Description = "";
            ud2.Limits = "LR";
            ud2.Password = String.Empty;
            ud2.Updated = ud.Created;
            ud2.Account = Account;
            list.Add(ud2);
            return list;
        }

        /// <summary>
        /// Initialize user directory
        /// </summary>
        /// <param name="account"></param>
        public static void InitUserDirectorys(String account)
        {
            List<UserDirectory> list = GetDefaultDirectorys(account);
            //create folder..
            if (Config.GetConfig().EnableDisk)
            {
                // Folders are created before any rows are written. If one throws, no database rows
                // are created for this account.
                foreach (UserDirectory ud in list)
                {
                    createFolder(ud);
                }
            }
            //create in database...
            CreateDirectoryList(list);
        }

        /// <summary>
        /// Create physical directory
        /// </summary>
        /// <param name="ud"></param>
        private static void createFolder(UserDirectory ud)
        {
            string path = string.Format("{0}\\{1}\\{2}", Config.GetConfig().UploadFilesPath, ud.Account, ud.Directory.Replace("/", "\\")).Replace('\\', '/');
            // Directory.CreateDirectory makes any missing parent folders and does nothing if the
            // folder already exists.
            Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Batch create directory
        /// </summary>
        /// <param name="list"></param>
        public static void CreateDirectoryList(List<UserDirectory> list)
        {
            SpacesDataProvider.Instance().CreateDirectorys(list);
        }

        /// <summary>
        /// Delete directory
        /// </summary>
        /// <param name="directoryID"></param>
        /// <returns></returns>
        public static int DelFolder(int directoryID)
        {
            return SpacesDataProvider.Instance().DelFolder(directoryID);
        }

        /// <summary>
        /// Get the directory under the parent directory
        /// </summary>
        /// <param name="account">Account</param>
        /// <param name="directoryID">Parent directory ID. 0 means root directory</param>
        /// <returns></returns>
        public static List<UserDirectory> GetDirectorys(String account, Int32 directoryID)
        {
            return SpacesDataProvider.Instance().GetUserDirectorys(account, directoryID);
        }

        /// <summary>
        /// Gets a directory object
        /// </summary>
        /// <param name="directoryID"></param>
        /// <returns></returns>
        public static UserDirectory GetDirectory(Int32 directoryID)
        {
            // The lookup is made by ID with an empty account.
            return SpacesDataProvider.Instance().GetUserDirectory(String.Empty, directoryID);
        }

        /// <summary>
        /// Get user root directory
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public static UserDirectory GetUserRootDirectory(String account)
        {
            // ID 0 is used here, matching the rule that a parent ID of 0 means the root directory.
            return SpacesDataProvider.Instance().GetUserDirectory(account, 0);
        }

        /// <summary>
        /// Build a directory object from a data row
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        private static UserDirectory GetDirectory(DataRowView dr)
        {
            UserDirectory ud = new UserDirectory();
            // Convert.ToInt32 and Convert.ToDateTime throw on a DBNull column, while
            // Convert.ToString turns DBNull into an empty string.
            ud.DirectoryID = Convert.ToInt32(dr["DirectoryID"]);
            ud.Account = Convert.ToString(dr["Account"]);
            ud.Directory = Convert.ToString(dr["Directory"]);
            ud.ParentID = Convert.ToInt32(dr["ParentID"]);
            // Any stored integer is cast to DirAttribute, even one that has no named member.
            ud.Attribute = (DirAttribute)Convert.ToInt32(dr["Attribute"]);
            ud.Password = Convert.ToString(dr["Password"]);
            ud.Description = Convert.ToString(dr["Description"]);
            ud.Limits = Convert.ToString(dr["limits"]);
            ud.Created = Convert.ToDateTime(dr["Created"]);
            ud.Updated = Convert.ToDateTime(dr["Updated"]);
            return ud;
        }

        /// <summary>
        /// Update the directory. The UserDirectory.DirectoryID cannot be empty
        /// </summary>
        /// <param name="ud"></param>
        public static int UpdateDirectory(UserDirectory ud)
        {
            // DirectoryID must already be set so the provider can find the row.
            return SpacesDataProvider.Instance().UpdateDirectory(ud);
        }

        /// <summary>
        /// Remove the directory with the specified ID from the List.
        /// This method is just a list operation and does not involve database operations.
        /// </summary>
        /// <param name="list">List</param>
        /// <param name="folderID">The directory ID to be deleted</param>
        public static void Remove(List<UserDirectory> list, int folderID)
        {
            if (list == null)
            {
                return;
            }
            // Only the first matching directory is removed. Returning right after List.Remove is
            // needed because continuing the foreach over a changed list throws.
            foreach (UserDirectory ud in list)
            {
                if (ud.DirectoryID == folderID)
                {
                    list.Remove(ud);
                    return;
                }
            }
        }
    }

}
