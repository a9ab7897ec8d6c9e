/*
 * Implements the user, user-config, user-list and some blog-post parts of the MySQL data provider,
 * where each method opens its own connection from GetMySqlConnection, builds one MySqlCommand and
 * lets the using block dispose the connection even when a call throws. Writes bind fields of the
 * passed entity as typed parameters and return the affected-row count or a scalar. Reads map rows
 * through the DataHelp loaders, giving null when a single-row lookup finds nothing and an empty
 * list when a list query matches nothing. No state is kept between calls, so the methods have no
 * required call order. AccountExists reuses GetUserByAccount, and UpdatePost chains several
 * statements on one command and connection.
 */
using System;
using System.Data;
using System.Collections.Generic;
using MySql.Data.MySqlClient ;
namespace Spaces.Data
{
    public partial class MySqlDataProvider : ISpacesProvider, IRoleProvider, IPermissionProvider, IPhotoProvider, IClubProvider, IClubActivtity, IBankDataProvider
    {
        #region User
        /// <summary>
        /// Creates a user and its config in a single User_Create call, so the procedure gets the
        /// account fields of u followed by the space settings of uc; the returned value is
        /// ExecuteNonQuery's affected-row count, not a new ID.
        /// </summary>
        public int CreateUser(User u, UserConfig uc)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("User_Create", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("?Username", MySqlDbType.VarChar, 50).Value = u.Username;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar, 50).Value = u.Account;
                cmd.Parameters.Add("?Email", MySqlDbType.VarChar, 50).Value = u.Email;
                cmd.Parameters.Add("?Password", MySqlDbType.VarChar, 50).Value = u.Password;
                cmd.Parameters.Add("?NickName", MySqlDbType.VarChar, 20).Value = u.NickName;
                cmd.Parameters.Add("?Gender", MySqlDbType.Int32).Value = u.Gender;
                cmd.Parameters.Add("?Country", MySqlDbType.VarChar, 100).Value = u.Country;
                cmd.Parameters.Add("?State", MySqlDbType.VarChar, 255).Value = u.State;
                cmd.Parameters.Add("?City", MySqlDbType.VarChar, 50).Value = u.City;
                cmd.Parameters.Add("?Address", MySqlDbType.VarChar, 255).Value = u.Address;
                cmd.Parameters.Add("?IDNumber", MySqlDbType.VarChar, 20).Value = u.IdNumber;
                cmd.Parameters.Add("?Birthday", MySqlDbType.Date).Value = u.Birthday;
                cmd.Parameters.Add("?Question", MySqlDbType.VarChar, 255).Value =u.Question ;
                cmd.Parameters.Add("?Answer", MySqlDbType.VarChar, 255).Value = u.Answer;
                cmd.Parameters.Add("?RegIP", MySqlDbType.VarChar).Value = u.RegIP;
                //User Config
                cmd.Parameters.Add("?GroupID", MySqlDbType.Int32).Value = uc.GroupID;
                cmd.Parameters.Add("?SpaceTitle", MySqlDbType.VarChar, 255).Value = uc.Title;
                cmd.Parameters.Add("?Language", MySqlDbType.VarChar, 50).Value = uc.Language;
                cmd.Parameters.Add("?Timezone", MySqlDbType.Int32).Value = uc.Timezone;
                cmd.Parameters.Add("?DateFormat", MySqlDbType.VarChar, 50).Value = uc.DateFormat;
                cmd.Parameters.Add("?TimeFormat", MySqlDbType.VarChar, 255).Value = uc.TimeFormat;
                cmd.Parameters.Add("?Theme", MySqlDbType.VarChar, 50).Value = uc.Theme;
                // Layout is read through the ConfigBase view of uc and cast to byte[] so that the
                // Blob parameter receives raw bytes.
                cmd.Parameters.Add("?Layout", MySqlDbType.Blob).Value = (byte[])((ConfigBase)uc).Layout;
                
                // A null or empty Recommend is bound as SQL NULL instead of a string, so both null
                // and "" arrive as NULL, while a value such as "abc" is bound as it is.
                if (String.IsNullOrEmpty(u.Recommend))
                {
                    cmd.Parameters.Add("?recommend", MySqlDbType.VarChar, 50).Value = DBNull.Value;
                }
                else
                {
                    cmd.Parameters.Add("?recommend", MySqlDbType.VarChar, 50).Value = u.Recommend;
                }
                // Description is declared with room for up to 4000 characters here, while
                // SaveUserConfig declares 1000 for the same field.
                cmd.Parameters.Add("?Description", MySqlDbType.VarChar,4000).Value = uc.Description; 
                // The connection is opened only after every parameter is bound, and it is closed
                // by the using block whether or not ExecuteNonQuery throws.
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// 更新user表
        /// </summary>
        /// <param name="u"></param>
        /// <returns></returns>
        public int UpdateUser(User u)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("User_Update", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("?Username", MySqlDbType.VarChar, 50).Value = u.Username;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar, 50).Value = u.Account;
                cmd.Parameters.Add("?Email", MySqlDbType.VarChar, 50).Value = u.Email;
                cmd.Parameters.Add("?Password", MySqlDbType.VarChar, 50).Value = u.Password;
                cmd.Parameters.Add("?Gender", MySqlDbType.Int32).Value = u.Gender;
                cmd.Parameters.Add("?NickName", MySqlDbType.VarChar, 20).Value = u.NickName;
                cmd.Parameters.Add("?Country", MySqlDbType.VarChar, 100).Value = u.Country;
                cmd.Parameters.Add("?State", MySqlDbType.VarChar, 100).Value = u.State;
                cmd.Parameters.Add("?City", MySqlDbType.VarChar, 50).Value = u.City;
                cmd.Parameters.Add("?Phone", MySqlDbType.VarChar, 50).Value = u.Phone;
                cmd.Parameters.Add("?Address", MySqlDbType.VarChar, 255).Value = u.Address;
                cmd.Parameters.Add("?IDNumber", MySqlDbType.VarChar, 20).Value = u.IdNumber;
                cmd.Parameters.Add("?Birthday", MySqlDbType.DateTime).Value = u.Birthday;
                cmd.Parameters.Add("?Question", MySqlDbType.VarChar, 255).Value = u.Question;
                cmd.Parameters.Add("?Answer", MySqlDbType.VarChar, 255).Value = u.Answer;
                cmd.Parameters.Add("?LastIP", MySqlDbType.VarChar).Value = u.LastIP;
                cmd.Parameters.Add("?DateLastLogin", MySqlDbType.DateTime).Value = u.DateLastLogin;
  
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// 更新userConfig表
        /// </summary>
        /// <param name="uc"></param>
        /// <returns></returns>
        public int UpdateUserConfig(UserConfig uc)
        {
            // Delegates all parameter binding to SaveUserConfig, passing only the procedure name
            // that selects update behaviour.
            return SaveUserConfig("User_UpdateUserConfig", uc);
        }

        /// <summary>
        /// Runs User_UpdateUserConfig or User_CreateUserConfig, which take the same parameters.
        /// </summary>
        private int SaveUserConfig(string procedure, UserConfig uc)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {
                // The stored procedure to run comes from the caller, so the same parameter set
                // below is sent whatever procedure name is passed in.
                MySqlCommand cmd = new MySqlCommand(procedure, conn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("?Account", MySqlDbType.VarChar, 50).Value = uc.Account;
                cmd.Parameters.Add("?GroupID", MySqlDbType.Int32).Value = uc.GroupID;
                cmd.Parameters.Add("?GuestLimits", MySqlDbType.VarChar, 20).Value = uc.GuestLimits;
                cmd.Parameters.Add("?Encoding", MySqlDbType.Int32).Value = uc.Encoding;
                cmd.Parameters.Add("?Server", MySqlDbType.VarChar,1000).Value = uc.Server;

                cmd.Parameters.Add("?Description", MySqlDbType.String, 1000).Value = uc.Description;
                cmd.Parameters.Add("?Title", MySqlDbType.VarChar, 255).Value = uc.Title;
                cmd.Parameters.Add("?AvatarImage", MySqlDbType.VarChar, 255).Value = uc.AvatarImage;
                cmd.Parameters.Add("?Theme", MySqlDbType.VarChar, 50).Value = uc.Theme;
                cmd.Parameters.Add("?Language", MySqlDbType.VarChar, 50).Value = uc.Language;
                cmd.Parameters.Add("?Layout", MySqlDbType.Blob).Value = (byte[])((ConfigBase)uc).Layout;
                cmd.Parameters.Add("?FriendSet", MySqlDbType.Int32).Value = uc.FriendSet;
                // The procedure's ?Permission parameter is fed from the config's
                // SpaceVisitPermission property.
                cmd.Parameters.Add("?Permission", MySqlDbType.Int32).Value = uc.SpaceVisitPermission;
                cmd.Parameters.Add("?Timezone", MySqlDbType.Int32).Value = uc.Timezone;
                cmd.Parameters.Add("?DateFormat", MySqlDbType.VarChar).Value = uc.DateFormat;
                cmd.Parameters.Add("?TimeFormat", MySqlDbType.VarChar).Value = uc.TimeFormat;

                // Returns the affected-row count from ExecuteNonQuery, which UpdateUserConfig
                // passes straight back to its caller.
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// 根据Account得到user信息
        /// </summary>
        /// <param name="account">account</param>
        /// <returns></returns>
        public User GetUserByAccount(String account)
        {
            User u = null;
            using (MySqlConnection conn = GetMySqlConnection())
            {
                // Plain SQL is used here, unlike the other lookups; the account is bound to the
                // ?Account placeholder instead of being put into the SQL text.
                string sql = "SELECT * FROM users u where  u.Account=?Account";
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar, 50).Value = account;
                conn.Open();
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    // Only the first matching row is mapped and any further rows are ignored; when
                    // no row matches, u stays null and null is returned.
                    if (reader.Read())
                    {
                        u = DataHelp.LoadUser(reader);
                    }
                }
                // Closing before returning frees the connection early; the using block would
                // dispose it anyway.
                conn.Close();
                return u;
            }
        }

        /// <summary>
        /// 根据name取出user的相关信息，Users，UserCollection，UserConfig等等
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        public User GetUser(String username)
        {
            User u = null;
            using (MySqlConnection conn = GetMySqlConnection())
            {
                // Looks the user up by Username through User_Get, whereas GetUserByAccount matches
                // on Account; the same LoadUser mapping is used, and null is returned when no row
                // comes back.
                MySqlCommand cmd = new MySqlCommand("User_Get", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?Username", MySqlDbType.VarChar, 50).Value = username;
                conn.Open();

                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        u = DataHelp.LoadUser(reader);
                    }
                }
                conn.Close();

                return u;
            }
        }
        /// <summary>
        /// 判断Account是否存在
        /// </summary>
        /// <param name="account">account</param>
        /// <returns></returns>
        public bool AccountExists(String account)
        {
            // An account counts as existing only when GetUserByAccount, looking it up by its
            // account value, returns a row.
            User u = this.GetUserByAccount(account);
            if (u != null)
                return true;
            else
                return false;
        }
        /// <summary>
        /// 根据Account取出UserConfig信息
        /// </summary>
        /// <param name="account">account</param>
        /// <returns></returns>
        public UserConfig GetUserConfig(String account)
        {
            UserConfig uc = null;
            using (MySqlConnection conn = GetMySqlConnection())
            {
                // Fetches the config row for an account through User_GetConfig; the first row is
                // mapped with LoadUserConfig and the result is null if the procedure returns
                // nothing.
                MySqlCommand cmd = new MySqlCommand("User_GetConfig", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar, 50).Value = account;
                conn.Open();
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        uc = DataHelp.LoadUserConfig(reader);
                    }
                }
                conn.Close();
                return uc;
            }
        }
        #endregion

        #region User List
        /// <summary>
        /// 插入或创建聊天记录列表
        /// </summary>
        /// <param name="ul">聊天记录实体类</param> 
        /// <returns>创建成功返回ID,失败返回0</returns>
        public int CreateUserList(UserList ul)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {
                // The procedure is expected to insert the list entry and return the new row's ID
                // as its first result value.
                MySqlCommand cmd = new MySqlCommand("User_CreateList", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?ID", MySqlDbType.Int32).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = ul.Account;
                cmd.Parameters.Add("?ListType", MySqlDbType.Int32).Value = ul.ListType;
                cmd.Parameters.Add("?Title", MySqlDbType.VarChar).Value = ul.Title;
                cmd.Parameters.Add("?Parameter", MySqlDbType.String).Value = ul.Parameter;
                cmd.Parameters.Add("?SourceUrl", MySqlDbType.String).Value = ul.SourceUrl;
                cmd.Parameters.Add("?Description", MySqlDbType.String).Value = ul.Description;
                // The result is the first column of the first row returned by ExecuteScalar,
                // converted with Convert.ToInt32; a null scalar, such as when no row comes back,
                // converts to 0.
                conn.Open();

                //创建成功，返回插入列的ID
                return Convert.ToInt32(cmd.ExecuteScalar());
            }
        }
        /// <summary>
        /// 更新聊天记录列表
        /// </summary>
        /// <param name="ul">聊天记录实体类</param> 
        /// <returns>更新成功返回1,失败返回0</returns>
        public int UpdateUserList(UserList ul)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {
                // Picks the row to update by ul.ID and overwrites the account, type, title,
                // parameter, source URL and description with the values in ul; the return value is
                // the affected-row count.
                MySqlCommand cmd = new MySqlCommand("User_UpdateList", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?ID", MySqlDbType.Int32).Value = ul.ID;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = ul.Account;
                cmd.Parameters.Add("?ListType", MySqlDbType.Int32).Value = ul.ListType;
                cmd.Parameters.Add("?Title", MySqlDbType.VarChar).Value = ul.Title;
                cmd.Parameters.Add("?Parameter", MySqlDbType.String).Value = ul.Parameter;
                cmd.Parameters.Add("?SourceUrl", MySqlDbType.String).Value = ul.SourceUrl;
                cmd.Parameters.Add("?Description", MySqlDbType.String).Value = ul.Description;
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// 删除某个账号下的聊天列表
        /// </summary>
        /// <param name="ID">ID</param>
        /// <returns></returns>
        public int DelUserList(int ID)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {
                // Deletes one list entry by its ID alone; the account is not passed, so any ID
                // given here is removed regardless of who owns it.
                MySqlCommand cmd = new MySqlCommand("User_delList", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?ID", MySqlDbType.Int32).Value = ID;
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// 通过开通账户获取某个用户下对方当前用户对话
        /// </summary>
        /// <param name="account">开通账户</param>
        /// <returns></returns>
        public List<UserList> GetUserListByAccount(string account)
        {
            List<UserList> islist = new List<UserList>();
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("User_GetListByAccount", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar, 50).Value = account;
                conn.Open();
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    // Every returned row is mapped in the order the procedure yields it; an
                    // account with no entries yields an empty list, never null.
                    while (reader.Read())
                    {
                        islist.Add(DataHelp.LoadUserList(reader));
                    }
                }
                conn.Close();
                return islist;
            }
        }
        #endregion
  
        /// <summary>
        /// Deletes a post's main content row through blog_DelContent and returns the affected-row
        /// count; tags and category links are not touched by this call.
        /// </summary>
        public int DelPost(int postID)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {
                conn.Open();
                //删除日志主数据
                MySqlCommand cmd = new MySqlCommand("blog_DelContent", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("?ID", MySqlDbType.Int32,4).Value = postID;

                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs two text queries on one command and connection: first a count of tag links into
        /// TotalRecords, then one page of posts for the tag. Both queries use the same ?TagName and
        /// ?BlogID parameters and the same optional blog filter.
        /// </summary>
        public List<WeblogPost> GetPagedPostsByTag(Blog.PagedTag p, out int TotalRecords)
        {
            List<WeblogPost> list = new List<WeblogPost>();
            using (MySqlConnection conn = GetMySqlConnection())
            {
                // The procedure name given here is replaced as CommandText before anything runs,
                // and the command is executed as plain text.
                MySqlCommand cmd = new MySqlCommand("blog_GetPagedByTag", conn);
                cmd.CommandType = CommandType.Text;
                conn.Open();

                cmd.Parameters.Add("?TagName", MySqlDbType.VarChar).Value = p.TagName;
                // A blog's tag page (BlogID above 0) counts and lists only that blog's posts.
                cmd.Parameters.Add("?BlogID", MySqlDbType.Int32).Value = p.BlogID;
                string blogFilter = p.BlogID > 0 ? " and pt.entityID in (SELECT b.`ID` FROM `blog_content` b WHERE b.`BlogID`=?BlogID)" : "";
                // Counts tag-to-entity links whose tag has the requested name and whose TagType is
                // 1, which is the blog type this query uses; with BlogID above 0 the filter limits
                // them to that blog's posts.
                cmd.CommandText = "SELECT count(pt.entityID) FROM \r\n `tbl_tags` tag join `tbl_entitytotag` pt \r\n on tag.TagID=pt.TagID and tag.TagName=?TagName and pt.TagType=1" + blogFilter + ";";
             

                // TotalRecords is assigned before the page query runs, so the out value is set
                // even when the requested page is empty.
                TotalRecords = Convert.ToInt32(cmd.ExecuteScalar());


                // PageIndex is treated as 1-based: with PageSize 10 and PageIndex 3 the offset is
                // 10 * (3 - 1) = 20, giving "limit 20,10", which is the 21st to 30th posts with
                // the highest IDs first. Each post also carries the Account from its blog_config
                // row.
                cmd.CommandText = string.Format("select DISTINCT c.*,bc.Account from `blog_content` c\r\ninner JOIN `blog_config` bc on (bc.BLogID=c.BlogID)\r\n where c.`ID` in(\r\n SELECT pt.entityID FROM \r\n `tbl_tags` tag join `tbl_entitytotag` pt \r\n on tag.TagID=pt.TagID and tag.TagName=?TagName and pt.TagType=1" + blogFilter + ")  \r\n\r\n order by `ID` desc limit {0},{1};", p.PageSize * (p.PageIndex - 1), p.PageSize);

                // The parameters bound for the count query are still attached, so the page query
                // reuses ?TagName and ?BlogID without binding them again.
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        list.Add(DataHelp.LoadWeblogPost(reader));
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Rewrites a post in a fixed order on one command: remove its tags, remove its category
        /// links, update blog_content, then insert the new tags and links. The deletes must run
        /// first so that the inserts that follow do not leave old tags or links mixed in with the
        /// new ones.
        /// </summary>
        public int UpdatePost(WeblogPost blog, List<Blog.Link> list)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {
                //清除标签
                MySqlCommand cmd = new MySqlCommand("blog_DelPostTag", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?PostID", MySqlDbType.Int32).Value = blog.ID;
                conn.Open();
                cmd.ExecuteNonQuery();

                //删除类目
                cmd.CommandText = "blog_DelTopicLink";
                // The ?PostID parameter added for blog_DelPostTag is still attached, so
                // blog_DelTopicLink runs for the same post ID; clearing the parameters before this
                // line would call it without one.
                cmd.ExecuteNonQuery();

                //更新Blog_Content表

                cmd.Parameters.Clear();
                // Parameters are cleared first so that ?PostID from the delete calls is not sent
                // to Blog_UpdateContent alongside the content parameters.
                cmd.CommandText = "Blog_UpdateContent";
                cmd.Parameters.Add("?ID", MySqlDbType.Int32).Value = blog.ID;
                cmd.Parameters.Add("?BlogID", MySqlDbType.Int32,4).Value = blog.BlogID;
                cmd.Parameters.Add("?Title", MySqlDbType.VarChar, 255).Value = blog.Title;
                cmd.Parameters.Add("?TitleUrl", MySqlDbType.VarChar, 255).Value = blog.TitleUrl;
                cmd.Parameters.Add("?SourceName", MySqlDbType.VarChar, 255).Value = blog.SourceName;// the weblog name of cross-post
                cmd.Parameters.Add("?Text", MySqlDbType.String).Value = blog.Text;
                cmd.Parameters.Add("?PostType", MySqlDbType.Int32).Value = blog.PostType;
                // EnableComment and Hidden are converted from bool to 1 or 0 for the Int16
                // columns.
                cmd.Parameters.Add("?EnableComment", MySqlDbType.Int16).Value = blog.EnableComment ? 1 : 0;
                cmd.Parameters.Add("?Hidden", MySqlDbType.Int16).Value = blog.Hidden ? 1 : 0;
                cmd.Parameters.Add("?Price", MySqlDbType.Int32).Value = blog.Price;
                // The tag list is also stored as one string built by Utils.TagsToString,
                // separately from the per-tag rows that CreateTag adds below.
                cmd.Parameters.Add("?Tags", MySqlDbType.VarChar, 255).Value = Utils.TagsToString(blog.Tags); 

                cmd.Parameters.Add("?Author", MySqlDbType.VarChar, 255).Value = blog.Author;
                cmd.Parameters.Add("?DateAdded",MySqlDbType.DateTime ).Value = blog.DateAdded;
                cmd.Parameters.Add("?ParentID", MySqlDbType.Int32).Value = blog.ParentID;
                cmd.Parameters.Add("?DateUpdated", MySqlDbType.DateTime).Value = blog.DateUpdated;
                cmd.ExecuteNonQuery();

                //插入标签
                cmd.Parameters.Clear();
                // Tags must be non-null, since both this check and TagsToString read it; each tag
                // is then written with CreateTag, tagged as TagType.Blog and linked to blog.ID.
                if (blog.Tags.Count > 0)
                {
                    for (int i = 0; i < blog.Tags.Count; i++)
                    {
                        CreateTag(cmd, blog.Tags[i], blog.ID, TagType.Blog);
                    }
                }

                //添加类目
                foreach (Blog.Link clink in list)
                {
                    // Each link object passed in by the caller has its PostID overwritten with
                    // this post's ID before it is written, so the caller's list is changed too.
                    clink.PostID = blog.ID;
                    TopicToPutCategory(cmd, clink);
                }

                // Returns 1 once every step has run; if any statement fails, its exception
                // propagates and no value is returned.
                return 1;
            }
        }


        /// <summary>
        /// 获取日志所显示的父目录
        /// </summary>
        /// <param name="postID"></param>
        /// <returns></returns>
        public List<Blog.BlogCategory> GetBlogCategoryByPostID(int postID)
        {
            List<Blog.BlogCategory> categoryList = new List<Blog.BlogCategory>();
            using (MySqlConnection conn = GetMySqlConnection())
            {
                // Returns the categories that blog_GetBlogCategoryByPostID reports for the post,
                // in the order the procedure returns them, or an empty list when there are none.
                MySqlCommand cmd = new MySqlCommand("blog_GetBlogCategoryByPostID", conn);
                cmd.CommandType = CommandType.StoredProcedure;
               
                cmd.Parameters.Add("?PostID", MySqlDbType.Int32,4).Value = postID;
                conn.Open();
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        categoryList.Add(DataHelp.LoadBlogCategory(reader));
                    }
                }
                return categoryList;
            }
        }

        public List<TagItem> GetTagTop(int blogID, int count)
        {
            List<TagItem> list = new List<TagItem>();
            using (MySqlConnection conn = GetMySqlConnection())
            {
                // Both blogID and count are handed to blog_getTagTop as they are; how many tags
                // come back and in what order is decided by the procedure.
                MySqlCommand cmd = new MySqlCommand("blog_getTagTop", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?BlogID", MySqlDbType.Int32,4).Value = blogID;
                cmd.Parameters.Add("?Count", MySqlDbType.Int32,4).Value = count;
                conn.Open();
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Each row becomes a TagItem through DataHelp.LoadTagItem, and the list
                        // keeps the procedure's row order.
                        list.Add(DataHelp.LoadTagItem(reader));
                    }
                }
                return list;
            }
        }
    }
}
