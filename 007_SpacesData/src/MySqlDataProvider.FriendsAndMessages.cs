/*
 * Data access over MySQL for user search and paging, friends, private messages, user domains,
 * saved layouts, payment orders, ratings, blog categories, visit logging and role permissions.
 * Each public method opens its own connection from GetMySqlConnection inside a using block and
 * runs one command or one batch. It maps rows through the DataHelp loaders or loads them into a
 * DataView. The paged user queries first run a count into query.TotalRecords and then fetch one
 * LIMIT page on the same command, so the caller reads the total from the query object it passed
 * in. Text values are mostly bound as ?Name parameters, while int and enum values and some dates
 * are formatted straight into the SQL text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using Spaces.Blog;
using MySql.Data.MySqlClient;

namespace Spaces.Data {
    public partial class MySqlDataProvider : ISpacesProvider, IRoleProvider, IPermissionProvider,
        IPhotoProvider,IClubProvider,IClubActivtity,IBankDataProvider {
        #region  user quert
        /// <summary>
        /// Runs the tail from GetSearchUsersSQL twice on one command. The first run is a count
        /// stored in query.TotalRecords. The second fetches one page, with the user's roles from
        /// f_UserRoles as RoleNames. When the count is below 1 it returns a DataView whose table
        /// has no columns, so callers should check TotalRecords or the row count before reading
        /// columns.
        /// </summary>
        public DataView SearchUsers(UserQuery query) {
            string innerSQL = GetSearchUsersSQL(query);

            string sqlCount = string.Format("SELECT count(u.Account) {0}",innerSQL);

            // The offset is (PageIndex - 1) * PageSize, so PageIndex 3 with PageSize 20 gives
            // limit 40,20 and PageIndex 1 starts at row 0. innerSQL already ends with the ORDER
            // BY, so LIMIT lands after it as MySQL requires.
            string sql = string.Format(@"SELECT u.Account,u.Username,u.NickName,u.avatarImage,u.DateLastLogin,u.GroupID,u.Recommend,u.Created,u.regIP,u.LastIP,u.Email,u.Title
, f_UserRoles(u.Account) as RoleNames {0} limit {1},{2} ", innerSQL, (query.PageIndex - 1) * query.PageSize, query.PageSize);
            DataView dv = new DataView();
            // No columns are declared here. They are created below from the reader's field names.
            dv.Table = new DataTable("UsersPaged2");
            using (MySqlConnection conn = GetMySqlConnection()) {
                MySqlCommand dbCommand = new MySqlCommand(sqlCount, conn);
                dbCommand.CommandType = CommandType.Text;
                // Each parameter is added under the same condition that makes GetSearchUsersSQL
                // emit its placeholder. A filter changed in one place needs the matching change in
                // the other, or the SQL names a placeholder that was never bound.
                if (query.RoleNames != null && query.RoleNames.Length > 0) {
                    for (int i = 0; i < query.RoleNames.Length; i++) {
                        dbCommand.Parameters.Add("?RoleName" + i, MySqlDbType.VarChar).Value = query.RoleNames[i];
                    }
                }
                if (!string.IsNullOrEmpty(query.Username)) {
                    dbCommand.Parameters.Add("?Username", MySqlDbType.VarChar).Value = query.Username;
                }
                if (!string.IsNullOrEmpty(query.Account)) {
                    dbCommand.Parameters.Add("?Account", MySqlDbType.VarChar).Value = query.Account;
                }
                if (!string.IsNullOrEmpty(query.NickName)) {
                    dbCommand.Parameters.Add("?NickName", MySqlDbType.VarChar).Value = query.NickName;
                }
                if (!string.IsNullOrEmpty(query.Email)) {
                    dbCommand.Parameters.Add("?Email", MySqlDbType.VarChar).Value = query.Email;
                }
                if (!string.IsNullOrEmpty(query.LastLoginIP)) {
                    dbCommand.Parameters.Add("?LastIP", MySqlDbType.VarChar).Value = query.LastLoginIP;
                }
                if (!string.IsNullOrEmpty(query.JoinedIP)) {
                    dbCommand.Parameters.Add("?RegIP", MySqlDbType.VarChar).Value = query.JoinedIP;
                }
                if (!string.IsNullOrEmpty(query.City)) {
                    dbCommand.Parameters.Add("?City", MySqlDbType.VarChar).Value = query.City;
                }
                conn.Open();
                // This reader must be disposed before the second ExecuteReader, because a MySQL
                // connection allows only one open reader at a time; the using block ends it.
                using (MySqlDataReader dr = dbCommand.ExecuteReader()) {
                    if (dr.Read()) {
                        query.TotalRecords = Convert.ToInt32(dr[0]);
                    }
                    // Returning inside the using blocks still disposes the reader and the
                    // connection.
                    if (query.TotalRecords < 1) return dv;
                }
                // Reusing dbCommand keeps every bound parameter for the page query, which uses the
                // same placeholders as the count.
                dbCommand.CommandText = sql;
                using (MySqlDataReader dr = dbCommand.ExecuteReader()) {
                    for (int i = 0; i < dr.FieldCount; i++) {
                        // Columns added by name alone are of type string, so the loaded values
                        // come back as strings and not as dates or numbers.
                        dv.Table.Columns.Add(dr.GetName(i));
                    }

                    while (dr.Read()) {
                        object[] objects = new object[dr.FieldCount];
                        dr.GetValues(objects);
                        // LoadDataRow with true accepts the changes, so rows come back Unchanged.
                        // With no primary key on the table, each call appends a new row.
                        dv.Table.LoadDataRow(objects, true);
                    }
                }
            }
            return dv;
        }
        /// <summary>
        /// Builds the FROM, WHERE and ORDER BY tail that is shared by the count query and the page
        /// query. The 'where 1=1' lets every filter start with ' and '. Username, Account, NickName
        /// and Email match as substrings, while LastIP, RegIP and City match as prefixes. All text
        /// filters go through bound placeholders.
        /// </summary>
        private string GetSearchUsersSQL(UserQuery query) {
            StringBuilder sbSearch = new StringBuilder();
            sbSearch.Append(@"  from `view_users` u  where 1=1  ");
            if (query.SearchJoinedDate) {
                // Both bounds are exclusive and are written with the invariant culture as
                // yyyy-MM-dd HH:mm:ss literals. A user created at exactly StartJoinedDate is
                // therefore not matched.
                sbSearch.AppendFormat(CultureInfo.InvariantCulture, " and u.`Created`>'{0:yyyy-MM-dd HH:mm:ss}' and u.`Created`<'{1:yyyy-MM-dd HH:mm:ss}' ", query.StartJoinedDate, query.EndJoinedDate);
            }
            if (query.RoleNames != null && query.RoleNames.Length > 0) {
                string strRoleJOin = " and u.`Account` in (SELECT ur.`Account` FROM  `spaces_userinrole` ur inner join `spaces_roles` r on r.RoleID=ur.RoleID and r.`RoleName`  in({0}) )";
                StringBuilder sbrl = new StringBuilder();
                for (int i = 0; i < query.RoleNames.Length; i++) {
                    // Three roles first give '?RoleName0,?RoleName1,?RoleName2,' and the Remove
                    // below drops the trailing comma. The numbering must stay in step with the
                    // binding loop in SearchUsers.
                    sbrl.AppendFormat("?RoleName{0},", i);
                }
                sbrl.Remove(sbrl.Length - 1, 1);
                // A user matches when they hold any one of the listed roles, found through the IN
                // subquery on spaces_userinrole.
                sbSearch.Append(string.Format(strRoleJOin, sbrl));
            }

            if (query.SearchLastLoginDate) {
                sbSearch.AppendFormat(CultureInfo.InvariantCulture, " and u.`DateLastLogin`>'{0:yyyy-MM-dd HH:mm:ss}' and u.`DateLastLogin`<'{1:yyyy-MM-dd HH:mm:ss}' ", query.StartLoginDate, query.EndLoginDate);
            }
            if (!string.IsNullOrEmpty(query.Username)) {
                sbSearch.Append(" and u.`Username` like  CONCAT('%', ?Username, '%') ");
            }
            if (!string.IsNullOrEmpty(query.Account)) {
                sbSearch.Append(" and u.`Account` like  CONCAT('%', ?Account, '%') ");
            }
            if (!string.IsNullOrEmpty(query.NickName)) {
                sbSearch.Append(" and u.`NickName` like  CONCAT('%', ?NickName, '%') ");
            }
            if (!string.IsNullOrEmpty(query.Email)) {
                sbSearch.Append(" and u.`Email` like  CONCAT('%', ?Email, '%') ");
            }
            if (!string.IsNullOrEmpty(query.LastLoginIP)) {
                sbSearch.Append(" and u.`LastIP` like  CONCAT(?LastIP, '%') ");
            }
            if (!string.IsNullOrEmpty(query.JoinedIP)) {
                sbSearch.Append(" and u.`RegIP` like  CONCAT(?RegIP, '%') ");
            }
            if (!string.IsNullOrEmpty(query.City)) {
                sbSearch.Append(" and u.`City` like  CONCAT(?City, '%') ");
            }
            if (query.GroupID > 0) {
                // GroupID is an int formatted into the text; a value of 0 or below adds no group
                // filter.
                sbSearch.AppendFormat(" and u.`GroupID`={0}   ", query.GroupID);
            }           
                     
            switch (query.SortBy) {
                case SortUsersBy.Account:
                    sbSearch.Append(" order by u.`Account` ");
                    break;
                case SortUsersBy.Email:
                    sbSearch.Append(" order by u.`Email` ");
                    break;
                case SortUsersBy.JoinedDate:
                    sbSearch.Append(" order by u.`Created` ");
                    break;
                case SortUsersBy.LastLogin:
                    sbSearch.Append(" order by u.`DateLastLogin` ");
                    break;
                case SortUsersBy.Username:
                    sbSearch.Append(" order by u.`Username` ");
                    break;
                case SortUsersBy.PostCount:
                    // PostCount sorts by a correlated count of the top-level posts (parentID=0) in
                    // the user's blog.
                    sbSearch.Append(" order by (SELECT Count(`ID`)  FROM  `blog_content` where BlogID=u.BlogID and parentID=0 ) ");
                    break;

            }
            // Any Order value other than Asc sorts descending.
            if (query.Order == SortOrder.Asc) {
                sbSearch.Append(" asc ");
            }
            else {
                sbSearch.Append(" desc ");
            }
            return sbSearch.ToString();            

        }
        /// <summary>
        /// Uses the same count-then-page flow as SearchUsers, filtered to accounts that start with
        /// query.Letter and sorted newest first. Unlike SearchUsers, the f_UserRoles column here
        /// has no alias.
        /// </summary>
        public DataView GetUsersByAlphabetical(UserQuery query) {
            string innerSQL = " from view_users u ";
            innerSQL += " where u.Account Like ?Letter order by  u.Created desc";

            string sqlCount = string.Format("SELECT count(u.Account) {0}", innerSQL);

            string sql = string.Format(@"SELECT u.Account,u.Username,u.NickName,u.avatarImage,u.DateLastLogin,u.GroupID,u.Recommend,u.Created,u.regIP,u.LastIP,u.Email,u.Title
, f_UserRoles(u.Account) {0} limit {1},{2} ", innerSQL, (query.PageIndex - 1) * query.PageSize, query.PageSize);
            DataView dv = new DataView();
            dv.Table = new DataTable("UsersPaged2");
            using (MySqlConnection conn = GetMySqlConnection()) {
                MySqlCommand dbCommand = new MySqlCommand(sqlCount, conn);
                dbCommand.CommandType = CommandType.Text;
                // Appending % makes a prefix match, so Letter 'a' binds 'a%'. An empty or null
                // Letter binds just '%' and matches every account.
                dbCommand.Parameters.Add("?Letter", MySqlDbType.VarChar).Value = query.Letter + "%";
                conn.Open();
                using (MySqlDataReader dr = dbCommand.ExecuteReader()) {
                    if (dr.Read()) {
                        query.TotalRecords = Convert.ToInt32(dr[0]);
                    }
                    if (query.TotalRecords < 1) return dv;
                }
                dbCommand.CommandText = sql;
                using (MySqlDataReader dr = dbCommand.ExecuteReader()) {
                    for (int i = 0; i < dr.FieldCount; i++) {
                        dv.Table.Columns.Add(dr.GetName(i));
                    }

                    while (dr.Read()) {
                        object[] objects = new object[dr.FieldCount];
                        dr.GetValues(objects);
                        dv.Table.LoadDataRow(objects, true);
                    }
                }
            }
            return dv;
        }
        /// <summary>
        /// With GroupID above 0 it filters to that group and sorts newest first. Otherwise innerSQL
        /// has no WHERE and no ORDER BY, so every user is counted and the page order is left to the
        /// database.
        /// </summary>
        public DataView GetUsers(UserQuery query) {
            string innerSQL = " from view_users u ";

            if (query.GroupID > 0) {
                innerSQL += string.Format(" where u.GroupID={0} order by  u.Created desc", query.GroupID);
            }

            string sqlCount = string.Format("SELECT count(u.Account) {0} ", innerSQL);

            // The offset follows the same (PageIndex - 1) * PageSize rule as SearchUsers.
            string sql = string.Format(@"SELECT u.Account,u.Username,u.NickName,u.avatarImage,u.DateLastLogin,u.GroupID,u.Recommend,u.Created,u.regIP,u.LastIP,u.Email,u.Title
, f_UserRoles(u.Account) {0} limit {1},{2} ", innerSQL, (query.PageIndex - 1) * query.PageSize, query.PageSize);
            DataView dv = new DataView();
            dv.Table = new DataTable("UsersPaged2");
            using (MySqlConnection conn = GetMySqlConnection()) {
                MySqlCommand dbCommand = new MySqlCommand(sqlCount, conn);
                dbCommand.CommandType = CommandType.Text;
                conn.Open();
                using (MySqlDataReader dr = dbCommand.ExecuteReader()) {
                    if (dr.Read()) {
                        query.TotalRecords = Convert.ToInt32(dr[0]);
                    }
                    if (query.TotalRecords < 1) return dv;
                }
                dbCommand.CommandText = sql;
                using (MySqlDataReader dr = dbCommand.ExecuteReader()) {
                    for (int i = 0; i < dr.FieldCount; i++) {
                        dv.Table.Columns.Add(dr.GetName(i));
                    }

                    while (dr.Read()) {
                        object[] objects = new object[dr.FieldCount];
                        dr.GetValues(objects);
                        dv.Table.LoadDataRow(objects, true);
                    }
                }
            }
            return dv;

        }       
        #endregion
        #region   friend

        /// <summary>
        /// The INSERT ... SELECT ... FROM DUAL WHERE NOT EXISTS makes adding an existing (Account,
        /// FAccount) pair a no-op, so the existing FriendType is not changed either. The pair has a
        /// direction: adding faccount to account does not add account to faccount. The FriendType
        /// is written into the text as an int.
        /// </summary>
        public void AddFriend(string account, string faccount, FriendType type) {
            using (MySqlConnection conn = GetMySqlConnection()) {
                string sql = @"INSERT  INTO  `tbl_friends`
           (`Account`
           ,`FAccount`
           ,`FriendType`)
   SELECT   ?Account,    ?FAccount,   {0}   from DUAL
 where not exists (select  *  from `tbl_friends` where  `Account`=?Account  and  `FAccount`=?FAccount)";
                sql = string.Format(sql, (int)type);
                MySqlCommand dbCommand = new MySqlCommand(sql, conn);
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Parameters.Add("?Account", MySqlDbType.VarChar).Value = account;
                dbCommand.Parameters.Add("?FAccount", MySqlDbType.VarChar).Value = faccount;
                conn.Open();
                dbCommand.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Deletes only the one direction, from account to faccount; the reverse row, if any,
        /// stays.
        /// </summary>
        public void RemoveFriend(string account, string faccount) {
            using (MySqlConnection conn = GetMySqlConnection()) {
                string sql = @"   DELETE FROM  tbl_friends   WHERE  Account =?Account and  FAccount =?FAccount";
                MySqlCommand dbCommand = new MySqlCommand(sql, conn);
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Parameters.Add("?Account", MySqlDbType.VarChar).Value = account;
                dbCommand.Parameters.Add("?FAccount", MySqlDbType.VarChar).Value = faccount;
                conn.Open();
                dbCommand.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// The inner joins drop any friend row whose FAccount has no users or user_userconfig row.
        /// At most 200 friends come back, with no ORDER BY.
        /// </summary>
        public List<Friend> GetFriends(string account) {
            List<Friend> friendsBuddy = new List<Friend>();
            using (MySqlConnection conn = GetMySqlConnection()) {
                string sql = @"SELECT   f.*, u.NickName,u.Gender,c.AvatarImage,c.Title FROM  `tbl_friends` f
 Inner Join `users` u on u.Account=f.FAccount
 inner Join `user_userconfig` c on c.Account=u.Account
 where f.Account=?Account limit 0,200";
                MySqlCommand dbCommand = new MySqlCommand(sql, conn);
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Parameters.Add("?Account", MySqlDbType.VarChar).Value = account;
                conn.Open();
                using (MySqlDataReader dr = dbCommand.ExecuteReader()) {
                    while (dr.Read()) {
                        friendsBuddy.Add(DataHelp.LoadFriend(dr));
                    }
                }
                return friendsBuddy;
            }

        }
        #endregion
        #region message
        /// <summary>
        /// All the work is done inside the Msg_Create stored procedure, which gets its parameters
        /// by name.
        /// </summary>
        public void CreateMessage(Message msg) {
            using (MySqlConnection conn = GetMySqlConnection()) {

                MySqlCommand dbCommand = new MySqlCommand("Msg_Create", conn);
                dbCommand.CommandType = CommandType.StoredProcedure;
                dbCommand.Parameters.Add("?Account", MySqlDbType.VarChar, 50).Value = msg.Account;
                dbCommand.Parameters.Add("?FromAccount", MySqlDbType.VarChar, 50).Value = msg.FromAccount;
                dbCommand.Parameters.Add("?Body", MySqlDbType.Text).Value = msg.Body;
                dbCommand.Parameters.Add("?Subject", MySqlDbType.VarChar).Value = msg.Subject;
                dbCommand.Parameters.Add("?MessageType", MySqlDbType.Int32).Value = msg.MsgType;
                dbCommand.Parameters.Add("?GroupID", MySqlDbType.Int32).Value = msg.GroupID;
                dbCommand.Parameters.Add("?ReceiveDated", MySqlDbType.DateTime).Value = msg.ReceiveDated;
                conn.Open();
                dbCommand.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Selects messages stored under the given Account, newest ReceiveDated first, at most 100.
        /// Body is returned as an empty string, while GetMessage reads the full row. A sender with
        /// no users row gets NickName 'S'.
        /// </summary>
        public List<Message> GetMessagesFromUser(string account) {
            List<Message> msgs = new List<Message>();
            using (MySqlConnection conn = GetMySqlConnection()) {
                string getSql = @"SELECT  `ID`
      ,m.`Account`
      ,m.`FromAccount`
      ,m.`Subject`
      ,'' as `Body`
      ,m.`MessageType`
      ,m.`Readed`
      ,m.`ReceiveDated`,
        COALESCE(u.NickName,'S') as NickName
  FROM  `tbl_messages` m 
left Join `users` u on u.Account= m.FromAccount
where m.Account=?Account order by m.`ReceiveDated` desc limit 0,100";
                MySqlCommand dbCommand = new MySqlCommand(getSql, conn);
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Parameters.Add("?Account", MySqlDbType.VarChar).Value = account;
                conn.Open();
                using (MySqlDataReader dr = dbCommand.ExecuteReader()) {
                    while (dr.Read()) {
                        msgs.Add(DataHelp.LoadMessage(dr));
                    }
                }
            }
            return msgs;
        }
        /// <summary>
        /// msgID is an int formatted into the SQL. An id with no row deletes nothing and raises no
        /// error.
        /// </summary>
        public void DeleteMessage(int msgID) {
            using (MySqlConnection conn = GetMySqlConnection()) {

                string deleteSql = string.Format("DELETE FROM  `tbl_messages` WHERE `ID`={0}", msgID);

                MySqlCommand dbCommand = new MySqlCommand(deleteSql, conn);
                dbCommand.CommandType = CommandType.Text;
                conn.Open();
                dbCommand.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Runs one DELETE per id on one open connection with no transaction, so if one fails the
        /// earlier deletes stay. An empty array runs no statement, and a repeated id simply matches
        /// no row the second time.
        /// </summary>
        public void DeleteMessages(int[] msgIDs) {
            using (MySqlConnection conn = GetMySqlConnection()) {

                string deleteSql = "DELETE FROM  `tbl_messages` WHERE `ID`={0}";

                MySqlCommand dbCommand = new MySqlCommand("", conn);
                dbCommand.CommandType = CommandType.Text;
                conn.Open();
                foreach (int msgID in msgIDs) {
                    dbCommand.CommandText = string.Format(deleteSql, msgID);
                    dbCommand.ExecuteNonQuery();
                }
            }

        }
        /// <summary>
        /// The batch marks the message read before selecting it, so loading a message with this
        /// method always removes it from GetNewMsgCount. Returns null when no row has that ID. The
        /// sender's nickname falls back to an empty string.
        /// </summary>
        public Message GetMessage(int msgID) {
            string sql = string.Format(@"UPDATE `tbl_messages`  SET  `Readed` =1  WHERE `ID`={0};
SELECT m.*,COALESCE(u.NickName,'') as nickName
  FROM  `tbl_messages` m 
left Join `users` u on u.Account= m.FromAccount
where m.ID={0};", msgID);
            Message msg = null;
            using (MySqlConnection conn = GetMySqlConnection()) {

                MySqlCommand dbCommand = new MySqlCommand(sql, conn);
                dbCommand.CommandType = CommandType.Text;
                conn.Open();
                using (MySqlDataReader dr = dbCommand.ExecuteReader()) {
                    if (dr.Read()) {
                        msg = DataHelp.LoadMessage(dr);
                    }
                }
            }
            return msg;
        }
        /// <summary>
        /// Counts the messages stored under the account that have Readed=0. GetMessage is what sets
        /// Readed to 1.
        /// </summary>
        public int GetNewMsgCount(string account) {
            using (MySqlConnection conn = GetMySqlConnection()) {
                string sql = "SELECT count(`ID`) FROM  `tbl_messages` where `Account`=?Account and  `Readed`=0";
                MySqlCommand dbCommand = new MySqlCommand(sql,conn);
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Parameters.Add("?Account", MySqlDbType.VarChar).Value = account;
                conn.Open();
                int count = 0;
                // A scalar that does not parse as an int leaves count at 0.
                int.TryParse(dbCommand.ExecuteScalar().ToString(), out count);
                return count;
            }
        }
#endregion
        #region  Domain
        /// <summary>
        /// Flag and Enable are written into the text as ints (true becomes 1), while DomainName and
        /// Account are bound.
        /// </summary>
        public void Domain_Create(Domain d) {
            string sql = @"  INSERT INTO  `user_domain` (`Domain`,`Account`,`DomainFlag`,`Enable`)
     VALUES(?Domain,?Account,{0},{1})";
            sql =string.Format(sql,(int)d.Flag,d.Enable?1:0);
            using (MySqlConnection conn = GetMySqlConnection()) {

                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.Add("?Domain", MySqlDbType.VarChar).Value = d.DomainName;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = d.Account;
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        
        }
        /// <summary>
        /// Filters by the fields of d that are set: Account and DomainName other than "*", Flag
        /// other than All; Enable always.
        /// </summary>
        public List<Domain> Domain_GetDomains(Domain d) {
            // Enable is always filtered, so d.Enable false lists only disabled domains.
            StringBuilder sql = new StringBuilder("SELECT * FROM  `user_domain` where `Enable`=?Enable ");
            if (d.Account != "*") {
                sql.Append(" and `Account`=?Account ");
            }
            if (d.DomainName != "*") {
                sql.Append(" and `Domain`=?Domain ");
            }
            if (d.Flag != DomainFlag.All) {
                sql.Append(" and `DomainFlag`=?DomainFlag ");
            }
            List<Domain> list = new List<Domain>();
            using (MySqlConnection conn = GetMySqlConnection()) {
                MySqlCommand cmd = new MySqlCommand(sql.ToString(), conn);
                cmd.CommandType = CommandType.Text;
                // All four parameters are bound each time, whether or not the built SQL names
                // them. For example, Account '*', a specific DomainName, Flag All and Enable true
                // give where Enable=1 and Domain=?Domain.
                cmd.Parameters.Add("?Enable", MySqlDbType.Int16).Value = d.Enable ? 1 : 0;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = d.Account;
                cmd.Parameters.Add("?Domain", MySqlDbType.VarChar).Value = d.DomainName;
                cmd.Parameters.Add("?DomainFlag", MySqlDbType.Int32).Value = (int)d.Flag;
                conn.Open();
                using (MySqlDataReader dr = cmd.ExecuteReader()) {
                    while (dr.Read()) {
                        list.Add(DataHelp.LoadDomain(dr));
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// Removes every row with that domain name, whatever account owns it.
        /// </summary>
        public void Domain_Remove(string domain) {
            using (MySqlConnection conn = GetMySqlConnection()) {
                MySqlCommand cmd = new MySqlCommand("DELETE FROM  `user_domain` WHERE `Domain`=?Domain", conn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.Add("?Domain", MySqlDbType.VarChar).Value = domain;
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Removes every domain row that belongs to the account.
        /// </summary>
        public void Domain_RemoveUser(string account) {
            using (MySqlConnection conn = GetMySqlConnection()) {
                MySqlCommand cmd = new MySqlCommand("DELETE FROM  `user_domain` WHERE `Account`=?Account", conn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = account;
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }
        #endregion
        #region  favorite
        public int Fav_AddLayout(FavLayout fav) {
            string sql = @"INSERT INTO  `fav_layout`
           (`Account`,  `Name`,`Theme`,`Flag` ,`Layout` ,`FavDated`)
           VALUES
           ({0},{1},{2},{3},{4},'{5:yyyy-MM-dd HH:mm:ss}')";
            // The format fills {0}, {1}, {2} and {4} with parameter names. It fills {3} with the
            // flag as an int and {5} with FavDated as a quoted yyyy-MM-dd HH:mm:ss literal.
            sql =string.Format(sql,"?Account","?Name","?Theme",(int)fav.FavoriteFlag,"?Layout",fav.FavDated);
            int id ;
            using (MySqlConnection conn = GetMySqlConnection()) {
                MySqlCommand cmd = new MySqlCommand(sql,conn);                
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = fav.Account;
                cmd.Parameters.Add("?Name", MySqlDbType.VarChar).Value = fav.Name;
                cmd.Parameters.Add("?Theme", MySqlDbType.VarChar).Value = fav.Theme;
                // The layout is stored as a Blob of the bytes given.
                cmd.Parameters.Add("?Layout", MySqlDbType.Blob).Value =(byte[]) fav.Layout;
                cmd.CommandType = CommandType.Text;
                conn.Open();
                 id = cmd.ExecuteNonQuery();
         
            }
            return id;
        }

        /// <summary>
        /// Writes str straight into the HTTP response reached through SpacesContext.Current.
        /// </summary>
        public void Print(string str) {
            SpacesContext.Current.Context.Response.Write(str);
        }
        public void Fav_DelLayout(int favID) {
            using (MySqlConnection conn = GetMySqlConnection()) {
                // favID is an int formatted into the SQL; an unknown id deletes nothing.
                string sql = string.Format("DELETE FROM  `fav_layout` WHERE `ID`={0}", favID);
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.CommandType = CommandType.Text;
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// FavoriteFlag.All lists every layout of the account, and any other flag adds a Flag
        /// filter. Results come highest id first.
        /// </summary>
        public List<FavLayout> Fav_GetLayouts(string account, FavoriteFlag flag) {
            List<FavLayout> l = new List<FavLayout>();

            using (MySqlConnection conn = GetMySqlConnection()) {
                string sql ;
                if (flag == FavoriteFlag.All) {
                   sql ="SELECT * FROM  `fav_layout` where `Account`=?Account order by `id` desc";
                }
                else {
                    sql = string.Format("SELECT * FROM  `fav_layout` where `Account`=?Account and `Flag`={0}  order by `id` desc", (int)flag);
                }
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = account;
                conn.Open();
                using (MySqlDataReader dr = cmd.ExecuteReader()) {
                    while (dr.Read()) {

                        l.Add(DataHelp.LoadFavLayout(dr));
                    }
                }
                conn.Close();
                
            }
            return l;
        }
        #endregion
        #region  pay

        /// <summary>
        /// The OrderID comes from the caller's order and is returned unchanged; the insert does not
        /// generate it. IFOrderID starts as '0'.
        /// </summary>
        public Guid Pay_CreateOrder(Payment.Order order) {
            string sql = @"INSERT INTO `pay_order` (`OrderID`,`Account`,`IP`,`IFOrderID`,`Status`,`Price`,`PaymentType`,`Service`,`OrderDated`,`PayDated`)
 VALUES (?OrderID,?Account,?IP,'0',?Status,?Price,?PaymentType,?Service,?OrderDated,?PayDated)";
            using (MySqlConnection conn = GetMySqlConnection()) {
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                AddOrderParameters(cmd, order);
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            return order.OrderID;
        }
        /// <summary>
        /// Overwrites every column except IFOrderID on the row with o.OrderID. It returns the
        /// affected row count, which is 0 when no order matches.
        /// </summary>
        public int Pay_UpdateOrder(Payment.Order o) {
            string sql = @"UPDATE `pay_order` SET `Account`=?Account,`IP`=?IP,`Status`=?Status,`Price`=?Price,`PaymentType`=?PaymentType,
 `Service`=?Service,`OrderDated`=?OrderDated,`PayDated`=?PayDated WHERE `OrderID`=?OrderID";
            using (MySqlConnection conn = GetMySqlConnection()) {
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                AddOrderParameters(cmd, o);
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Binds the nine ?-names used by both the INSERT in Pay_CreateOrder and the UPDATE in
        /// Pay_UpdateOrder, so a renamed column must change in both statements and here. Enums are
        /// bound as ints and Price as Float.
        /// </summary>
        private void AddOrderParameters(MySqlCommand cmd, Payment.Order o) {
            cmd.Parameters.Add("?OrderID", MySqlDbType.Guid).Value = o.OrderID;
            cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = o.Account;
            cmd.Parameters.Add("?IP", MySqlDbType.VarChar).Value = o.IP;
            cmd.Parameters.Add("?Status", MySqlDbType.Int32).Value = (int)o.Status;
            cmd.Parameters.Add("?Price", MySqlDbType.Float).Value = o.Price;
            cmd.Parameters.Add("?PaymentType", MySqlDbType.Int32).Value = (int)o.PaymentType;
            cmd.Parameters.Add("?Service", MySqlDbType.Int32).Value = (int)o.Service;
            cmd.Parameters.Add("?OrderDated", MySqlDbType.DateTime).Value = o.OrderDated;
            cmd.Parameters.Add("?PayDated", MySqlDbType.DateTime).Value = o.PayDated;
        }
        /// <summary>
        /// Sets the status; an order set to Finished gets the current time as its PayDated.
        /// </summary>
        public int Pay_UpdateOrderStatus(Guid OrderID,Payment.OrderStatus status) {
            // IF(?Paid=1, now(), PayDated) stamps the database server's clock, not the caller's.
            // Any other status keeps PayDated, so an order moved away from Finished keeps its pay
            // time.
            string sql = "UPDATE `pay_order` SET `Status`=?Status, `PayDated`=IF(?Paid=1,now(),`PayDated`) WHERE `OrderID`=?OrderID";
            using (MySqlConnection conn = GetMySqlConnection()) {
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.Parameters.Add("?Status", MySqlDbType.Int32).Value = (int)status;
                cmd.Parameters.Add("?Paid", MySqlDbType.Int32).Value = status == Payment.OrderStatus.Finished ? 1 : 0;
                cmd.Parameters.Add("?OrderID", MySqlDbType.Guid).Value = OrderID;
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Returns order.OrderID as given. The row's own ID, which Pay_UpdateDomainOrder uses as
        /// its key, is not read back.
        /// </summary>
        public Guid Pay_CreateDomainOrder(Payment.DomainOrder order) {
            string sql = "INSERT INTO `pay_domainorder` (`OrderID`,`Account`,`Domain`,`BindType`,`Active`) VALUES (?OrderID,?Account,?Domain,?BindType,?Active)";
            using (MySqlConnection conn = GetMySqlConnection()) {
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                AddDomainOrderParameters(cmd, order);
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            return order.OrderID;
        }
        /// <summary>
        /// Keyed by the row ID, so OrderID itself can be changed; returns the affected row count.
        /// </summary>
        public int Pay_UpdateDomainOrder(Payment.DomainOrder order) {
            string sql = "UPDATE `pay_domainorder` SET `OrderID`=?OrderID,`Account`=?Account,`Domain`=?Domain,`BindType`=?BindType,`Active`=?Active WHERE `ID`=?ID";
            using (MySqlConnection conn = GetMySqlConnection()) {
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                AddDomainOrderParameters(cmd, order);
                cmd.Parameters.Add("?ID", MySqlDbType.Int32).Value = order.ID;
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Binds the five columns shared by the domain order INSERT and UPDATE; Active is stored as
        /// 1 or 0.
        /// </summary>
        private void AddDomainOrderParameters(MySqlCommand cmd, Payment.DomainOrder order) {
            cmd.Parameters.Add("?OrderID", MySqlDbType.Guid).Value = order.OrderID;
            cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = order.Account;
            cmd.Parameters.Add("?Domain", MySqlDbType.VarChar).Value = order.Domain;
            cmd.Parameters.Add("?BindType", MySqlDbType.Int32).Value = (int)order.BindDomainType;
            cmd.Parameters.Add("?Active", MySqlDbType.Int16).Value = order.Active ? 1 : 0;
        }
        /// <summary>
        /// Returns the first matching order, or null when none exists. The return inside both using
        /// blocks still disposes the reader and the connection.
        /// </summary>
        public Payment.Order Pay_GetOrder(Guid orderID) {
            using (MySqlConnection conn = GetMySqlConnection()) {
                MySqlCommand cmd = new MySqlCommand("SELECT * FROM `pay_order` WHERE `OrderID`=?OrderID", conn);
                cmd.Parameters.Add("?OrderID", MySqlDbType.Guid).Value = orderID;
                conn.Open();
                using (MySqlDataReader dr = cmd.ExecuteReader()) {
                    if (dr.Read())
                        return DataHelp.LoadOrder(dr);
                }
            }
            return null;
        }
        /// <summary>
        /// Matches on OrderID, not on the row ID. If several rows share an OrderID, only the first
        /// one read is returned; with none, it returns null.
        /// </summary>
        public Payment.DomainOrder Pay_GetDomainOrderByOrderID(Guid OrderID) {
            using (MySqlConnection conn = GetMySqlConnection()) {
                MySqlCommand cmd = new MySqlCommand("SELECT * FROM `pay_domainorder` WHERE `OrderID`=?OrderID", conn);
                cmd.Parameters.Add("?OrderID", MySqlDbType.Guid).Value = OrderID;
                conn.Open();
                using (MySqlDataReader dr = cmd.ExecuteReader()) {
                    if (dr.Read())
                        return DataHelp.LoadDomainOrder(dr);
                }
            }
            return null;
        }
        #endregion
        #region SpacesRank
        /// <summary>
        /// Reads the rated entity (a blog post or a photo album), the number of people per rank,
        /// and one page of the ratings with their members; query.TotalRecords gets the number of
        /// ratings.
        /// </summary>
        public RankDetail Spaces_GetRankDetail(RankQuery query) {
            RankDetail rd = new RankDetail();
            string entitySql;
            // Photo entities read the album row from photo_categories. Every other EntityType
            // reads a blog post and takes its owner from blog_config.
            if (query.EntityType == TagType.Photo) {
                entitySql = "SELECT c.`ID` as EntityID,c.`Account` as Owner,c.`Name` as Title,c.`Created` as DateAdded FROM  `photo_categories` c where c.`ID`=?EntityID";
            }
            else {
                entitySql = @"SELECT c.`ID` as EntityID,bc.`Account` as Owner,c.`Title`,c.`DateAdded` FROM  `blog_content` c
 inner join `blog_config` bc on (bc.BlogID=c.BlogID) where c.`ID`=?EntityID";
            }
            // The batch holds four SELECTs: entity, rank counts, total and page. The reader below
            // walks them in this order with NextResult, so adding or reordering a statement needs
            // the same change there.
            string sql = string.Format(@"{0};
SELECT `Rank`,count(*) as NumOfPeople FROM `tbl_rank` where `EntityID`=?EntityID and `Type`=?Type group by `Rank` order by `Rank`;
SELECT count(*) FROM `tbl_rank` where `EntityID`=?EntityID and `Type`=?Type;
SELECT r.`Account`,r.`Type`,r.`Rank`,r.`DateAdded`,r.`DateUpdated`,u.`Username`,u.`NickName`,u.`Email`,u.`Gender`,
 COALESCE(u.`City`,'') as City,COALESCE(c.`AvatarImage`,'') as AvatarImage FROM `tbl_rank` r
 inner join `users` u on (u.Account=r.Account) inner join `user_userconfig` c on (c.Account=r.Account)
 where r.`EntityID`=?EntityID and r.`Type`=?Type order by r.`DateUpdated` desc limit ?Offset,?PageSize",
                entitySql);
            using (MySqlConnection conn = GetMySqlConnection()) {
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.Add("?EntityID", MySqlDbType.Int32).Value = query.EntityID;
                cmd.Parameters.Add("?Type", MySqlDbType.Int32).Value = (int)query.EntityType;
                // With PageSize 10 and PageIndex 2, ?Offset binds 10, giving the 11th to 20th
                // ratings ordered by newest DateUpdated.
                cmd.Parameters.Add("?Offset", MySqlDbType.Int32).Value = query.PageSize * (query.PageIndex - 1);
                cmd.Parameters.Add("?PageSize", MySqlDbType.Int32).Value = query.PageSize;
                conn.Open();
                using (MySqlDataReader dr = cmd.ExecuteReader()) {
                    // If the entity row is missing, rd keeps its defaults, but the counts and
                    // ratings are still read.
                    if (dr.Read()) {
                        DataHelp.LoadRankDetail(rd, dr);
                    }
                    dr.NextResult();
                    while (dr.Read()) {
                        // Adds one RankInfo per distinct Rank, ascending, holding how many ratings
                        // gave that rank.
                        rd.Ranks.Add(new RankInfo(Convert.ToInt32(dr["Rank"]), Convert.ToInt32(dr["NumOfPeople"])));
                    }
                    dr.NextResult();
                    if (dr.Read()) {
                        // TotalRecords counts all ratings of the entity, not only the ones on this
                        // page.
                        query.TotalRecords = Convert.ToInt32(dr[0]);
                    }
                    dr.NextResult();
                    while (dr.Read()) {
                        rd.Items.Add(DataHelp.LoadRankItem(dr));
                    }
                }
            }
            return rd;
        }
        #endregion

        #region BlogRank
        /// <summary>
        /// Lists the blog categories whose CategoryType is 6, with no ORDER BY.
        /// </summary>
        public List<BlogCategory> GetGlobalCategories() {
            List<BlogCategory> l = new List<BlogCategory>();
            string sql = "SELECT * FROM `blog_categories` where CategoryType=6";
            using (MySqlConnection conn = GetMySqlConnection()) {

                MySqlCommand dbCommand = new MySqlCommand(sql, conn);
                dbCommand.CommandType = CommandType.Text;
                conn.Open();
                using (MySqlDataReader dr = dbCommand.ExecuteReader()) {
                    while (dr.Read()) {
                        l.Add(DataHelp.LoadBlogCategory(dr));
                    }
                }
                return l;
            }

        }
        #endregion
        /// <summary>
        /// A visitor without a DetailID starts a visit row and gets its id back; a known DetailID
        /// counts one more page view on its row.
        /// </summary>
        public int Spaces_VistorLogger(WebVisitor visitor) {
            using (MySqlConnection conn = GetMySqlConnection()) {
                // ?Page and ?VisitTime are bound before the branch because both statements use
                // them.
                MySqlCommand cmd = new MySqlCommand("", conn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.Add("?Page", MySqlDbType.VarChar).Value = visitor.CurrentPage;
                cmd.Parameters.Add("?VisitTime", MySqlDbType.DateTime).Value = visitor.VisitTime;
                conn.Open();
                // With DetailID above 0, PageViews on that row grows by one and Page and
                // LastVisited are replaced. The same id is returned whatever the update matched.
                if (visitor.DetailID > 0) {
                    cmd.CommandText = "UPDATE `tbl_sitelog` SET `PageViews`=`PageViews`+1,`Page`=?Page,`LastVisited`=?VisitTime WHERE `ID`=?ID";
                    cmd.Parameters.Add("?ID", MySqlDbType.Int32).Value = visitor.DetailID;
                    cmd.ExecuteNonQuery();
                    return visitor.DetailID;
                }
                // A new row starts at PageViews 1, with Created and LastVisited both set to
                // VisitTime. SELECT LAST_INSERT_ID() runs on the same connection, so ExecuteScalar
                // returns this row's ID, which a later call can pass as DetailID to take the
                // update branch.
                cmd.CommandText = @"INSERT INTO `tbl_sitelog` (`Account`,`Language`,`Page`,`Referrer`,`IPAddress`,`DateVisited`,`PageViews`,`Created`,`LastVisited`)
 VALUES (?Account,?Language,?Page,?Referrer,?IPAddress,?DateVisited,1,?VisitTime,?VisitTime);
SELECT LAST_INSERT_ID();";
                // A null Account, Referrer or IPAddress is stored as an empty string. Language and
                // DateVisited are bound as they are, with DateVisited typed as VarChar.
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = visitor.Account ?? string.Empty;
                cmd.Parameters.Add("?Language", MySqlDbType.VarChar).Value = visitor.Language;
                cmd.Parameters.Add("?Referrer", MySqlDbType.VarChar).Value = visitor.Referrer ?? string.Empty;
                cmd.Parameters.Add("?IPAddress", MySqlDbType.VarChar).Value = visitor.IPAddress ?? string.Empty;
                cmd.Parameters.Add("?DateVisited", MySqlDbType.VarChar).Value = visitor.DateVisited;
                return Convert.ToInt32(cmd.ExecuteScalar());
            }
        }
       

        #region Role Permission
        /// <summary>
        /// Insert-or-update is left to the Permission_AddOrUpdate procedure. DenyMask is always
        /// sent as 0, so only AllowMask carries rights through this path.
        /// </summary>
        public void UpdatePermission(PermissionBase pb) {
            using (MySqlConnection conn = GetMySqlConnection()) {

                MySqlCommand cmd = new MySqlCommand("Permission_AddOrUpdate", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                conn.Open();
                cmd.Parameters.Add("?RoleID", MySqlDbType.Int32).Value =pb.RoleID;
                cmd.Parameters.Add("?ApplicationType", MySqlDbType.Int64).Value = pb.ApplicationType;
                cmd.Parameters.Add("?AllowMask", MySqlDbType.Int64).Value = pb.AllowMask;
                cmd.Parameters.Add("?DenyMask", MySqlDbType.Int64).Value = 0;                
                cmd.ExecuteNonQuery();
            }
        }
        public void RemovePermission(PermissionBase pb) {
            // Deletes the role's permission row for one ApplicationType through this class's
            // ExecuteNonQuery(string) helper. Both ids are written into the text as ints.
            string Sql=string.Format("DELETE FROM  spaces_permissions WHERE (RoleID={0}) and ApplicationType={1}",pb.RoleID,(int)pb.ApplicationType);
            ExecuteNonQuery(Sql);
        }
        public void AddPermission(PermissionBase p) {
            // Goes through UpdatePermission, so adding a permission that exists updates it instead
            // of failing.
            UpdatePermission(p);
        }
        
        public  List<PermissionBase> GetPermssions (int roleID,ApplicationType appType) {
            string Sql = string.Empty;
            // One of four filters is chosen. When roleID is below 1 and appType is All or 99999,
            // every permission is listed. When roleID is above 0 and the type is anything else, it
            // filters by role and type. When roleID is above 0 and the type is All or 99999, it
            // filters by role only. When roleID is below 1 and the type is anything else, it
            // filters by type only. For example, roleID 3 with ApplicationType.All gives WHERE
            // p.RoleID=3.
            if (roleID < 1 && (appType == ApplicationType.All || (int)appType == 99999)) {
                // The inner join leaves out any permission whose RoleID has no spaces_roles row.
                Sql = "select p.*,r.RoleName FROM  spaces_permissions p inner join spaces_roles  r on (p.RoleID=r.RoleID)";
            }
            else if (roleID > 0 && (int)appType != 99999 &&  (appType != ApplicationType.All)) {
                Sql=string.Format(@"select p.*,r.RoleName FROM  spaces_permissions p inner join spaces_roles  r on (p.RoleID=r.RoleID)
     WHERE (p.RoleID={0}) and p.ApplicationType={1}",roleID,(int)appType);
            } else if (roleID > 0) {
                Sql = string.Format(@"select p.*,r.RoleName FROM  spaces_permissions p inner join spaces_roles  r on (p.RoleID=r.RoleID)
     WHERE (p.RoleID={0}) ", roleID);
            }
            else {
                Sql = string.Format(@"select p.*,r.RoleName FROM  spaces_permissions p inner join spaces_roles  r on (p.RoleID=r.RoleID)
where p.ApplicationType={0}",(int)appType);
            }
            List<PermissionBase> l = new List<PermissionBase>();
            using (MySqlConnection conn = GetMySqlConnection ()) {
                MySqlCommand cmd = new MySqlCommand (Sql,conn);
                cmd.CommandType = CommandType.Text;
                conn.Open ();
                using (MySqlDataReader dr =cmd.ExecuteReader()) {
                    while (dr.Read()) {
                        l.Add(DataHelp.LoadPermission(dr));
                    }
                }
            }
            return l;
        }
        #endregion

       
        
    }
}
