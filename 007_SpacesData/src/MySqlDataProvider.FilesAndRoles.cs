/*
 * Stores and reads data for the net disk (file keys, user files, directories and default
 * resources), the disallowed-word lists and user roles in MySQL. Each method opens its own
 * connection from GetMySqlConnection inside a using block. It then runs either a stored procedure
 * or SQL text and turns each row into an object through the DataHelp loaders. The batch methods
 * add their parameters once, then on one open connection they set new values and run the command
 * again for each item. Calls share no state except the connection source, so they can be made in
 * any order.
 */
using System;
using System.Data;
using System.Web;
using MySql.Data.MySqlClient;
using System.Collections.Generic;

namespace Spaces.Data
{
	public partial class MySqlDataProvider : ISpacesProvider, IRoleProvider, IPermissionProvider,IPhotoProvider,IClubProvider,IClubActivtity,IBankDataProvider
	{
        #region 添加云盘后加的
        #region FileKey
        /// <summary>
        /// Stores one file key through NetDisk_AddFileKey with its key, account, file ID, download
        /// count and end time. The checks reject only an exact empty string for Key or Account, so
        /// a null value passes them and goes to the procedure as it is. Nothing is returned, so a
        /// caller that needs the stored key must already hold it in fk.
        /// </summary>
        public void AddFileKey(Spaces.FileKey fk)
        {
            if (fk.Key == string.Empty)
            {
                throw new ApplicationException("FileKey不能为空");
            }
            if (fk.Account == string.Empty)
            {
                throw new ApplicationException("用户帐号不能为空");
            }
            using (MySqlConnection conn = GetMySqlConnection())
            {

                conn.Open();

                MySqlCommand cmd = new MySqlCommand("NetDisk_AddFileKey", conn);
                cmd.CommandType = CommandType.StoredProcedure;


                cmd.Parameters.Add("?FileKey", MySqlDbType.VarChar, 50).Value = fk.Key;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar, 255).Value = fk.Account;
                cmd.Parameters.Add("?FileID", MySqlDbType.Int32).Value = fk.FileID;
                cmd.Parameters.Add("?DownCount", MySqlDbType.Int32).Value = fk.DownCount;
                cmd.Parameters.Add("?EndTime",MySqlDbType.DateTime).Value  = fk.EndTime;

                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 添加用户资源之前判断当前用户是否已经有了这个资源
        /// </summary>
        public string FileKeyExists(string Account, int fileID)
        {
            // Returns the FileKey from the first row that netdisk_filekeyExists yields for this
            // account and file. If no row comes back it returns string.Empty, so callers test for
            // an empty string and not for null.
            string result = string.Empty;
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("netdisk_filekeyExists", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("?Account", MySqlDbType.VarChar, 50).Value = Account;
                cmd.Parameters.Add("?FileID", MySqlDbType.Int32).Value = fileID;

                conn.Open();
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    // Only the first row is read; the (string) cast throws if that row's FileKey
                    // column holds DBNull.
                    if (reader.Read())
                    {
                        result = (string)reader["FileKey"];

                    }
                }

            }
            return result;

        }
        #endregion

        #region UserFile

        /// <summary>
        /// Returns the single file with this ID, built by DataHelp.LoadUserFile from the first row.
        /// It returns null when NetDisk_GetFile yields no row, so callers must check for null
        /// before using the result.
        /// </summary>
        public UserFile GetFile(int fileID)
        {
            UserFile userFile = null;
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("NetDisk_GetFile", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("?FileID", MySqlDbType.Int32, 4).Value = fileID;
                conn.Open();
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        userFile = DataHelp.LoadUserFile(reader);
                    }

                }

                return userFile;

            }


        }
        /// <summary>
        /// Returns one UserFile for each row of NetDisk_GetFiles, in the order the procedure gives
        /// them. A directory with no files gives an empty list, never null.
        /// </summary>
        public List<UserFile> GetFiles(int directoryID)
        {
            List<UserFile> list = new List<UserFile>();
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("NetDisk_GetFiles", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("?DirectoryID", MySqlDbType.Int32, 4).Value = directoryID;

                conn.Open();
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        list.Add(DataHelp.LoadUserFile(reader));
                    }

                }
            }
            return list;
        }

        /// <summary>
        /// Inserts one file and then its tags, and returns the new file ID. The tags go to the
        /// database twice. First Utils.TagsToString joins them into one string for the file row.
        /// Then each tag is passed on its own to CreateTag, which needs the new file ID and so can
        /// only run after the insert has returned it.
        /// </summary>
        public int CreateFile(UserFile uf)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("NetDisk_CreateFile", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                // The procedure takes ?FileID as an output parameter, but its value is never read
                // here. The new ID comes from the first column of the first row returned by
                // ExecuteScalar.
                cmd.Parameters.Add("?FileID", MySqlDbType.Int32).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("?DirectoryID", MySqlDbType.Int32, 4).Value = uf.DirectoryID;
                cmd.Parameters.Add("?Attribute", MySqlDbType.Int32, 4).Value = uf.Attribute;
                cmd.Parameters.Add("?SourceName", MySqlDbType.VarChar, 255).Value = uf.SourceName;
                cmd.Parameters.Add("?Name", MySqlDbType.VarChar, 255).Value = uf.Name;
                cmd.Parameters.Add("?Description", MySqlDbType.String).Value = uf.Description;
                cmd.Parameters.Add("?FileSize", MySqlDbType.Int32).Value = uf.FileSize;
                cmd.Parameters.Add("?Hits", MySqlDbType.Int32, 4).Value = uf.Hits;
                cmd.Parameters.Add("?Price", MySqlDbType.Int32, 4).Value = uf.Price;
                cmd.Parameters.Add("?Tags", MySqlDbType.VarChar, 255).Value = Utils.TagsToString(uf.Tags);
                conn.Open();
                int fileID = Convert.ToInt32(cmd.ExecuteScalar());
                #region 标签
                // uf.Tags must not be null, because it is counted here. CreateTag gets this same
                // command, so it runs on the connection that is already open.
                for (int i = 0; i < uf.Tags.Count; i++)
                {
                    CreateTag(cmd, uf.Tags[i], fileID, TagType.UserFile);

                }
                #endregion
                return fileID;
            }
        }

        /// <summary>
        /// Runs the same insert as CreateFile for every item in the list, but adds the parameters
        /// once with no values and fills them on each pass over one open connection. For example,
        /// three files give three NetDisk_CreateFile calls plus their tag calls. An empty list
        /// opens the connection and runs nothing. Files stored before an exception stay stored.
        /// </summary>
        public void CreateFiles(List<UserFile> list)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("NetDisk_CreateFile", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("?FileID", MySqlDbType.Int32).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("?DirectoryID", MySqlDbType.Int32, 4);
                cmd.Parameters.Add("?Attribute", MySqlDbType.Int32, 4);
                cmd.Parameters.Add("?SourceName", MySqlDbType.VarChar, 255);
                cmd.Parameters.Add("?Name", MySqlDbType.VarChar, 255);
                cmd.Parameters.Add("?Description", MySqlDbType.String);
                cmd.Parameters.Add("?FileSize", MySqlDbType.Int32);
                cmd.Parameters.Add("?Hits", MySqlDbType.Int32, 4);
                cmd.Parameters.Add("?Price", MySqlDbType.Int32, 4);
                cmd.Parameters.Add("?Tags", MySqlDbType.VarChar, 255);
                conn.Open();

                foreach (UserFile uf in list)
                {


                    // Every insert parameter is overwritten on each pass, so no value from the
                    // previous file is carried into the next one.
                    cmd.Parameters["?DirectoryID"].Value = uf.DirectoryID;
                    cmd.Parameters["?Attribute"].Value = uf.Attribute;
                    cmd.Parameters["?SourceName"].Value = uf.SourceName;
                    cmd.Parameters["?Name"].Value = uf.Name;
                    cmd.Parameters["?Description"].Value = uf.Description;
                    cmd.Parameters["?FileSize"].Value = uf.FileSize;
                    cmd.Parameters["?Hits"].Value = uf.Hits;
                    cmd.Parameters["?Price"].Value = uf.Price;
                    cmd.Parameters["?Tags"].Value = Utils.TagsToString(uf.Tags);
                    int fileID = Convert.ToInt32(cmd.ExecuteScalar());
                    // Tags are written only after ExecuteScalar has returned this file's ID, the
                    // same order that CreateFile uses.
                    for (int i = 0; i < uf.Tags.Count; i++)
                    {
                        CreateTag(cmd, uf.Tags[i], fileID, TagType.UserFile);

                    }
                }

            }

        }
        #endregion
        #region UserDirectory

        /// <summary>
        /// Reads three result sets from NetDisk_GetUserDisk in a fixed order: the folder itself
        /// (first row only), then its subfolders, then its files. The NextResult calls must follow
        /// the order in which the procedure returns the sets. If the first set is empty,
        /// CurrentFolder keeps the value set by new UserDisk(). A missing later set leaves its list
        /// untouched.
        /// </summary>
        public UserDisk GetUserDisk(int folderID)
        {
            UserDisk ud = new UserDisk();
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("NetDisk_GetUserDisk", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("?DirectoryID", MySqlDbType.Int32).Value = folderID;
                conn.Open();
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        ud.CurrentFolder = DataHelp.LoadUserDirectory(reader);
                    }
                    
                    if (reader.NextResult())
                    {
                        while (reader.Read())
                        {
                            ud.Folders.Add(DataHelp.LoadUserDirectory(reader));
                        }
                    }
                    if (reader.NextResult())
                    {
                        while (reader.Read())
                        {
                            ud.Files.Add(DataHelp.LoadUserFile(reader));
                        }
                    }
                    
                }
                // The explicit Close comes before the return. Disposing the connection at the end
                // of the using block would close it as well.
                conn.Close();
                return ud;
            }
        }

        /// <summary>
        /// 直接使用SQL语句来从UserFiles
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public List<UserFile> GetFilesBySql(string sql)
        {
            // Runs the given text as plain SQL, since CommandType is left at its default of Text.
            // Each row is mapped with DataHelp.LoadUserFile, so the query must return the columns
            // that loader reads. The text is executed exactly as it is passed in.
            List<UserFile> list = new List<UserFile>();
            using (MySqlConnection conn = GetMySqlConnection())
            {
              
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                conn.Open();
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        list.Add(DataHelp.LoadUserFile(reader));
                    }
                    
                }
                return list;
            }
        }

        #endregion
        #region 资源推荐
        /// <summary>
        /// Creates each directory through NetDisk_CreateDirectory on one connection, with the
        /// parameters added once and filled again for each item. No new IDs are returned here. Each
        /// item's ParentID must therefore already point at an existing directory, so a freshly
        /// created directory cannot serve as parent within the same list.
        /// </summary>
        public void CreateDirectorys(List<UserDirectory> dirList)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {



                MySqlCommand cmd = new MySqlCommand("NetDisk_CreateDirectory", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                conn.Open();


                cmd.Parameters.Add("?Account", MySqlDbType.VarChar, 50);
                cmd.Parameters.Add("?Directory", MySqlDbType.VarChar, 255);
                cmd.Parameters.Add("?ParentID", MySqlDbType.Int32, 4);
                cmd.Parameters.Add("?Attribute", MySqlDbType.Int32);
                cmd.Parameters.Add("?Password", MySqlDbType.VarChar, 50);
                cmd.Parameters.Add("?Description", MySqlDbType.VarChar, 255);
                cmd.Parameters.Add("?limits", MySqlDbType.VarChar, 10);
                foreach (UserDirectory d in dirList)
                {
                    cmd.Parameters["?Account"].Value = d.Account;
                    cmd.Parameters["?Directory"].Value = d.Directory;
                    cmd.Parameters["?ParentID"].Value = d.ParentID;
                    cmd.Parameters["?Attribute"].Value = d.Attribute;
                    cmd.Parameters["?Password"].Value = d.Password;
                    cmd.Parameters["?Description"].Value = d.Description;
                    cmd.Parameters["?limits"].Value = d.Limits;
                    cmd.ExecuteNonQuery();

                }
                conn.Close();

            }
        }
        /// <summary>
        /// Passes a parent directory ID, a category directory name and a count to
        /// NetDisk_GetDefaultRes. It returns one UserFile for each row the procedure yields, in
        /// that order, and an empty list when there are none.
        /// </summary>
        public List<UserFile> GetDefaultRes(int parentID, string defaultCategory, int count)
        {
            List<UserFile> list = new List<UserFile>();
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("NetDisk_GetDefaultRes", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("?ParentID", MySqlDbType.Int32).Value = parentID;
                cmd.Parameters.Add("?Directory", MySqlDbType.VarChar).Value = defaultCategory;
                cmd.Parameters.Add("?Count", MySqlDbType.Int32).Value = count;

                conn.Open();
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        list.Add(DataHelp.LoadUserFile(reader));
                    }

                }
                conn.Close();

                return list;
            }
        }
        #endregion
        #endregion

        //管理屏蔽词

        #region IPermissionProvider 成员
        public void CreateDisallowedWords(List<string> list, CheckType check)
        {
            // Replaces the disallowed words of one check type. First spaces_DelDisallowedWords
            // clears that type. Then the same command is switched to spaces_CreateDisallowedWord
            // and run once per word. An empty list clears the type and adds nothing. Duplicate
            // words in the list are each sent to the procedure.
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("spaces_DelDisallowedWords", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?Type", MySqlDbType.Int32, 4);
                conn.Open();
                // This CheckType value is the key that GetDisallowedWords later uses to read the
                // same words back.
                cmd.Parameters["?Type"].Value = check;
                cmd.ExecuteNonQuery();

                // The word parameter is added only after the delete has run, so the delete saw
                // only ?Type. Each insert then receives both ?Type and ?DisallowedWord, because
                // ?Type stays in the collection.
                cmd.Parameters.Add("?DisallowedWord", MySqlDbType.VarChar, 255);
                cmd.CommandText = "spaces_CreateDisallowedWord";


                foreach (string disallowedWord in list)
                {
                    cmd.Parameters["?DisallowedWord"].Value = disallowedWord;
                    cmd.ExecuteNonQuery();
                }
            }

        }

        /// <summary>
        /// Returns every disallowed word stored for this check type, in the procedure's row order.
        /// The cast throws if a DisallowedWord value is DBNull.
        /// </summary>
        public List<string> GetDisallowedWords(CheckType ct)
        {
            List<string> list = new List<string>();
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("spaces_GetDisallowedWords", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?Type", MySqlDbType.Int32, 4);
                conn.Open();
                cmd.Parameters["?Type"].Value = ct;
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {

                        list.Add((string)reader["DisallowedWord"]);
                    }
                }
                return list;
            }
        }
       
        #endregion

        //用户角色
        #region IRoleProvider 成员
        public List<Role> Roles_GetRoles()
        {

            // Reads every row of spaces_roles with SELECT * and maps each one through
            // DataHelp.LoadRole. An empty table gives an empty list.
            List<Role> list = new List<Role>();

            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("Select * from spaces_roles", conn);
                cmd.CommandType = CommandType.Text;
                conn.Open();
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {


                        list.Add(DataHelp.LoadRole(reader));


                    }
                }
                return list;
            }
        }
        /// <summary>
        /// Both arguments act as optional filters. A roleID of -1 matches any ID, and an empty or
        /// null roleName matches any name. For example, (-1, "Admin") formats to "((-1=-1) or
        /// (RoleID=-1))", which is always true, so only RoleName = 'Admin' filters. A call of (4,
        /// null) matches RoleID 4 under any name. Only the first matching row is returned, or null
        /// if there is none.
        /// </summary>
        public Role Roles_GetRole(int roleID, string roleName)
        {
          
            string sql = string.Format("SELECT RoleID,RoleName ,Description FROM  spaces_roles where  (({0}=-1) or (RoleID={0})) and ((?RoleName='') or  RoleName=?RoleName)", roleID);
           
            Role r = null;
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.CommandType = CommandType.Text;
                // The roleID is an int formatted straight into the text, while the name goes
                // through the ?RoleName parameter. Null becomes an empty string so that the
                // "?RoleName=''" test matches.
                cmd.Parameters.Add("?RoleName", MySqlDbType.VarChar).Value = roleName ?? string.Empty;

                conn.Open();
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {

                        r = DataHelp.LoadRole(reader);


                    }
                }
                return r;
            }
        }

        /// <summary>
        /// Calls Roles_Create and returns its scalar result. The (int) cast unboxes, so the first
        /// column must arrive as a 32-bit integer; any other numeric type throws
        /// InvalidCastException, and a null result throws NullReferenceException.
        /// </summary>
        public int Roles_CreateRole(Role role)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {

                MySqlCommand cmd = new MySqlCommand("Roles_Create", conn);

                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("?RoleName", MySqlDbType.VarChar, 255).Value = role.Name;
                cmd.Parameters.Add("?Description", MySqlDbType.VarChar, 255).Value = role.Description;
                conn.Open();

                return (int)cmd.ExecuteScalar();

            }
        }
        /// <summary>
        /// Sets the name and description of the role whose RoleID matches. If no row matches,
        /// nothing changes and no error is raised.
        /// </summary>
        public void Roles_Update(Role role)
        {

            using (MySqlConnection conn = GetMySqlConnection())
            {
                string sql = "UPDATE  spaces_roles  SET RoleName = ?RoleName\r\n                      ,Description = ?Description\r\n                       WHERE RoleID=?RoleID";
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.Add("?RoleName", MySqlDbType.VarChar).Value = role.Name;
                cmd.Parameters.Add("?Description", MySqlDbType.VarChar).Value = role.Description;
                cmd.Parameters.Add("?RoleID", MySqlDbType.Int32).Value = role.RoleID;
                conn.Open();

                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removes the account from one role, or from all of its roles when roleID is -1. In that
        /// case "(-1=-1)" is true for every row, so Account is the only filter left. A null
        /// userName becomes an empty string, which matches only rows whose Account is empty.
        /// </summary>
        public void Roles_RemoveUserFromRole(string userName, int roleID)
        {
            string sql = @"DELETE FROM  `spaces_userinrole`  where  (({0}=-1) or (RoleID={0}))  and  Account=?Account";
            using (MySqlConnection conn = GetMySqlConnection())
            {
                string s = string.Format(sql, roleID);
                MySqlCommand cmd = new MySqlCommand(s, conn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = userName ?? string.Empty;

                conn.Open();

                cmd.ExecuteNonQuery();

            }
        }

        /// <summary>
        /// Runs the same delete once for each ID in roleIDs. The command text is rebuilt each time,
        /// while ?Account keeps its value across passes. A -1 anywhere in the array removes the
        /// account from every role. An empty array executes nothing.
        /// </summary>
        public void Roles_RemoveUserFromRoles(string userName, int[] roleIDs)
        {
            string sql = "DELETE FROM  `spaces_userinrole`   where  (({0}=-1) or (RoleID={0}))  and  Account=?Account";
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("", conn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = userName ?? string.Empty;
                conn.Open();
                foreach (int roleid in roleIDs)
                {
                    string s = string.Format(sql, roleid);
                    cmd.CommandText = s;
                    cmd.ExecuteNonQuery();
                }             

            }
        }
        /// <summary>
        /// Adds the account to a role by name through Roles_AddUserToRole. The stored procedure
        /// resolves the name to a role.
        /// </summary>
        public void AddUserToRole(string username, string roleName)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {

                MySqlCommand cmd = new MySqlCommand("Roles_AddUserToRole", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = username;
                cmd.Parameters.Add("?RoleName", MySqlDbType.VarChar).Value = roleName;
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Both arguments are comma-separated lists, and every account is paired with every role
        /// ID. For example, users "a,b" and roles "1,2" make four procedure calls. Role IDs are
        /// parsed with int.Parse inside the inner loop, so an empty or non-numeric piece, as in
        /// "1,,2", throws FormatException after the earlier pairs are already written. Account
        /// names are used as Split returns them, without trimming.
        /// </summary>
        public void AddUsersToRoles(string users, string roles)
        {
            string[] userArr = users.Split(',');
            string[] rolesArr = roles.Split(',');
            using(MySqlConnection conn=GetMySqlConnection())
            {
            MySqlCommand cmd = new MySqlCommand("Roles_AddUserToRole2", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar);
                cmd.Parameters.Add("?RoleID", MySqlDbType.Int32);
                conn.Open();
                foreach (string account in userArr)
                {
                    cmd.Parameters["?Account"].Value = account;
                    foreach (string roleid in rolesArr)
                    {
                        cmd.Parameters["?RoleID"].Value = int.Parse(roleid);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }
        /// <summary>
        /// Removes each listed account from every listed role with one DELETE per account. The role
        /// IDs are parsed to int and joined back together, so "3, 5" becomes "3,5" and the
        /// statement filters on "RoleID in (3,5)". This parsing happens before the connection
        /// opens, so a bad role ID throws before anything is deleted.
        /// </summary>
        public void RemoveUsersToRoles(string users, string roles)
        {
            string sql = "delete from  spaces_userinrole where spaces_userinrole.Account=?Account and spaces_userinrole.RoleID in ({0})";
            string[] userArr = users.Split(',');
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("", conn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar);
                string roleList = string.Join(",", Array.ConvertAll(roles.Split(','), r => int.Parse(r).ToString()));
                conn.Open();
                foreach (string account in userArr)
                {
                     // The formatted text is the same on every pass; only ?Account changes between
                     // executions.
                     var s= string.Format(sql, roleList);
                     cmd.CommandText = s;
                     cmd.Parameters["?Account"].Value = account;
                     cmd.ExecuteNonQuery();

                }
            }

        }
        /// <summary>
        /// Makes one Roles_AddUserToRole call for each role name, for a single account. The command
        /// is reused, with ?Account fixed and ?RoleName changed on each pass.
        /// </summary>
        public void AddUserToRoles(string username, string[] roles)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {

                MySqlCommand cmd = new MySqlCommand("Roles_AddUserToRole", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = username;
                cmd.Parameters.Add("?RoleName", MySqlDbType.VarChar);
                conn.Open();
                foreach (string roleName in roles)
                {
                    cmd.Parameters["?RoleName"].Value = roleName;
                    cmd.ExecuteNonQuery();
                }
            }
        }
        /// <summary>
        /// Returns the roles of the account by joining spaces_roles with the spaces_userinrole
        /// membership rows. An account with no memberships gives an empty list, and a null name is
        /// searched as an empty string.
        /// </summary>
        public List<Role> GetUserRoles(string userName)
        {
            List<Role> list = new List<Role>();
            using (MySqlConnection conn = GetMySqlConnection())
            {

                string sql = "Select r.* from `spaces_roles` r inner join `spaces_userinrole` i on (r.RoleID=i.RoleID) where i.Account=?Account";
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = userName ?? string.Empty;

                conn.Open();
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {

                        list.Add(DataHelp.LoadRole(reader));

                    }
                }
                return list;
            }
        }
        /// <summary>
        /// Deletes the role's permissions, then its memberships, then the role row, each as a
        /// separate statement on one connection. Doing it in this order leaves no permission or
        /// membership row pointing at the removed RoleID. If a later statement fails, the deletes
        /// already done remain.
        /// </summary>
        public void DeleteRole(int roleID)
        {


            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("", conn);
                cmd.CommandType = CommandType.Text;

                conn.Open();
                cmd.CommandText = string.Format("DELETE FROM spaces_permissions  WHERE RoleID={0}", roleID);
                cmd.ExecuteNonQuery();


                cmd.CommandText = string.Format("DELETE FROM  spaces_userinrole WHERE RoleID={0}", roleID);
                cmd.ExecuteNonQuery();


                cmd.CommandText = string.Format("DELETE FROM  spaces_roles   WHERE RoleID={0}", roleID);
                cmd.ExecuteNonQuery();


            }



        }
        #endregion
    }
}
