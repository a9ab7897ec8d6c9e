/*
 * Implements the ISpacesData store on SQL Server for users, blogs, clubs, forums, the netdisk,
 * photos, messages, tags, payments and site settings. Most public methods build a fresh
 * SqlConnection through GetSqlConnection, or a WSqlCommand from the same connection string, and
 * run one stored procedure or SQL text. Rows are turned into domain objects by DataHelp loaders,
 * or copied into DataTables and DataViews for grid-style results. Writes that touch several
 * tables, such as post, file, photo and topic saves, reuse one command on one open connection in a
 * fixed order with no transaction: old tag rows first, then the entity row, then one CreateTag
 * call per tag. Paged reads return the total through an output @Count parameter that is read only
 * after the row results are consumed, and the search methods pass either caller text or SQL built
 * by a Get...SQL helper to a search procedure.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Common;
using Spaces.Payment;
using Spaces.Blog;
using Spaces.Club;
using Spaces.BBS;
using System.Security.Cryptography;
using System.IO;

namespace Spaces.Data
{
    /// <summary>
    /// Between calls an instance keeps only the connection string and the owner name; connections,
    /// commands and readers are made inside each method, and most are released by using blocks
    /// before it returns.
    /// </summary>
    public class SqlDataProvider : ISpacesData
    {
        /// <summary>
        /// Read again on every call by GetSqlConnection and by each WSqlCommand, so a new value
        /// assigned through ConnectionString takes effect on the next call without rebuilding the
        /// provider.
        /// </summary>
        private string connectionString;
        /// <summary>
        /// The constructor assigns this from its argument and so replaces the "dbo" initializer; a
        /// null argument leaves the field null.
        /// </summary>
        private string databaseOwner = "dbo";

        /// <summary>
        /// Stores both arguments without checking them; a badly formed connection string is only
        /// reported later, when GetSqlConnection builds the first connection.
        /// </summary>
        public SqlDataProvider(string databaseOwner, string connectionString)
        {
            this.connectionString = connectionString;
            this.databaseOwner = databaseOwner;
        }
        
        /// <summary>
        /// 数据库的链接字符串
        /// </summary>
        public string ConnectionString
        {
            // Plain access to the backing field; a value set here is not checked until the next
            // method call builds a connection from it.
            get { return connectionString; }
            set { connectionString = value; }
        }


        #region ISpacesData Members

        #region 用户组

        /// <summary>
        /// Reads every row of User_Group with a plain text query and no filter, mapping each row
        /// through DataHelp.LoadUserGroup; an empty table gives an empty list, not null.
        /// </summary>
        public List<Spaces.UserGroup> GetUserGroups()
        {
            List<Spaces.UserGroup> list = new List<Spaces.UserGroup>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("SELECT * FROM  [User_Group]", conn);
                myCommand.CommandType = CommandType.Text;
                conn.Open();
                using (SqlDataReader dr = myCommand.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadUserGroup(dr));
                    }
                }

            }
            return list;
        }
        #endregion

        #region domain

        /// <summary>
        /// Passes the four Domain fields to Domain_AddDomain, with Flag sent as its int value.
        /// Nothing comes back, so a duplicate or rejected domain only shows up as a SqlException
        /// raised by the procedure.
        /// </summary>
        public void Domain_Create(Domain d)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("Domain_AddDomain", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@Account", SqlDbType.NVarChar,50).Value=d.Account;
                myCommand.Parameters.Add("@Domain", SqlDbType.NVarChar, 255).Value = d.DomainName;
                myCommand.Parameters.Add("@Flag", SqlDbType.Int).Value = (int)d.Flag;
                myCommand.Parameters.Add("@Enable", SqlDbType.Bit).Value = d.Enable;
                conn.Open();
                myCommand.ExecuteNonQuery();

            }
        }

        /// <summary>
        /// The Domain argument acts as a filter object: its four fields go to Domain_Get and each
        /// returned row becomes a Domain through DataHelp.LoadDomain. How each field narrows the
        /// result is decided inside the procedure, and no rows give an empty list.
        /// </summary>
        public List<Domain> Domain_GetDomains(Domain d)
        {
            List<Domain> list = new List<Domain>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("Domain_Get", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@Account", SqlDbType.NVarChar, 50).Value = d.Account;
                myCommand.Parameters.Add("@Domain", SqlDbType.NVarChar, 255).Value = d.DomainName;
                myCommand.Parameters.Add("@Flag", SqlDbType.Int).Value = (int)d.Flag;
                myCommand.Parameters.Add("@Enable", SqlDbType.Bit).Value = d.Enable;
                conn.Open();
                using (SqlDataReader dr = myCommand.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadDomain(dr));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Removes by domain name alone; no account is sent, so the procedure decides which rows
        /// the name matches.
        /// </summary>
        public void Domain_Remove(string domain)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("Domain_DelDomain", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@Domain", SqlDbType.NVarChar, 255).Value = domain;
                conn.Open();
                myCommand.ExecuteNonQuery();

            }
        }

        /// <summary>
        /// Counterpart of Domain_Remove keyed by account instead of domain name.
        /// </summary>
        public void Domain_RemoveUser(string account)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("Domain_DelUser", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@Account", SqlDbType.NVarChar,255).Value = account;
                conn.Open();
                myCommand.ExecuteNonQuery();

            }
        }

        #endregion

        #region 公会

        /// <summary>
        /// 创建1个俱乐部论坛
        /// </summary>
        /// <param name="forum"></param>
        /// <returns></returns>
        public int Club_CreateForum(ClubForum forum)
        {
            // The forum row is created first through Bbs_CreateForum so its new ID exists before
            // the Club_Forums link row is written. The two steps run on separate connections with
            // no shared transaction, so if the insert below fails the forum already exists without
            // a club link.
            int forumID = Bbs_CreateForum(forum);

            using (SqlConnection conn = GetSqlConnection())
            {
                // Both values are formatted straight into the statement text; for example a ClubID
                // of 7 and a new forum ID of 42 make the statement end with VALUES (7 ,42).
                string cmdText = string.Format(@"INSERT INTO  [Club_Forums] ([ClubID] ,[ForumID]) 
                    VALUES ({0} ,{1})",forum.ClubID,forumID);
                SqlCommand myCommand = new SqlCommand(cmdText, conn);
                myCommand.CommandType = CommandType.Text;
                conn.Open();
                myCommand.ExecuteNonQuery();
            }
            // Returns the forum ID produced by the first step, not the row count of the link
            // insert.
            return forumID;
        }

        public int Club_Create(ClubInfo info)
        {
                using (SqlConnection conn = GetSqlConnection())
                {
                    // Sends every ClubInfo field to the Club_Create procedure and returns the
                    // first column of its first row as the new club ID.
                    SqlCommand myCommand = new SqlCommand("Club_Create", conn);
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.Parameters.Add("@Type", SqlDbType.Int, 50)
                        .Value = info.Type;
                    myCommand.Parameters.Add("@Name", SqlDbType.NVarChar, 255)
                        .Value = info.Name;
                    myCommand.Parameters.Add("@Catchword", SqlDbType.NVarChar, 255).Value = info.Catchword;

                    // Tags are flattened into one string by Utils.TagsToString and stored only in
                    // the club row; no per-tag rows are written through CreateTag for clubs,
                    // unlike posts, files, photos and topics.
                    myCommand.Parameters.Add("@Tags", SqlDbType.NVarChar, 255).Value = Spaces.Utils.TagsToString(info.Tags);
                    // Null optional fields are replaced with DBNull.Value because ADO.NET treats a
                    // parameter whose Value is null as not supplied, and a stored procedure call
                    // then fails unless that parameter has a default.
                    if (info.Description != null)
                    {
                        myCommand.Parameters.Add("@Description", SqlDbType.NVarChar, 800).Value = info.Description;
                    }
                    else
                    {
                        myCommand.Parameters.Add("@Description", SqlDbType.NVarChar, 800).Value = DBNull.Value;
                    }
                   

                    myCommand.Parameters.Add("@Theme", SqlDbType.NChar, 50)
                        .Value = info.Theme;
                    if (info.Memo == null)
                    {
                        myCommand.Parameters.Add("@memo", SqlDbType.NText).Value = DBNull.Value;
                    }
                    else
                    {
                        myCommand.Parameters.Add("@memo", SqlDbType.NText)
                            .Value = info.Memo;
                    }

                    myCommand.Parameters.Add("@Locked", SqlDbType.Bit)
                        .Value = info.Locked;
                    myCommand.Parameters.Add("@IsOpen", SqlDbType.Bit)
                        .Value = info.IsOpen;
                    myCommand.Parameters.Add("@VerifyType", SqlDbType.Int)
                        .Value = info.VerifyType;
                    myCommand.Parameters.Add("@JoinCost", SqlDbType.Decimal)
                        .Value = info.JoinCost;
                    myCommand.Parameters.Add("@IsVip", SqlDbType.Bit)
                        .Value = info.IsVip;
                    myCommand.Parameters.Add("@LogoURL", SqlDbType.NVarChar, 255)
                        .Value = info.LogoUrl;
                    myCommand.Parameters.Add("@BannerURL", SqlDbType.NVarChar, 255)
                        .Value = info.BannerUrl;
                    myCommand.Parameters.Add("@Creator", SqlDbType.NVarChar, 50)
                        .Value = info.Creator;
                    myCommand.Parameters.Add("@Owner", SqlDbType.NVarChar, 50)
                        .Value = info.Owner;
                    // Layout is read through the ConfigBase view of ClubInfo; a null layout is
                    // stored as DBNull and any other value is sent as varbinary with no size limit
                    // declared.
                    if (((ConfigBase)info).Layout != null)
                    {
                        myCommand.Parameters.Add("@Layout", SqlDbType.VarBinary)
                        .Value = ((ConfigBase)info).Layout;
                    }
                    else
                    {
                        myCommand.Parameters.Add("@Layout", SqlDbType.VarBinary)
                        .Value = DBNull.Value;
                    }
                    
                    
                    myCommand.Parameters.Add("@Created", SqlDbType.DateTime)
                        .Value = info.Created;
                    conn.Open();
                    // Convert.ToInt32 turns a null scalar, which ExecuteScalar returns when no row
                    // comes back, into 0, so a missing result reaches the caller as club ID 0
                    // instead of an exception; a DBNull scalar would still throw.
                    return Convert.ToInt32(myCommand.ExecuteScalar());
                }
                  
        }


        public int Club_Join(ClubMember user)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // Adds one membership row through Club_JoinUser and returns ExecuteNonQuery's
                // affected-row count, not a member ID.
                SqlCommand myCommand = new SqlCommand("Club_JoinUser", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@ClubID", SqlDbType.Int, 50)
                    .Value = user.ClubID;
                // The account is read through the UserItem view of the ClubMember, the same cast
                // pattern used for ConfigBase layouts.
                myCommand.Parameters.Add("@Account", SqlDbType.NVarChar, 50)
                    .Value = ((UserItem)user).Account;
                myCommand.Parameters.Add("@MemberType", SqlDbType.Int)
                    .Value = user.MemberType;
                myCommand.Parameters.Add("@Status", SqlDbType.Int)
                    .Value = user.Status;
                myCommand.Parameters.Add("@Limits", SqlDbType.Char)
                    .Value = user.Limlits;
                myCommand.Parameters.Add("@AddDated", SqlDbType.DateTime)
                    .Value = user.AddDated;
                conn.Open();
                return myCommand.ExecuteNonQuery();
            }
        }


        public List<ClubMember> Club_GetUsers(int clubID)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// 获取1个公会
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public ClubInfo Club_GetInfo(int clubID)
        {
            // Starts as null and stays null when Club_GetClubInfo returns no row; only the first
            // row is mapped even if the procedure returns more.
            ClubInfo info = null;
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("Club_GetClubInfo", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@ClubID", SqlDbType.Int,4).Value=clubID;
                conn.Open();
                using (SqlDataReader dr = myCommand.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        info = DataHelp.LoadClubInfo(dr);
                    }
                }
                return info;
            }
                
           
        }
        /// <summary>
        /// 获取1个俱乐部的分类论坛
        /// </summary>
        /// <param name="ID">俱乐部ID</param>
        /// <returns></returns>
        public List<ClubForum> Club_GetClubForums(int clubID)
        {
            // Builds the club's forum list from Club_GetClubForums rows through
            // DataHelp.LoadClubForum; an unknown club ID gives an empty list.
            List<ClubForum> list = new List<ClubForum>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("Club_GetClubForums", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@ClubID", SqlDbType.Int, 4).Value = clubID;
                conn.Open();
                using (SqlDataReader dr = myCommand.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadClubForum(dr));
                    }
                }
                return list;
            }
        }

        /// <param name="type">公会成员角色</param>
        /// <returns>返回1个公会的成员</returns>
        public List<ClubMember> Club_GetClubMembers(int clubID, ClubMemberType type)
        {
            // The member-type enum is passed directly as an Int parameter, so the procedure
            // receives its numeric value and decides which members match it.
            List<ClubMember> list = new List<ClubMember>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("Club_GetClubMembers", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@ClubID", SqlDbType.Int, 4).Value = clubID;
                // ClubMemberType goes in unconverted; SqlClient sends the enum's underlying
                // integer for an Int parameter.
                myCommand.Parameters.Add("@MemberType", SqlDbType.Int, 4).Value = type;
                conn.Open();
                using (SqlDataReader dr = myCommand.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadClubMember(dr));
                    }
                }
                return list;
            }
        }

        #endregion

        #region  方志

        /// <summary>
        /// 创建1个方志
        /// </summary>
        /// <param name="post"></param>
        public int CreatePost(WeblogPost blog)
        {
            // Inserts the post, reads its new ID from the @ID output parameter, then writes one
            // tag row per tag on the same open connection, and returns the new ID. CreatePost with
            // a Link list follows the same path and adds category filing at the end.
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("Blog_Insert_Content", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                // @ID is output-only; SQL Server fills it during ExecuteNonQuery and it is read
                // back below as the new post ID.
                myCommand.Parameters.Add("@ID", SqlDbType.Int).Direction = ParameterDirection.Output;
                myCommand.Parameters.Add("@BlogID", SqlDbType.Int, 4).Value = blog.BlogID;
                myCommand.Parameters.Add("@Title", SqlDbType.NVarChar, 255).Value = blog.Title;
                myCommand.Parameters.Add("@TitleUrl", SqlDbType.NVarChar, 1000).Value = blog.TitleUrl;
                myCommand.Parameters.Add("@SourceName", SqlDbType.NVarChar, 255).Value = blog.SourceName;
                myCommand.Parameters.Add("@Text", SqlDbType.Text).Value = blog.Text;
                myCommand.Parameters.Add("@PostType", SqlDbType.Int).Value = blog.PostType;
                myCommand.Parameters.Add("@EnableComment", SqlDbType.Bit).Value = blog.EnableComment;
                myCommand.Parameters.Add("@Hiding", SqlDbType.Bit).Value = blog.Hiding;
                myCommand.Parameters.Add("@Price", SqlDbType.Int).Value = blog.Price;
                // Tags are stored twice: as one flattened string in the post row here and as
                // separate rows through CreateTag after the insert.
                myCommand.Parameters.Add("@Tags", SqlDbType.NVarChar, 255).Value = Spaces.Utils.TagsToString(blog.Tags);
                myCommand.Parameters.Add("@Author", SqlDbType.NVarChar, 255).Value = blog.Author;
                myCommand.Parameters.Add("@DateAdded", SqlDbType.DateTime).Value = blog.DateAdded;
                myCommand.Parameters.Add("@ParentID", SqlDbType.Int).Value = blog.ParentID;
                conn.Open();
                myCommand.ExecuteNonQuery();
                // The output value is unboxed straight to int, so if the procedure leaves @ID
                // unset the DBNull value makes this line throw before any tag row is written.
                int theNewId = (int)myCommand.Parameters["@id"].Value;

                // Drops the insert's parameters before the same command is handed to CreateTag for
                // reuse on the still-open connection.
                myCommand.Parameters.Clear();
                //tag
                if (blog.Tags.Count > 0)
                {
                    // One Spaces_CreateTag call per tag; for example Tags ["a", "b"] give two
                    // calls, each with entity ID theNewId and TagType.BlogTag, and an empty list
                    // skips the loop.
                    for (int i = 0; i < blog.Tags.Count; i++)
                    {
                        CreateTag(myCommand, blog.Tags[i], theNewId, TagType.BlogTag);
                    }
                }
                return theNewId;
            }
        }


        public int UpdatePost(WeblogPost blog)
        {
            // Rewrites a post in four steps on one connection: remove its old blog tag rows,
            // remove its link rows when it is a link post, update the content row, then add the
            // current tags. There is no transaction, so a failure partway leaves the earlier steps
            // applied. The method returns 1 whenever it finishes; errors surface only as
            // exceptions.
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("spaces_DelEntityTag", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                conn.Open();
                myCommand.Parameters.Add("@EntityID", SqlDbType.Int).Value = blog.ID;
                // The tag type is sent with the post ID to spaces_DelEntityTag, the same procedure
                // the file, photo and topic paths call with their own TagType values.
                myCommand.Parameters.Add("@TagType", SqlDbType.Int).Value = TagType.BlogTag;
                myCommand.ExecuteNonQuery();
                myCommand.Parameters.Clear();

                // Only posts of PostType.Link have their blog_delLink rows removed here; the
                // UpdatePost overload that takes a Link list removes links for a different set of
                // types.
                if (blog.PostType == PostType.Link)
                {
                    myCommand.CommandText = "blog_delLink";
                    myCommand.Parameters.Add("@PostID", SqlDbType.Int).Value = blog.ID;
                    myCommand.ExecuteNonQuery();
                }

                // Cleared again so Blog_Update_Content receives only its own parameters and not
                // the @PostID left behind by blog_delLink.
                myCommand.Parameters.Clear();
                myCommand.CommandText = "Blog_Update_Content";
                myCommand.Parameters.Add("@ID", SqlDbType.Int).Value = blog.ID;
                myCommand.Parameters.Add("@BlogID", SqlDbType.Int, 4).Value = blog.BlogID;
                myCommand.Parameters.Add("@Title", SqlDbType.NVarChar, 255).Value = blog.Title;
                myCommand.Parameters.Add("@TitleUrl", SqlDbType.NVarChar, 1000).Value = blog.TitleUrl;
                myCommand.Parameters.Add("@SourceName", SqlDbType.NVarChar, 255).Value = blog.SourceName;
                myCommand.Parameters.Add("@Text", SqlDbType.Text).Value = blog.Text;
                myCommand.Parameters.Add("@PostType", SqlDbType.Int).Value = blog.PostType;
                myCommand.Parameters.Add("@EnableComment", SqlDbType.Bit).Value = blog.EnableComment;
                myCommand.Parameters.Add("@Hiding", SqlDbType.Bit).Value = blog.Hiding;
                myCommand.Parameters.Add("@Price", SqlDbType.Int).Value = blog.Price;
                myCommand.Parameters.Add("@Tags", SqlDbType.NVarChar, 255).Value = Spaces.Utils.TagsToString(blog.Tags);
                myCommand.Parameters.Add("@Author", SqlDbType.NVarChar, 255).Value = blog.Author;
                myCommand.Parameters.Add("@DateAdded", SqlDbType.DateTime).Value = blog.DateAdded;
                myCommand.Parameters.Add("@ParentID", SqlDbType.Int).Value = blog.ParentID;
                // Matches the insert's parameter set plus @ID to select the row and @DateUpdated;
                // DateAdded is sent as well, taken from the object as passed in.
                myCommand.Parameters.Add("@DateUpdated", SqlDbType.DateTime).Value = blog.DateUpdated;
                myCommand.ExecuteNonQuery();

                // Tags are re-added after the content update because the first step deleted every
                // blog tag row of this post.
                if (blog.Tags.Count > 0)
                {
                    for (int i = 0; i < blog.Tags.Count; i++)
                    {
                        CreateTag(myCommand, blog.Tags[i], blog.ID, TagType.BlogTag);
                    }
                }
            }
            return 1;
        }

        /// <summary>
        /// Files a post under a category by calling Blog_TopicToPutCategory with the link's
        /// category, blog and post IDs. It clears whatever the shared command carried and resets
        /// CommandType itself, so it can follow any earlier use of the command, including
        /// CreateTag. The caller must have opened the command's connection.
        /// </summary>
        private void TopicToPutCategory(SqlCommand cmd, Link l)
        {
            cmd.Parameters.Clear();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "Blog_TopicToPutCategory";
            if (!cmd.Parameters.Contains("@CategoryID"))
            cmd.Parameters.Add("@CategoryID", SqlDbType.Int);
            if (!cmd.Parameters.Contains("@BlogID"))
            cmd.Parameters.Add("@BlogID", SqlDbType.Int);
            if (!cmd.Parameters.Contains("@PostID"))
            cmd.Parameters.Add("@PostID", SqlDbType.Int);
            cmd.Parameters["@CategoryID"].Value = l.CategoryID;
            cmd.Parameters["@BlogID"].Value = l.BlogID;
            cmd.Parameters["@PostID"].Value = l.PostID;
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Writes one tag association through Spaces_CreateTag on a command the caller owns and has
        /// opened. The parameter collection is cleared first, so any earlier procedure's parameters
        /// are dropped, and CommandType is left as the caller set it, which has to be
        /// StoredProcedure for the name to run as a procedure.
        /// </summary>
        private void CreateTag(SqlCommand cmd, string tag, int entityID, TagType tagType)
        {
            cmd.Parameters.Clear();
            cmd.CommandText = "Spaces_CreateTag";
            if (!cmd.Parameters.Contains("@Tag"))
                cmd.Parameters.Add("@Tag", SqlDbType.NVarChar);
            if (!cmd.Parameters.Contains("@EntityID"))
                cmd.Parameters.Add("@EntityID", SqlDbType.Int);
            if (!cmd.Parameters.Contains("@TagType"))
                cmd.Parameters.Add("@TagType", SqlDbType.Int);

            cmd.Parameters["@Tag"].Value = tag;
            cmd.Parameters["@EntityID"].Value = entityID;
            // The TagType enum is sent as its numeric value through the Int parameter.
            cmd.Parameters["@TagType"].Value = tagType;
            cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// 读取前N条方志
        /// </summary>
        /// <param name="count">读取方志条数</param>
        /// <returns></returns>
        public List<WeblogPost> GetNewPosts(int count)
        {
            // Returns the posts blog_getNewPostes yields for the given count; how many rows come
            // back and in what order is decided by the procedure.
            List<WeblogPost> list = new List<WeblogPost>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("blog_getNewPostes", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@Count", SqlDbType.Int,4).Value = count ;
                conn.Open();
                using (SqlDataReader dr = myCommand.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadWeblogPost(dr));
                    }
                }
                return list;
            }

        }
        
        /// <summary>
        /// 通过postid获取一篇方志
        /// </summary>
        /// <param name="postID"></param>
        /// <returns></returns>
        public WeblogPost GetPost(int postID,int blogID)
        {
            // Both IDs go to blog_GetPostByID; only the first row is mapped, and null is returned
            // when there is none.
            WeblogPost post = null;
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("blog_GetPostByID", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@PostID", SqlDbType.Int, 4).Value = postID;
                myCommand.Parameters.Add("@BlogID", SqlDbType.Int, 4).Value = blogID;
                conn.Open();
                using (SqlDataReader dr = myCommand.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        post = DataHelp.LoadWeblogPost(dr);
                    }
                }
                return post;
            }
        }
        /// <summary>
        /// 删除方志
        /// </summary>
        /// <param name="postID"></param>
        /// <returns></returns>
        public int DelPost(int postID)
        {
            //连tag一起删除
                using (SqlConnection conn = GetSqlConnection())
                {
                    // Tags are removed through blog_DelPostTag before the content row, on the same
                    // connection, and the value returned is the affected-row count of the content
                    // delete alone. This path does not call spaces_DelEntityTag, unlike the first
                    // UpdatePost.
                    SqlCommand myCommand = new SqlCommand("blog_DelPostTag", conn);
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.Parameters.Add("@PostID", SqlDbType.Int)
                        .Value = postID;
                    conn.Open();
                    myCommand.ExecuteNonQuery();

                    // Cleared before switching procedures so blog_DelContent receives @ID and not
                    // the leftover @PostID.
                    myCommand.Parameters.Clear();
                    myCommand.CommandText = "blog_DelContent";
                    myCommand.Parameters.Add("@ID", SqlDbType.Int, 4).Value = postID;
                    return myCommand.ExecuteNonQuery();
                }
        }
        /// <summary>
        /// 读取评论方志
        /// </summary>
        /// <param name="postID"></param>
        /// <returns></returns>
        public List<WeblogPost> GetFeedBack(int parentID)
        {
            // Reads the replies under parentID from blog_GetFeedBack and maps them with the same
            // LoadWeblogPost used for posts, so replies come back as WeblogPost objects.
            List<WeblogPost> list = new List<WeblogPost>();

            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("blog_GetFeedBack", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@ParentID", SqlDbType.Int, 4).Value = parentID;
                conn.Open();
                using (SqlDataReader dr = myCommand.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadWeblogPost(dr));
                    }
                }
                return list;
            }
        }

        #endregion

        #region  方志
        /// <summary>
        /// 读取分页的方志
        /// </summary>
        /// <param name="blogID"></param>
        /// <returns></returns>
        public List<WeblogPost> GetPagedPost(PagedPost p,out int TotalRecords)
        {
            // Returns one page of posts filtered by blog, post type, hidden flag and category, and
            // passes back through TotalRecords the number the procedure writes to @Count.
            List<WeblogPost> list = new List<WeblogPost>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("blog_GetPagedPosts", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@PageIndex", SqlDbType.Int,4).Value=p.PageIndex;
                myCommand.Parameters.Add("@PageSize", SqlDbType.Int, 4).Value = p.PageSize;
                myCommand.Parameters.Add("@BlogID", SqlDbType.Int, 4).Value =p.BlogID;
                myCommand.Parameters.Add("@PostType", SqlDbType.Int, 4).Value = p.PostType;
                myCommand.Parameters.Add("@Hiding", SqlDbType.Bit).Value = p.Hiding;
                myCommand.Parameters.Add("@CategoryID", SqlDbType.Int, 4).Value = p.CategoryID;
                // Output-only; the procedure sets it, and it is read only after the row results
                // have been consumed.
                myCommand.Parameters.Add("@Count", SqlDbType.Int).Direction = ParameterDirection.Output;
                conn.Open();
                using (SqlDataReader dr = myCommand.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadWeblogPost(dr));
                    }
                    // SqlClient delivers output parameter values only after the reader has moved
                    // past all row results, so NextResult is called before @Count is read; reading
                    // it first would find no value yet.
                    dr.NextResult();
                    // Direct unboxing: if the procedure never sets @Count, the DBNull value makes
                    // this cast throw.
                    TotalRecords = (int)myCommand.Parameters["@Count"].Value;
                }
                return list;
            }
        }
        /// <summary>
        /// 分页读取评论
        /// </summary>
        /// <param name="p"></param>
        /// <param name="TotalRecords"></param>
        /// <returns></returns>
        public List<WeblogPost> GetPagedFeedBack(PagedFeedBack p, out int TotalRecords)
        {
            // Same paging pattern as GetPagedPost but filtered only by ParentID, returning one
            // page of replies and the total through TotalRecords.
            List<WeblogPost> list = new List<WeblogPost>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("blog_GetPagedFeedBack", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@PageIndex", SqlDbType.Int, 4).Value = p.PageIndex;
                myCommand.Parameters.Add("@PageSize", SqlDbType.Int, 4).Value = p.PageSize;
                myCommand.Parameters.Add("@ParentID", SqlDbType.Int, 4).Value = p.ParentID;
                myCommand.Parameters.Add("@Count", SqlDbType.Int).Direction = ParameterDirection.Output;
                conn.Open();
                using (SqlDataReader dr = myCommand.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadWeblogPost(dr));
                    }
                    // Moves past the row results so the @Count output value is available below.
                    dr.NextResult();
                    TotalRecords = (int)myCommand.Parameters["@Count"].Value;
                }
                return list;
            }
        }

        /// <summary>
        /// 通用的sql读取查询
        /// </summary>
        /// <param name="sql">返回字段必需要有方志4个字段 ID,title,dateadded,feedbackcount,webcount</param>
        /// <returns></returns>
        public List<WeblogPost> FindPosts(string sql)
        {
            // Runs caller-supplied SQL text as given and maps every row with LoadWeblogPost, so
            // the SELECT must return the columns that loader reads. No parameters are attached, so
            // any values have to be part of the text the caller passes.
            List<WeblogPost> posts = new List<WeblogPost>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.CommandType = CommandType.Text;
                conn.Open();
                using (SqlDataReader dr = cmd.ExecuteReader())
                {
                    
                    while (dr.Read())
                    {
                        posts.Add(DataHelp.LoadWeblogPost(dr));
                    }
                }
                return posts;
            }
        }

        #endregion

        #region  方志分类

        /// <summary>
        /// 创建1个分类
        /// </summary>
        /// <param name="bc"></param>
        /// <returns></returns>
        public int CreateBlogCategory(BlogCategory bc)
        {
            // Inserts a category and returns the ID the procedure writes to the @CategoryID output
            // parameter.
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("blog_InsertCategory", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@CategoryID", SqlDbType.Int).Direction = ParameterDirection.Output;
                myCommand.Parameters.Add("@BlogID", SqlDbType.Int, 4).Value = bc.BlogID;
                myCommand.Parameters.Add("@Title", SqlDbType.NVarChar, 255).Value =bc.Title;
                myCommand.Parameters.Add("@Active", SqlDbType.Bit).Value = bc.IsActive;
                // CategoryType goes through a TinyInt parameter, so its value has to fit SQL
                // Server's tinyint range of 0 to 255.
                myCommand.Parameters.Add("@CategoryType", SqlDbType.TinyInt).Value = bc.CategoryType;
                myCommand.Parameters.Add("@Description", SqlDbType.NVarChar, 1000).Value = bc.Description;
                myCommand.Parameters.Add("@ParentID", SqlDbType.Int).Value = bc.ParentID;
                conn.Open();
                myCommand.ExecuteNonQuery();
                // Read after ExecuteNonQuery, once the output value has arrived; an unset output
                // makes the int cast throw.
                return (int)myCommand.Parameters["@CategoryID"].Value;
            }

        }

        /// <summary>
        /// 修改分类
        /// </summary>
        /// <param name="bc"></param>
        /// <returns></returns>
        public int UpdateBlogCategory(BlogCategory bc)
        {
            // Same field set as CreateBlogCategory, with the category ID sent as an input to pick
            // the row; returns the affected-row count.
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("blog_UpdateCategory", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@CategoryID", SqlDbType.Int).Value = bc.CategoryID;
                myCommand.Parameters.Add("@BlogID", SqlDbType.Int, 4).Value = bc.BlogID;
                myCommand.Parameters.Add("@Title", SqlDbType.NVarChar, 255).Value = bc.Title;
                myCommand.Parameters.Add("@Active", SqlDbType.Bit).Value = bc.IsActive;
                myCommand.Parameters.Add("@CategoryType", SqlDbType.TinyInt).Value = bc.CategoryType;
                myCommand.Parameters.Add("@Description", SqlDbType.NVarChar, 1000).Value = bc.Description;
                myCommand.Parameters.Add("@ParentID", SqlDbType.Int).Value = bc.ParentID;
                conn.Open();
                return myCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 删除方志分类
        /// </summary>
        /// <param name="categoryID"></param>
        /// <returns></returns>
        public int DelBlogCategory(int categoryID)
        {
            // Deletes by category ID alone and returns the affected-row count reported by
            // blog_DelCategory.
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("blog_DelCategory", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@CategoryID", SqlDbType.Int).Value = categoryID;
                conn.Open();
                return myCommand.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// 通过博客得到博客分类
        /// </summary>
        /// <param name="blogID"></param>
        /// <returns></returns>
        public List<BlogCategory> GetBlogCategoryByBlogID(int blogID)
        {
            // All categories of one blog, in the order blog_GetBlogCategoryByBlogID returns them;
            // an unknown blog gives an empty list.
            List<BlogCategory> list = new List<BlogCategory>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("blog_GetBlogCategoryByBlogID", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@BlogID", SqlDbType.Int, 4).Value = blogID;
                conn.Open();
                using (SqlDataReader dr = myCommand.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadBlogCategory(dr));
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// 通过帖子获取博客分类
        /// </summary>
        /// <param name="postID"></param>
        /// <returns></returns>
        public List<BlogCategory> GetBlogCategoryByPostID(int postID)
        {
            // Categories returned by blog_GetBlogCategoryByPostID for one post ID; empty when the
            // procedure returns none.
            List<BlogCategory> list = new List<BlogCategory>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("blog_GetBlogCategoryByPostID", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@PostID", SqlDbType.Int, 4).Value = postID;
                conn.Open();
                using (SqlDataReader dr = myCommand.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadBlogCategory(dr));
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// 通过帐号获取方志分类
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public List<BlogCategory> GetBlogCategoryByAccount(string account)
        {
            // Looks categories up by account name instead of blog or post ID, mapping each row
            // with LoadBlogCategory.
            List<BlogCategory> list = new List<BlogCategory>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("blog_GetBlogCategoryByAccout", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@Account", SqlDbType.NVarChar,50).Value = account;
                conn.Open();
                using (SqlDataReader dr = myCommand.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadBlogCategory(dr));
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// 通过ID获取1个方志分类
        /// </summary>
        /// <param name="categoryID"></param>
        /// <returns></returns>
        public BlogCategory GetBlogCategory(int categoryID)
        {
            // Returns the first matching category or null when blog_GetBlogCategory returns no
            // row.
            BlogCategory category = null;
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("blog_GetBlogCategory", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@CategoryID", SqlDbType.Int)
                    .Value = categoryID;
                conn.Open();
                using (SqlDataReader dr = myCommand.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        category = DataHelp.LoadBlogCategory(dr);
                    }
                }
                return category;
            }
        }

        #endregion

        #region 转向的方志（交换方志）
        /// <summary>
        /// 创建1个搬移方式或者分类
        /// </summary>
        /// <param name="l"></param>
        /// <returns></returns>
        public int CreateLink(Spaces.Blog.Link l)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // Adds one link row joining a post to a category and blog, with its new-window and
                // active flags, and returns the affected-row count rather than a new ID.
                SqlCommand myCommand = new SqlCommand("Blog_CreateLink", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@CategoryID", SqlDbType.Int).Value=l.CategoryID;
                myCommand.Parameters.Add("@BlogID", SqlDbType.Int).Value =l.BlogID;
                myCommand.Parameters.Add("@PostID", SqlDbType.Int).Value =l.PostID;
                myCommand.Parameters.Add("@NewWindow", SqlDbType.Bit).Value = l.NewWindow;
                myCommand.Parameters.Add("@Active", SqlDbType.Bit).Value = l.IsActive;
                conn.Open();
                return myCommand.ExecuteNonQuery();
            }
        }
        #endregion

        #region  评论
        /// <summary>
        /// 读取所有方志的评论
        /// </summary>
        /// <param name="blogID"></param>
        /// <returns></returns>
        public List<WeblogPost> GetAllPagedFeedBack_bak(PagedFeedBack p, out int TotalRecords)
        {
            // Pages through all replies of one blog with blog_GetAllPagedFeedBack and maps rows as
            // WeblogPost. GetAllPagedFeedBack calls the same procedure with the same parameters
            // but maps rows as BlogComment.
            List<WeblogPost> list = new List<WeblogPost>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("blog_GetAllPagedFeedBack", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@PageIndex", SqlDbType.Int, 4).Value = p.PageIndex;
                myCommand.Parameters.Add("@PageSize", SqlDbType.Int, 4).Value = p.PageSize;
                myCommand.Parameters.Add("@BlogID", SqlDbType.Int, 4).Value = p.BlogID;
                myCommand.Parameters.Add("@Count", SqlDbType.Int).Direction = ParameterDirection.Output;
                conn.Open();
                using (SqlDataReader dr = myCommand.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadWeblogPost(dr));
                    }
                    // Moves past the rows so the @Count output value is populated before it is
                    // read.
                    dr.NextResult();
                    TotalRecords = (int)myCommand.Parameters["@Count"].Value;
                }
                return list;
            }
        }
        #endregion

        #region 标签


        /// <summary>
        /// 分页读取标签下的方志
        /// </summary>
        /// <param name="blogID"></param>
        /// <param name="p"></param>
        /// <param name="TotalRecords"></param>
        /// <returns></returns>
        public List<WeblogPost> GetPagedPostsByTag(PagedTag p, out int TotalRecords)
        {
            // One page of a blog's posts that carry TagName, with the hidden flag passed through;
            // the total comes back in @Count after the rows.
            List<WeblogPost> list = new List<WeblogPost>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("blog_GetPagedByTag", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@PageIndex", SqlDbType.Int, 4).Value=p.PageIndex;
                myCommand.Parameters.Add("@PageSize", SqlDbType.Int, 4).Value = p.PageSize;
                myCommand.Parameters.Add("@BlogID", SqlDbType.Int, 4).Value =p.BlogID;
                myCommand.Parameters.Add("@Hiding", SqlDbType.Bit).Value = p.Hiding;
                myCommand.Parameters.Add("@TagName", SqlDbType.NVarChar, 255).Value = p.TagName;
                myCommand.Parameters.Add("@Count", SqlDbType.Int).Direction = ParameterDirection.Output;
                conn.Open();
                using (SqlDataReader dr = myCommand.ExecuteReader())
                {
                   while (dr.Read())
                    {
                        list.Add(DataHelp.LoadWeblogPost(dr));
                    }
                    dr.NextResult();
                    TotalRecords = (int)myCommand.Parameters["@Count"].Value;
                }
                return list;
            }
        }

        /// <summary>
        /// 得到某博客标签tag排行榜
        /// </summary>
        /// <param name="blogID"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public List<TagItem> GetTagTop(int blogID,int count)
        {
            // Top tags of one blog from blog_getTagTop, each mapped to a TagItem. Two other
            // GetTagTop overloads query by tag type plus blog, or by account plus tag type,
            // through other procedures.
            List<TagItem> list = new List<TagItem>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("blog_getTagTop", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@BlogID", SqlDbType.Int, 4).Value = blogID;
                myCommand.Parameters.Add("@Count", SqlDbType.Int, 4).Value = count;
                conn.Open();
                using (SqlDataReader dr = myCommand.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadTagItem(dr));
                    }
                }
                return list;
            }
        }

        #endregion


        /// <summary>
        /// 获取SQlConnection对象
        /// </summary>
        /// <returns>返回1个SQlConnection对象</returns>
        private SqlConnection GetSqlConnection()
        {
            // Only builds the connection; callers open and dispose it. The SqlConnection
            // constructor rejects a badly formed connection string with an ArgumentException,
            // which is rethrown here as a plain Exception with a fixed message; a well-formed
            // string naming an unreachable server passes this point and fails later at Open.
            try
            {
                return new SqlConnection(connectionString);  
            }
            catch
            {
                throw new Exception("SQL Connection String is invalid.");
            }
        }
        #region Netdisk

        /// <summary>
        /// Registers a download key for a file through NetDisk_AddFileKey. The procedure reports a
        /// refusal in its result: if the first table has a row whose ErrorText is non-empty, that
        /// text is thrown as an Exception, so a return without an exception means the key was
        /// accepted.
        /// </summary>
        public void AddFileKey(FileKey fk)
        {
            // Only the empty string is rejected here, and the check runs before any database work
            // starts.
            if (fk.Key == string.Empty)
            {
                throw new Exception("FileKey不能为空");
            }
            if (fk.Account == string.Empty)
            {
                throw new Exception("用户帐号不能为空");
            }
            using (WSqlCommand cmd = new WSqlCommand(connectionString, "NetDisk_AddFileKey"))
            {
                cmd.AddParameter("@FileKey", SqlDbType.NVarChar, fk.Key);
                cmd.AddParameter("@Account", SqlDbType.NVarChar, fk.Account);
                cmd.AddParameter("@FileID", SqlDbType.NVarChar, fk.FileID);
                cmd.AddParameter("@DownCount", SqlDbType.Int, fk.DownCount);
                cmd.AddParameter("@EndTime", SqlDbType.DateTime, fk.EndTime);
                DataSet ds = cmd.Execute();
                // The first table is renamed so it can be addressed by name below; Tables[0]
                // throws if Execute returns no table at all.
                ds.Tables[0].TableName = "FileKey";
                if (ds.Tables["FileKey"].Rows.Count > 0)
                {
                    // An empty ErrorText means success; the first row is the only one inspected.
                    if (ds.Tables["FileKey"].Rows[0]["ErrorText"].ToString().Length > 0)
                    {
                        throw new Exception(ds.Tables["FileKey"].Rows[0]["ErrorText"].ToString());
                    }
                }
            }
        }
        /// <summary>
        /// Returns the Filekey column of the first row for this account and file, or an empty
        /// string when no row exists, so callers test for an empty string rather than null. A NULL
        /// cell also becomes an empty string through ToString.
        /// </summary>
        public string FileKeyExists(string Account, int fileID)
        {
            using (WSqlCommand cmd = new WSqlCommand(connectionString, "NetDisk_FileKeyExists"))
            {
                cmd.AddParameter("@Account", SqlDbType.NVarChar, Account);
                cmd.AddParameter("@FileID", SqlDbType.Int, fileID);
                DataSet ds = cmd.Execute();
                ds.Tables[0].TableName = "FileKey";
                if (ds.Tables["FileKey"].Rows.Count > 0)
                {
                    return ds.Tables["FileKey"].Rows[0]["Filekey"].ToString();
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Returns the first result table's default view, or a new unbound DataView when the
        /// procedure returns no table, so callers always receive a DataView they can test for rows.
        /// </summary>
        public DataView FileKeyToFilePath(string FileKey)
        {
            using (WSqlCommand cmd = new WSqlCommand(connectionString, "NetDisk_GetFilePath"))
            {
                cmd.AddParameter("@FileKey", SqlDbType.NVarChar, FileKey);
                DataSet ds = cmd.Execute();
                if (ds.Tables.Count > 0)
                {
                    ds.Tables[0].TableName = "FileKey";
                    return ds.Tables["FileKey"].DefaultView;
                }
                return new DataView();
            }
        }
        #endregion

        /// <summary>
        /// Runs raw SQL text through WSqlCommand with CommandType.Text and returns its first table;
        /// a statement that returns no result set makes Tables[0] throw.
        /// </summary>
        public DataTable GetTable(string sql)
        {
            using (WSqlCommand cmd = new WSqlCommand(connectionString, sql))
            {
                cmd.CommandType = CommandType.Text;
                DataSet ds = cmd.Execute();
                return ds.Tables[0];
            }
        }
        /// <summary>
        /// Same as GetTable but hands back the table's DefaultView; NewLoggedSpaces, UpdatedSpaces
        /// and GetNewFiles all go through here with SQL they build themselves.
        /// </summary>
        public DataView GetDataView(string sql)
        {
            using (WSqlCommand cmd = new WSqlCommand(connectionString, sql))
            {
                cmd.CommandType = CommandType.Text;
                DataSet ds = cmd.Execute();
                return ds.Tables[0].DefaultView;
            }
        }
        /// <summary>
        /// Returns the first row of the first table, or null when there is no table or the table is
        /// empty; pairs with GetValue, which accepts that null.
        /// </summary>
        public  DataRow GetDataRow(string sql)
        {
            using (WSqlCommand cmd = new WSqlCommand(connectionString, sql))
            {
                cmd.CommandType = CommandType.Text;
                DataSet ds = cmd.Execute();
                if (ds.Tables.Count > 0)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        return ds.Tables[0].Rows[0];
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// Null-tolerant column read: a null row gives an empty string, and a DBNull cell also
        /// becomes an empty string through Convert.ToString. A Key that names no column of the row
        /// still throws.
        /// </summary>
        public static string GetValue(DataRow dr, string Key)
        {
            if (dr != null)
            {
                return Convert.ToString(dr[Key]);
            }
            return string.Empty;
        }

        #region Blog  有引用


        /// <summary>
        /// 读取某个博客的文章,加入年月条件
        /// </summary>
        /// <param name="blogID">博客id</param>
        /// <param name="Year">年份</param>
        /// <param name="Month">月份</param>
        /// <returns></returns>
        public List<WeblogPost> Blog_GetAllPostsByMonth(int blogID, int Year, int Month)
        {
            // Posts of one blog for a given month and year; both are sent as separate ints, for
            // example Month 2 for February, and the procedure does the date matching.
            List<WeblogPost> list = new List<WeblogPost>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("blog_GetAllPostsByMonth", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@BlogID", SqlDbType.Int, 4).Value= blogID;
                myCommand.Parameters.Add("@Month", SqlDbType.Int, 4).Value = Month;
                myCommand.Parameters.Add("@Year", SqlDbType.Int, 4).Value = Year;
                conn.Open();
                using (SqlDataReader dr = myCommand.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadWeblogPost(dr));
                    }
                    conn.Close();
                    return list;

                }
            }
        }

        #endregion


        #region User_Disk
        /// <summary>
        /// 通过ID得到1个文件夹
        /// </summary>
        /// <param name="DirectoryID"></param>
        /// <returns></returns>
        public UserDirectory GetUserDirectory(string account, int DirectoryID)
        {
            // Returns the first directory row for this ID and account, or null; the loop breaks
            // after one row, so any further rows are ignored.
            UserDirectory ud = null;
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("NetDisk_GetDirectory", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@DirectoryID", SqlDbType.Int, 4).Value = DirectoryID;
                comm.Parameters.Add("@Account", SqlDbType.NVarChar, 50).Value = account;
                conn.Open();
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        ud = DataHelp.LoadUserDirectory(dr);
                        break;
                    }
                }
                conn.Close();
                return ud;
            }
        }
        /// <summary>
        /// 获取子文件夹
        /// </summary>
        public List<UserDirectory> GetUserDirectorys(string Account, int DirectoryID)
        {
            // Lists the subdirectories NetDisk_GetDirectorys returns for DirectoryID under one
            // account, mapped through LoadUserDirectory.
            List<UserDirectory> list = new List<UserDirectory>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("NetDisk_GetDirectorys", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@Account", SqlDbType.NVarChar, 255).Value = Account;
                comm.Parameters.Add("@DirectoryID", SqlDbType.Int, 4).Value = DirectoryID;
                conn.Open();
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadUserDirectory(dr));
                    }
                }
                conn.Close();
                return list;
            }
        }

        /// <summary>
        /// 删除目录以及整个子目录下的文件
        /// </summary>
        /// <param name="directoryID"></param>
        /// <returns></returns>
        public int DelFolder(int directoryID)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // One call to NetDisk_DelDirectory returning its affected-row count. No
                // spaces_DelEntityTag call is made here, unlike DelFile and DelFiles.
                SqlCommand comm = new SqlCommand("NetDisk_DelDirectory", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@DirectoryID", SqlDbType.Int).Value = directoryID;
                conn.Open();
                return comm.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// 批量创建文件夹
        /// </summary>
        /// <param name="dirList"></param>
        public void CreateDirectorys(List<UserDirectory> dirList)
        {
            // Creates every directory in the list with one command on one open connection: the
            // parameters are declared once with their types and sizes, then only their values
            // change per item. Items go in list order with no transaction, so a failing item
            // leaves earlier ones created and later ones untried. New directory IDs are not read
            // back.
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("NetDisk_CreateDirectory", conn);
                comm.CommandType = CommandType.StoredProcedure;
                conn.Open();
                comm.Parameters.Add("@Account", SqlDbType.NVarChar,50);
                comm.Parameters.Add("@Directory", SqlDbType.NVarChar, 255);
                comm.Parameters.Add("@ParentID", SqlDbType.Int,4);
                comm.Parameters.Add("@Attribute", SqlDbType.Int);
                comm.Parameters.Add("@Password", SqlDbType.NVarChar, 50);
                comm.Parameters.Add("@Description", SqlDbType.NVarChar, 1000);
                comm.Parameters.Add("@limits", SqlDbType.NVarChar, 10);
                foreach (UserDirectory ud in dirList)
                {
                    // Values are overwritten in place for each item; a null field here would be
                    // sent as not supplied, since no DBNull substitution is done.
                    comm.Parameters["@Account"].Value = ud.Account;
                    comm.Parameters["@Directory"].Value = ud.Directory;
                    comm.Parameters["@ParentID"].Value = ud.ParentID;
                    comm.Parameters["@Attribute"].Value = ud.Attribute;
                    comm.Parameters["@Password"].Value = ud.Password;
                    comm.Parameters["@Description"].Value = ud.Description;
                    comm.Parameters["@limits"].Value = ud.Limits;
                    comm.ExecuteNonQuery();
                }
                conn.Close();
            }
        }

        /// <summary>
        ///根据ID更新目录
        /// </summary>
        /// <param name="ud"></param>
        /// <returns></returns>
        public int UpdateDirectory(UserDirectory ud)
        {
            // Updates the directory chosen by DirectoryID with every other field of the object and
            // returns the affected-row count.
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("NetDisk_UpdateDirectory", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@Account", SqlDbType.NVarChar, 50).Value = ud.Account;
                comm.Parameters.Add("@Directory",SqlDbType.NVarChar, 1000).Value =ud.Directory;
                comm.Parameters.Add("@DirectoryID",SqlDbType.Int ).Value =ud.DirectoryID;
                comm.Parameters.Add("@ParentID", SqlDbType.Int, 4).Value = ud.ParentID;
                comm.Parameters.Add("@Attribute", SqlDbType.Int, 4).Value = ud.Attribute;
                comm.Parameters.Add("@Password", SqlDbType.NVarChar, 1000).Value = ud.Password;
                comm.Parameters.Add("@Description", SqlDbType.NVarChar, 1000).Value = ud.Description;
                comm.Parameters.Add("@limits", SqlDbType.NVarChar, 1000).Value = ud.Limits;

                conn.Open();
                return comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 通过名称获取磁头
        /// </summary>
        /// <param name="directory"></param>
        /// <returns></returns>
        public UserDisk GetUserDiskByName(int parentID, string directory)
        {
            // Assembles one UserDisk from three result sets in fixed order: the folder itself, its
            // subfolders, then its files. A missing set is tolerated because NextResult returns
            // false, and an empty first set leaves CurrentFolder unset while the object is still
            // returned, never null. UserDisk must already have its Folders and Files lists, since
            // rows are added to them directly.
            UserDisk ud = new UserDisk();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("NetDisk_GetUserDiskByName", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@ParentID", SqlDbType.Int).Value = parentID;
                // @Directory has no declared size, so its length follows the string passed in.
                comm.Parameters.Add("@Directory", SqlDbType.NVarChar).Value = directory;
                conn.Open();
                using (SqlDataReader dr = comm.ExecuteReader())
                {

                    if (dr.Read())
                    {
                        ud.CurrentFolder = DataHelp.LoadUserDirectory(dr);
                    }
                    // Each NextResult both advances to the next set and reports whether one
                    // exists, so the folder list is read only when the procedure returned it.
                    if (dr.NextResult())
                    {
                        while (dr.Read())
                        {
                            ud.Folders.Add(DataHelp.LoadUserDirectory(dr));

                        }
                    }
                    if (dr.NextResult())
                    {
                        while (dr.Read())
                        {
                            ud.Files.Add(DataHelp.LoadUserFile(dr));
                        }
                    }
                }
                conn.Close();
                return ud;
            }

        }
        /// <summary>
        /// 通过目录id改变当前文件夹
        /// </summary>
        /// <param name="folderID"></param>
        /// <returns></returns>
        public UserDisk GetUserDisk(int folderID)
        {
            // Same three-set assembly as GetUserDiskByName, keyed by folder ID instead of parent
            // ID plus folder name.
            UserDisk ud = new UserDisk();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("NetDisk_GetUserDisk", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@DirectoryID", SqlDbType.Int).Value = folderID;
                conn.Open();
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    
                    if (dr.Read())
                    {
                        ud.CurrentFolder = DataHelp.LoadUserDirectory(dr);
                    }
                    if (dr.NextResult())
                    {
                        while (dr.Read())
                        {
                            ud.Folders.Add(DataHelp.LoadUserDirectory(dr));

                        }
                    }
                    if (dr.NextResult())
                    {
                        while (dr.Read())
                        {
                            ud.Files.Add(DataHelp.LoadUserFile(dr));
                        }
                    }
                }
                conn.Close();
                return ud;
            }
        }
        /// <summary>
        /// 随机读取数据
        /// </summary>
        /// <param name="defaultCategory"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public List<UserFile> GetDefaultRes(int parentID, string defaultCategory, int count)
        {
            // Returns the files NetDisk_GetDefaultRes yields for a named directory under parentID,
            // capped by the count sent to the procedure; which rows are chosen is decided there.
            List<UserFile> list = new List<UserFile>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("NetDisk_GetDefaultRes", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@ParentID", SqlDbType.Int).Value = parentID;
                comm.Parameters.Add("@Directory", SqlDbType.NVarChar).Value = defaultCategory;
                comm.Parameters.Add("@Count", SqlDbType.Int).Value = count;
                conn.Open();
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadUserFile(dr));
                    }
                }
                conn.Close();


                return list;
            }
           
        }

        #endregion  User_Disk

        #region 空间信息


        public SiteStatus GetSiteStatus()
        {
            // Keeps the last row mapped while looping, so with several rows only the final one
            // survives; null when the procedure returns no rows.
            SiteStatus option = null;

            using (SqlConnection conn = GetSqlConnection())
            {
                // Opening before the command is built has the same effect as opening after, since
                // nothing runs until ExecuteReader.
                conn.Open();
                SqlCommand comm = new SqlCommand("blog_GetSiteStatus", conn);
                comm.CommandType = CommandType.StoredProcedure;
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        option = DataHelp.LoadSiteStatus(dr);
                    }
                }
            }
            return option;
        }
        #endregion 空间信息

        #region 链接

        public List<UserLink> GetUserLinks(string account)
        {
            // All link rows for an account from User_GetLink, in the order the procedure returns
            // them.
            List<UserLink> links = new List<UserLink>();
            using (SqlConnection conn = GetSqlConnection())
            {
                
                SqlCommand comm = new SqlCommand("User_GetLink", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@Account",SqlDbType.NVarChar).Value=account;
                conn.Open();
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        links.Add(DataHelp.LoadUserLink(dr));
                    }
                }
                conn.Close();
                return links;
            }
        }

        

        #endregion

        
        #region 日志搜索

        public List<WeblogPost> SearchWeblogs(WeblogQuery query)
        {
            
            // Pages a post search through Post_Search, which receives a SELECT text as @SearchSQL:
            // the query's own SearchText when it is non-empty, otherwise text built by
            // GetSearchWeblogsSQL from the query's filter fields. The page of posts is returned
            // and the total is written back into query.TotalRecords.
            List<WeblogPost> posts = new List<WeblogPost>();
            using (SqlConnection conn = GetSqlConnection())
            {
                
                SqlCommand comm = new SqlCommand("Post_Search", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@PageIndex", SqlDbType.Int, 4).Value = query.PageIndex;
                comm.Parameters.Add("@PageSize", SqlDbType.Int, 4).Value = query.PageSize;
                // A non-empty SearchText is used as it stands, and none of the query's filter
                // fields are consulted in that case.
                if (!string.IsNullOrEmpty(query.SearchText))
                {
                    comm.Parameters.Add("@SearchSQL", SqlDbType.NText).Value = query.SearchText;
                }
                else
                {
                    comm.Parameters.Add("@SearchSQL", SqlDbType.NText).Value = GetSearchWeblogsSQL(query);
                }
                comm.Parameters.Add("@Count", SqlDbType.Int).Direction = ParameterDirection.Output;
                conn.Open();

                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        
                        posts.Add(DataHelp.LoadWeblogPost(dr));
                    }
                    dr.NextResult();
                    // The total is stored on the query object rather than an out parameter, after
                    // NextResult has let the output value arrive.
                    query.TotalRecords = (int)comm.Parameters["@Count"].Value;
                }
            }
           return posts;
        }
        private string GetSearchWeblogsSQL(WeblogQuery query)
        {
            // Builds a SELECT of post IDs for Post_Search. Each filled-in filter adds one " and
            // ..." clause after a fixed WHERE, so all filters combine with AND, and one ORDER BY
            // column chosen from SortBy comes before the direction. String values pass through
            // Utils.SqlInput before being quoted into the text; numbers and enum values are
            // formatted directly.
            StringBuilder sb = new StringBuilder();
                  // Blog_Content is joined to its blog's config for the account filter and sort,
                  // and left-joined to links, so a post with several link rows yields one row per
                  // link.
                  sb.Append(@"select p.ID from Blog_Content p 
inner join blog_Config c on (p.blogID=c.blogID)
left  join blog_links l  on (l.postID=p.ID) ");
            // The language filter is an extra inner join on user_UserConfig, so it has to be
            // inserted here, before the WHERE, not with the other filters; posts whose owner has
            // no config row with that language drop out.
            if (!string.IsNullOrEmpty(query.Language))
            sb.AppendFormat(" inner join user_UserConfig uc on(uc.account=c.account and uc.language='{0}') ", Utils.SqlInput(query.Language));
                  // The WHERE starts with a fixed author-exclusion test so every later filter can
                  // begin with " and ".
                  sb.Append(" left  join blog_Categories ca on (ca.CategoryID=l.CategoryID) where p.[Author]<>'系统' ");
            if (query.SearchDateCreated)
            {
                
                // Dates are formatted by AppendFormat with the current culture and used as strict
                // bounds, so a post added exactly at StartDateCreated or EndDateCreated is
                // excluded.
                sb.AppendFormat(@" and p.[DateAdded]>'{0}' and p.[DateAdded]<'{1}' "
                    , query.StartDateCreated,  query.EndDateCreated);
            }
            if (query.SearchDateUpdated)
            {
                // Same strict-bound pattern applied to DateUpdated, controlled by its own
                // SearchDateUpdated flag so both date ranges can be active together.
                sb.AppendFormat(" and p.[DateUpdated]>'{0}' and p.[DateUpdated]<'{1}' "
                    , query.StartDateUpdated, query.EndDateUpdated);
            }
            if (!string.IsNullOrEmpty(query.Author))
            {
                sb.AppendFormat(" and p.[Author] = '{0}' "
                    , Utils.SqlInput(query.Author));
            }
            if (!string.IsNullOrEmpty(query.SourceName))
            {
                // SourceName is a prefix match ('value%'), while Title and TitleUrl below match
                // anywhere in the column ('%value%').
                sb.AppendFormat(" and p.[SourceName] like  '{0}%' "
                    , Utils.SqlInput(query.SourceName));
            }
            if (!string.IsNullOrEmpty(query.Title))
            {
                sb.AppendFormat(" and p.[Title] like  '%{0}%' "
                    , Utils.SqlInput(query.Title));
            }
            if (!string.IsNullOrEmpty(query.TitleUrl))
            {
                sb.AppendFormat(" and p.[TitleUrl] like  '%{0}%' "
                    , Utils.SqlInput(query.TitleUrl));
            }
           
            // Numeric filters apply only to values above zero, so 0 or a negative number means no
            // filter; for example BlogID 12 adds " and p.[BlogID]=12 ".
            if(query.BlogID>0)
            {
                sb.AppendFormat(" and p.[BlogID]={0} ", query.BlogID);
            }
            if (query.ParentID > 0)
            {
                sb.AppendFormat(" and p.[ParentID]={0} ", query.ParentID);
            }
            // FeedBackCount and ShowPostCount are lower bounds using >=, so FeedBackCount 5 keeps
            // rows whose FeedBackCount is 5 or more; ShowPostCount is compared against the
            // WebCount column.
            if (query.FeedBackCount > 0)
            {
                sb.AppendFormat(" and p.[FeedBackCount]>={0} ", query.FeedBackCount);
            }
            if (query.ShowPostCount > 0)
            {
                sb.AppendFormat(" and p.[WebCount]>={0} ", query.ShowPostCount);
            }
            // PostType.None turns the type filter off; any other value is compared as its int.
            if (query.PostType != PostType.None)
            {
                sb.AppendFormat(" and p.[PostType]={0} "
                    , (int)query.PostType);
            }
            if (!string.IsNullOrEmpty(query.Tag))
            {
                // Tags is matched as a substring of the flattened tag string written by
                // TagsToString, so a short tag also matches longer tags that contain it.
                sb.AppendFormat(" and p.[Tags] like  '%{0}%' "
                    , Utils.SqlInput(query.Tag));
            }

            if (!string.IsNullOrEmpty(query.Account))
            {
                sb.AppendFormat(" and c.[Account]= '{0}' "
                    , Utils.SqlInput(query.Account));
            }
            // Maps SortBy to one ORDER BY column; AggLastUpdated and WebLastUpdated are columns
            // separate from DateUpdated.
            switch (query.SortBy)
            {
                case WeblogsBy.WeblogCreateDate:
                    sb.Append(" order by p.[DateAdded] ");
                    break;
                case WeblogsBy.AccountName:
                    sb.Append(" order by c.[Account] ");
                    break;
                case WeblogsBy.WeblogUpdateDate:
                    sb.Append(" order by p.[DateUpdated] ");
                    break;
                case WeblogsBy.FeedBackCount:
                    sb.Append(" order by p.[FeedBackCount] ");
                    break;
                case WeblogsBy.ReadCount:
                    sb.Append(" order by p.[WebCount] ");
                    break;
                case WeblogsBy.Title:
                    sb.Append(" order by p.[Title] ");
                    break;
                case WeblogsBy.ProcessLastUpdateDate:
                    sb.Append(" order by p.[AggLastUpdated] ");
                    break;
                case WeblogsBy.WebLastUpdateDate:
                    sb.Append(" order by p.[WebLastUpdated] ");
                    break;
            }
            // Anything other than SortOrder.Ascending sorts descending.
            if (query.Order == SortOrder.Ascending)
            {
                sb.Append(" asc ");
            }
            else
            {
                sb.Append(" desc ");
            }
            return sb.ToString();
        }
        #endregion
  
        #region User_Files

        /// <summary>
        /// 执行sql语句，返回受影响的行数
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public int ExecuteNonQuery(string sql)
        {
            // Runs caller SQL text with the default CommandType.Text and returns the affected-row
            // count.
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand(sql, conn);
                conn.Open();
                return comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 执行sql语句，返回第一行第一列
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public object ExecuteScalar(string sql)
        {
            // Returns the first column of the first row, null when there is no row and DBNull when
            // that cell is NULL; converting the value is left to the caller.
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand(sql, conn);
                conn.Open();
                return comm.ExecuteScalar();
            }
        }

        /// <summary>
        /// 通过sql语句批量获取文件
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public List<UserFile> GetFilesBySql(string sql)
        {
            // Maps every row of caller-supplied SQL through LoadUserFile, so the SELECT must
            // produce the columns that loader reads.
            List<UserFile> list = new List<UserFile>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand(sql, conn);
                conn.Open();
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadUserFile(dr));
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// 创建1个文件
        /// </summary>
        /// <param name="uf"></param>
        /// <returns></returns>
        public int CreateFile(UserFile uf)
        {
            // Inserts a file record, takes its new ID from the @FileID output, then writes one
            // DiskFileTag row per tag on the same connection and returns the ID.
            using (SqlConnection conn = GetSqlConnection())
            {
                
                SqlCommand comm = new SqlCommand("NetDisk_CreateFile", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@FileID", SqlDbType.Int).Direction=ParameterDirection.Output;
                comm.Parameters.Add("@DirectoryID", SqlDbType.Int, 4).Value =uf.DirectoryID;
                comm.Parameters.Add("@Attribute", SqlDbType.Int, 4).Value = uf.Attribute;
                comm.Parameters.Add("@SourceName", SqlDbType.NVarChar, 255).Value = uf.SourceName;
                comm.Parameters.Add("@Name", SqlDbType.NVarChar, 255).Value = uf.Name;
                comm.Parameters.Add("@Description", SqlDbType.NVarChar, 1000).Value =uf.Description;
                // The Int parameter limits FileSize to the 32-bit range, at most 2,147,483,647.
                comm.Parameters.Add("@FileSize", SqlDbType.Int).Value = uf.FileSize;
                comm.Parameters.Add("@Hits", SqlDbType.Int, 4).Value =uf.Hits;
                comm.Parameters.Add("@Price", SqlDbType.Int, 4).Value =uf.Price;
                comm.Parameters.Add("@Tags", SqlDbType.NVarChar, 255).Value = Spaces.Utils.TagsToString(uf.Tags);
                conn.Open();
                comm.ExecuteNonQuery();
                // Read after ExecuteNonQuery once the output value has arrived; an unset output
                // makes the unboxing throw before any tag is written.
                int FileID=(int)comm.Parameters["@FileID"].Value ;

                comm.Parameters.Clear();
                //tag
                if (uf.Tags.Count > 0)
                {
                    for (int i = 0; i < uf.Tags.Count; i++)
                    {
                        // Each tag row is written with TagType.DiskFileTag so UpdateFile, DelFile
                        // and DelFiles can remove exactly this kind of tag for the file.
                        CreateTag(comm, uf.Tags[i], FileID, TagType.DiskFileTag);
                    }
                }

                return FileID;
            }
        }

        /// <summary>
        /// 创建N个文件
        /// </summary>
        /// <param name="list"></param>
        public void CreateFiles(List<UserFile> list)
        {
            // Bulk form of CreateFile: one insert command whose parameters are declared once and
            // refilled per file, plus a separate tag command on the same open connection. The
            // second command is needed because CreateTag clears its command's parameters, which
            // would wipe the insert's declared set before the next file.
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("NetDisk_CreateFile", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@FileID", SqlDbType.Int).Direction = ParameterDirection.Output;
                comm.Parameters.Add("@DirectoryID", SqlDbType.Int, 4);
                comm.Parameters.Add("@Attribute", SqlDbType.Int, 4);
                comm.Parameters.Add("@SourceName", SqlDbType.NVarChar, 255);
                comm.Parameters.Add("@Name", SqlDbType.NVarChar, 255);
                comm.Parameters.Add("@Description", SqlDbType.NVarChar, 1000);
                comm.Parameters.Add("@FileSize", SqlDbType.Int);
                comm.Parameters.Add("@Hits", SqlDbType.Int, 4);
                comm.Parameters.Add("@Price", SqlDbType.Int, 4);
                comm.Parameters.Add("@Tags", SqlDbType.NVarChar, 255);
                conn.Open();
                // Created with empty text; CreateTag fills in the procedure name on each call, and
                // CommandType is set to StoredProcedure here because CreateTag does not set it.
                SqlCommand tagCommand = new SqlCommand("", conn);
                tagCommand.CommandType = CommandType.StoredProcedure;
                foreach (UserFile uf in list)
                {
                    comm.Parameters["@DirectoryID"].Value = uf.DirectoryID;
                    comm.Parameters["@Attribute"].Value = uf.Attribute;
                    comm.Parameters["@SourceName"].Value = uf.SourceName;
                    comm.Parameters["@Name"].Value = uf.Name;
                    comm.Parameters["@Description"].Value = uf.Description;
                    comm.Parameters["@FileSize"].Value = uf.FileSize;
                    comm.Parameters["@Hits"].Value = uf.Hits;
                    comm.Parameters["@Price"].Value = uf.Price;
                    comm.Parameters["@Tags"].Value = Spaces.Utils.TagsToString(uf.Tags);
                    comm.ExecuteNonQuery();
                    // Each execute refreshes the output parameter, so this reads the ID of the
                    // file just inserted.
                    int FileID = (int)comm.Parameters["@FileID"].Value;

                    //tag
                    if (uf.Tags.Count > 0)
                    {
                        for (int i = 0; i < uf.Tags.Count; i++)
                        {
                            CreateTag(tagCommand, uf.Tags[i], FileID, TagType.DiskFileTag);
                        }
                    }
                }
                
            }
        }

        /// <summary>
        /// 更新1个文件
        /// </summary>
        /// <param name="uf"></param>
        public void UpdateFile(UserFile uf)
        {
            // Same order as UpdatePost: drop the file's DiskFileTag rows, update the record
            // through NetDisk_UPDATEFile, then re-add the tags, all on one connection. Created and
            // Updated are sent from the object here, though the insert does not send them.
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("spaces_DelEntityTag", conn);
                comm.CommandType = CommandType.StoredProcedure;
                conn.Open();
                comm.Parameters.Add("@EntityID", SqlDbType.Int).Value = uf.FileID;
                comm.Parameters.Add("@TagType", SqlDbType.Int).Value = TagType.DiskFileTag;
                comm.ExecuteNonQuery();

                comm.CommandText = "NetDisk_UPDATEFile";
                comm.Parameters.Clear();
                comm.Parameters.Add("@FileID", SqlDbType.Int, 4).Value = uf.FileID;
                comm.Parameters.Add("@DirectoryID", SqlDbType.Int, 4).Value = uf.DirectoryID;
                comm.Parameters.Add("@Attribute", SqlDbType.Int, 4).Value = uf.Attribute;
                comm.Parameters.Add("@SourceName", SqlDbType.NVarChar, 255).Value = uf.SourceName;
                comm.Parameters.Add("@Name", SqlDbType.NVarChar, 255).Value = uf.Name;
                comm.Parameters.Add("@Description", SqlDbType.NVarChar, 1000).Value = uf.Description;
                comm.Parameters.Add("@FileSize", SqlDbType.Int).Value = uf.FileSize;
                comm.Parameters.Add("@Hits", SqlDbType.Int, 4).Value = uf.Hits;
                comm.Parameters.Add("@Price", SqlDbType.Int, 4).Value = uf.Price;
                comm.Parameters.Add("@Tags", SqlDbType.NVarChar, 255).Value = Spaces.Utils.TagsToString(uf.Tags);
                comm.Parameters.Add("@Created", SqlDbType.DateTime).Value = uf.Created;
                comm.Parameters.Add("@Updated", SqlDbType.DateTime).Value = uf.Updated;
                comm.ExecuteNonQuery();
                // Cleared so the command carries nothing from the update into the tag calls.
                comm.Parameters.Clear();
                //tag
                if (uf.Tags.Count > 0)
                {
                    for (int i = 0; i < uf.Tags.Count; i++)
                    {
                        CreateTag(comm, uf.Tags[i], uf.FileID, TagType.DiskFileTag);
                    }
                }

            }
        }
        /// <summary>
        /// 批量删除文件
        /// </summary>
        /// <param name="IDs"></param>
        public void DelFiles(List<int> IDs)
        {
            // For each ID the file row is deleted, then its DiskFileTag rows, both on one
            // connection with no transaction. CommandText is reset at the start of every pass
            // because the previous pass left it on spaces_DelEntityTag. An empty list opens a
            // connection and does nothing else.
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("NetDisk_DelFile", conn);
                comm.CommandType = CommandType.StoredProcedure;
                conn.Open();
                foreach (int ID in IDs)
                {
                    comm.CommandText = "NetDisk_DelFile";
                    comm.Parameters.Add("@FileID", SqlDbType.Int, 4).Value = ID;
                    comm.ExecuteNonQuery();
                    // Cleared between the two procedures so spaces_DelEntityTag does not receive
                    // @FileID, and again after it so the next pass starts with no parameters.
                    comm.Parameters.Clear();
                    comm.CommandText = "spaces_DelEntityTag";
                    comm.Parameters.Add("@EntityID", SqlDbType.Int).Value = ID;
                    comm.Parameters.Add("@TagType", SqlDbType.Int).Value = TagType.DiskFileTag;
                    comm.ExecuteNonQuery();
                    comm.Parameters.Clear();

                }

            }
        }

        /// <summary>
        /// 删除某个文件
        /// </summary>
        /// <param name="fileID"></param>
        public void DelFile(int fileID)
        {
            // Single-file form of DelFiles with the same two-step delete: file row first, then its
            // DiskFileTag rows.
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("NetDisk_DelFile", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@FileID", SqlDbType.Int, 4);
                conn.Open();
                comm.Parameters["@FileID"].Value = fileID;
                comm.ExecuteNonQuery();
                comm.Parameters.Clear();
                comm.CommandText = "spaces_DelEntityTag";
                comm.Parameters.Add("@EntityID", SqlDbType.Int).Value = fileID;
                comm.Parameters.Add("@TagType", SqlDbType.Int).Value = TagType.DiskFileTag;
                comm.ExecuteNonQuery();

            }
        }

        /// <summary>
        /// 获取1个文件的信息
        /// </summary>
        /// <param name="fileID"></param>
        /// <returns></returns>
        public UserFile GetFile(int fileID)
        {
            // Returns the first matching file row mapped through LoadUserFile, or null when there
            // is none.
            UserFile uf = null;
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("NetDisk_GetFile", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@FileID", SqlDbType.Int, 4).Value = fileID;
                conn.Open();
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        uf = DataHelp.LoadUserFile(dr);
                    }
                }
                return uf;
            }
        }

        /// <summary>
        /// 得到某个用户的某个目录下的文件
        /// </summary>
        /// <param name="account"></param>
        /// <param name="currentFolder"></param>
        /// <returns></returns>
        public List<UserFile> GetFiles(int directoryID)
        {
            // All file rows NetDisk_GetFiles returns for one directory ID; an empty directory
            // gives an empty list.
            List<UserFile> list = new List<UserFile>();

            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("NetDisk_GetFiles", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@DirectoryID",SqlDbType.Int,4).Value =directoryID ;						
                conn.Open();
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadUserFile(dr));
                    }
                }
                return list;
            }

        }

        #endregion User_Files

        #region User

        /// <summary>
        /// 创建1个用户
        /// </summary>
        /// <param name="u"></param>
        /// <returns></returns>
        public int CreateUser(Spaces.User u)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // Inserts through User_Create and returns the affected-row count, not an ID. Phone
                // is not sent on create although UpdateUser sends it, and @RegIP and @GoToAddress
                // have no declared size.
                SqlCommand myCommand = new SqlCommand("User_Create", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@Username", SqlDbType.NVarChar, 50).Value = u.Username;
                myCommand.Parameters.Add("@Account", SqlDbType.NVarChar, 50).Value = u.Account;
                myCommand.Parameters.Add("@Email", SqlDbType.NVarChar, 50).Value = u.Email;
                myCommand.Parameters.Add("@Password", SqlDbType.NVarChar, 50).Value = u.Password;
                myCommand.Parameters.Add("@NickName", SqlDbType.NVarChar, 20).Value = u.NickName;
                myCommand.Parameters.Add("@Gender", SqlDbType.Int).Value = u.Gender;
                myCommand.Parameters.Add("@City", SqlDbType.NVarChar, 50).Value = u.City;
                myCommand.Parameters.Add("@Address", SqlDbType.NVarChar, 255).Value = u.Address;
                myCommand.Parameters.Add("@IDNumber", SqlDbType.NVarChar, 20).Value = u.IdNumber;
                myCommand.Parameters.Add("@Birthday", SqlDbType.SmallDateTime).Value = u.Birthday;
                myCommand.Parameters.Add("@Question", SqlDbType.NVarChar, 255).Value = u.Question;
                myCommand.Parameters.Add("@Answer", SqlDbType.NVarChar, 255).Value = u.Answer;
                myCommand.Parameters.Add("@RegIP", SqlDbType.NVarChar).Value = u.RegIP;
                myCommand.Parameters.Add("@GoToAddress", SqlDbType.NVarChar).Value = u.UrlAddress;
                conn.Open();
                return myCommand.ExecuteNonQuery();
            }
        }

       

        public List<Spaces.User> GetUserInAlphabetical(UserQuery query)
        {
            List<Spaces.User> list = new List<Spaces.User>();
            using (SqlConnection conn = GetSqlConnection())
            {
                // Pages users matching query.Letter through user_GetUserInAlphabetical, maps rows
                // to User and writes the total into query.TotalRecords.
                // GetUserConfigInAlphabetical and GetUsersByAlphabetical call the same procedure
                // but turn the rows into UserConfig objects or a DataView.
                SqlCommand myCommand = new SqlCommand("user_GetUserInAlphabetical", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@PageIndex", SqlDbType.Int, 4).Value = query.PageIndex;
                myCommand.Parameters.Add("@PageSize", SqlDbType.Int, 4).Value = query.PageSize;
                // @Letter is declared one character wide, so SqlClient sends at most the first
                // character of a longer Letter value.
                myCommand.Parameters.Add("@Letter", SqlDbType.NVarChar,1).Value = query.Letter;
                myCommand.Parameters.Add("@Count", SqlDbType.Int).Direction = ParameterDirection.Output;
                conn.Open();
                using (SqlDataReader dr = myCommand.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadUser(dr));
                    }
                    dr.NextResult();
                    query.TotalRecords = (int)myCommand.Parameters["@Count"].Value;
                }
                return list;
            }
        }


        public List<UserConfig> GetUserConfigInAlphabetical(PagedUser p, out int totalRecords)
        {
            // Same procedure and parameters as GetUserInAlphabetical, returning UserConfig objects
            // and the total through an out parameter instead of the query object.
            List<UserConfig> list = new List<UserConfig>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("user_GetUserInAlphabetical", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@PageIndex", SqlDbType.Int, 4).Value = p.PageIndex;
                myCommand.Parameters.Add("@PageSize", SqlDbType.Int, 4).Value = p.PageSize;
                myCommand.Parameters.Add("@Letter", SqlDbType.NVarChar, 1).Value =p.Letter;
                myCommand.Parameters.Add("@Count", SqlDbType.Int).Direction = ParameterDirection.Output;
                conn.Open();
                using (SqlDataReader dr = myCommand.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadUserConfig(dr));
                    }
                    dr.NextResult();
                    totalRecords = (int)myCommand.Parameters["@Count"].Value;
                }
                return list;
            }
        }

        public List<Spaces.User> GetUserPaged(PagedUser p, out int totalRecords)
        {
            // Pages users of one group through blog_GetUserPaged; the total arrives in @Count
            // after the rows and is returned through totalRecords.
            List<Spaces.User> list = new List<Spaces.User>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("blog_GetUserPaged", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@PageIndex", SqlDbType.Int, 4).Value = p.PageIndex;
                myCommand.Parameters.Add("@PageSize", SqlDbType.Int, 4).Value = p.PageSize;
                myCommand.Parameters.Add("@GroupID", SqlDbType.Int, 4).Value = p.GroupID;
                myCommand.Parameters.Add("@Count", SqlDbType.Int).Direction = ParameterDirection.Output;
                conn.Open();
                using (SqlDataReader dr = myCommand.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadUser(dr));
                    }
                    dr.NextResult();
                    totalRecords = (int)myCommand.Parameters["@Count"].Value;
                }
                return list;
            }
        }

        public List<UserConfig> GetUserConfigPaged(PagedUser p, out int totalRecords)
        {
            // Group-paged listing mapped as UserConfig; pairs with GetUserPaged, which maps the
            // rows of its own procedure as User.
            List<UserConfig> list = new List<UserConfig>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("blog_GetUserConfigPaged", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@PageIndex", SqlDbType.Int, 4).Value = p.PageIndex;
                myCommand.Parameters.Add("@PageSize", SqlDbType.Int, 4).Value = p.PageSize;
                myCommand.Parameters.Add("@GroupID", SqlDbType.Int, 4).Value = p.GroupID;
                myCommand.Parameters.Add("@Count", SqlDbType.Int).Direction = ParameterDirection.Output;
                conn.Open();
                using (SqlDataReader dr = myCommand.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadUserConfig(dr));
                    }
                    dr.NextResult();
                    totalRecords = (int)myCommand.Parameters["@Count"].Value;
                }
                return list;
            }
        }
        /// <summary>
        /// 更新1个用户信息
        /// </summary>
        /// <param name="u"></param>
        /// <returns></returns>
        public int UpdateUser(Spaces.User u)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // Sends the full user record to User_Update and returns the affected-row count.
                // LastIP and DateLastLogin are sent here, while RegIP and the redirect address are
                // only sent on create.
                SqlCommand myCommand = new SqlCommand("User_Update", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@Username", SqlDbType.NVarChar, 50).Value = u.Username;
                myCommand.Parameters.Add("@Account", SqlDbType.NVarChar, 50).Value = u.Account;
                myCommand.Parameters.Add("@Email", SqlDbType.NVarChar, 50).Value = u.Email;
                myCommand.Parameters.Add("@Password", SqlDbType.NVarChar, 50).Value = u.Password;
                myCommand.Parameters.Add("@Gender", SqlDbType.Int).Value = u.Gender;
                myCommand.Parameters.Add("@NickName", SqlDbType.NVarChar, 20).Value = u.NickName;
                myCommand.Parameters.Add("@City", SqlDbType.NVarChar, 50).Value = u.City;
                myCommand.Parameters.Add("@Phone", SqlDbType.NVarChar, 50).Value = u.Phone;
                myCommand.Parameters.Add("@Address", SqlDbType.NVarChar, 255).Value = u.Address;
                myCommand.Parameters.Add("@IDNumber", SqlDbType.NVarChar, 20).Value = u.IdNumber;
                myCommand.Parameters.Add("@Birthday", SqlDbType.SmallDateTime).Value = u.Birthday;
                myCommand.Parameters.Add("@Question", SqlDbType.NVarChar, 255).Value = u.Question;
                myCommand.Parameters.Add("@Answer", SqlDbType.NVarChar, 255).Value = u.Answer;
                myCommand.Parameters.Add("@LastIP", SqlDbType.NVarChar).Value = u.LastIP;
                myCommand.Parameters.Add("@DateLastLogin", SqlDbType.DateTime).Value = u.DateLastLogin;
                conn.Open();
                return myCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 创建1个用户详细信息
        /// </summary>
        /// <param name="uc"></param>
        /// <returns></returns>
        public int CreateUserConfig(UserConfig uc)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // Inserts the per-account configuration row. Created and Active are sent here but
                // not by UpdateUserConfig, so through this class those two are written only at
                // creation.
                SqlCommand myCommand = new SqlCommand("User_CreateUserConfig", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@Account", SqlDbType.NVarChar, 50).Value = uc.Account;
                myCommand.Parameters.Add("@GroupID", SqlDbType.Int).Value = uc.GroupID;
                myCommand.Parameters.Add("@GuestLimits", SqlDbType.NVarChar, 20).Value = uc.GuestLimits;
                myCommand.Parameters.Add("@Encoding", SqlDbType.Int, 4).Value = uc.Encoding;
                myCommand.Parameters.Add("@Active", SqlDbType.Int, 4).Value = uc.Active;
                myCommand.Parameters.Add("@Server", SqlDbType.NVarChar, 1000).Value = uc.Server;
                myCommand.Parameters.Add("@EnableBlog", SqlDbType.Bit).Value = uc.EnableBlog;
                myCommand.Parameters.Add("@EnableDisk",SqlDbType.Bit).Value =uc.EnableDisk;
                myCommand.Parameters.Add("@Description", SqlDbType.NVarChar, 1000).Value = uc.Description;
                myCommand.Parameters.Add("@Created", SqlDbType.DateTime).Value = uc.Created;
                myCommand.Parameters.Add("@Title", SqlDbType.NVarChar, 255).Value = uc.Title;
                myCommand.Parameters.Add("@AvatarImage", SqlDbType.NVarChar, 255).Value = uc.AvatarImage;
                myCommand.Parameters.Add("@Theme", SqlDbType.NVarChar, 50).Value = uc.Theme;
                myCommand.Parameters.Add("@Language", SqlDbType.NVarChar, 50).Value = uc.Language;

                // Layout is cast to byte[] and sent as VarBinary declared at 7500 bytes; there is
                // no DBNull substitution here, so a null layout leaves the value null, which
                // ADO.NET treats as a parameter not supplied.
                myCommand.Parameters.Add("@Layout", SqlDbType.VarBinary, 7500).Value = (byte[])((ConfigBase)uc).Layout;
                conn.Open();
                return myCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 更新1个用户的详细配置信息
        /// </summary>
        /// <param name="uc"></param>
        /// <returns></returns>
        public int UpdateUserConfig(UserConfig uc)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // Updates the configuration row for the account with the same fields as
                // CreateUserConfig minus Active and Created; returns the affected-row count.
                SqlCommand myCommand = new SqlCommand("User_UpdateUserConfig", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@Account", SqlDbType.NVarChar, 50).Value = uc.Account;
                myCommand.Parameters.Add("@GroupID", SqlDbType.Int).Value = uc.GroupID;
                myCommand.Parameters.Add("@GuestLimits", SqlDbType.NVarChar, 20).Value = uc.GuestLimits;
                myCommand.Parameters.Add("@Encoding", SqlDbType.Int, 4).Value = uc.Encoding;
               
                myCommand.Parameters.Add("@Server", SqlDbType.NVarChar, 1000).Value = uc.Server;
                myCommand.Parameters.Add("@EnableBlog", SqlDbType.Bit).Value = uc.EnableBlog;
                myCommand.Parameters.Add("@EnableDisk", SqlDbType.Bit).Value = uc.EnableDisk;
                myCommand.Parameters.Add("@Description", SqlDbType.NVarChar, 1000).Value = uc.Description;
                myCommand.Parameters.Add("@Title", SqlDbType.NVarChar, 255).Value = uc.Title;
                myCommand.Parameters.Add("@AvatarImage", SqlDbType.NVarChar, 255).Value = uc.AvatarImage;
                myCommand.Parameters.Add("@Theme", SqlDbType.NVarChar, 50).Value = uc.Theme;
                myCommand.Parameters.Add("@Language", SqlDbType.NVarChar, 50).Value = uc.Language;
       
                myCommand.Parameters.Add("@Layout", SqlDbType.VarBinary, 7500).Value = (byte[])((ConfigBase)uc).Layout;
                conn.Open();
                return myCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 读取1个用户的信息
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        public Spaces.User GetUser(string username)
        {
            // Looks a user up by username through User_Get; null when no row comes back.
            Spaces.User user = null;
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("User_Get", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@Username", SqlDbType.NVarChar, 50).Value = username;
                conn.Open();
                using (SqlDataReader dr = myCommand.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        user = DataHelp.LoadUser(dr);
                    }
                }
                conn.Close();
                return user;
            }
        }
        /// <summary>
        /// 账户是否已存在
        /// </summary>
        /// <param name="account">账户名</param>
        /// <returns></returns>
        public bool AccountExists(string account)
        {
            // Existence is tested by passing the account to GetUser, which sends it as @Username
            // to User_Get, so true means a row came back for that value in the username lookup.
            Spaces.User u = GetUser(account);
            if (u != null) return true;
            return false;

        }
        /// <summary>
        /// 读取1个账户的详细信息
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public UserConfig GetUserConfig(string account)
        {
            // First configuration row for the account, or null when User_GetConfig returns none.
            UserConfig user = null;
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("User_GetConfig", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@Account", SqlDbType.NVarChar, 50).Value = account;
                conn.Open();
                using (SqlDataReader dr = myCommand.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        user = DataHelp.LoadUserConfig(dr);
                    }
                }
                conn.Close();
                return user;
            }
        }


        public UserConfig GetUserConfigByBlogID(int blogID)
        {
            // Finds the configuration of the account that owns a blog, keyed by blog ID; null when
            // no row is returned.
            UserConfig user = null;
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("NetDisk_GetUserConfigByBlogID", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@BlogID", SqlDbType.Int).Value = blogID;
                conn.Open();
                using (SqlDataReader dr = myCommand.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        user = DataHelp.LoadUserConfig(dr);
                    }
                }
                conn.Close();
                return user;
            }
        }

        public int CreateUserList(UserList ul)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // Inserts a user list entry and returns the new ID from the @ID output parameter.
                // None of the string parameters has a declared size, so each takes its length from
                // its value.
                SqlCommand comm = new SqlCommand("User_CreateList", conn);
                comm.CommandType = CommandType.StoredProcedure;


                comm.Parameters.Add("@ID", SqlDbType.Int).Direction = ParameterDirection.Output;
                comm.Parameters.Add("@Account", SqlDbType.NVarChar).Value = ul.Account;
                comm.Parameters.Add("@ListType", SqlDbType.Int).Value = ul.ListType;
                comm.Parameters.Add("@Title", SqlDbType.NVarChar).Value = ul.Title;
                comm.Parameters.Add("@Parameter", SqlDbType.NVarChar).Value = ul.Parameter;
                comm.Parameters.Add("@SourceUrl", SqlDbType.NVarChar).Value = ul.SourceUrl;
                comm.Parameters.Add("@Description", SqlDbType.NVarChar).Value = ul.Description;
                conn.Open();
                comm.ExecuteNonQuery();
                return (int)comm.Parameters["@ID"].Value;
            }
        }
        public int UpdateUserList(UserList ul)
        {

            using (SqlConnection conn = GetSqlConnection())
            {

                // Updates the entry chosen by @ID with every other field of the object and returns
                // the affected-row count.
                SqlCommand comm = new SqlCommand("User_UpdateList", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@ID", SqlDbType.Int).Value = ul.ID;
                comm.Parameters.Add("@Account", SqlDbType.NVarChar).Value = ul.Account;
                comm.Parameters.Add("@ListType", SqlDbType.Int).Value = ul.ListType;
                comm.Parameters.Add("@Title", SqlDbType.NVarChar).Value = ul.Title;
                comm.Parameters.Add("@Parameter", SqlDbType.NVarChar).Value = ul.Parameter;
                comm.Parameters.Add("@SourceUrl", SqlDbType.NVarChar).Value = ul.SourceUrl;
                comm.Parameters.Add("@Description", SqlDbType.NVarChar).Value = ul.Description;
                conn.Open();
                return comm.ExecuteNonQuery();
            }
        }

        public int DelUserList(int ID)
        {
            using (SqlConnection conn = GetSqlConnection())
            {

                // Deletes one list entry by ID and returns the affected-row count.
                SqlCommand comm = new SqlCommand("User_delList", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@ID", SqlDbType.Int).Value = ID;
                conn.Open();
                return comm.ExecuteNonQuery();
            }
        }
        public List<UserList> GetUserListByAccount(string account)
        {
            // All list entries of one account from User_GetListByAccount, mapped through
            // LoadUserList.
            List<UserList> list = new List<UserList>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("User_GetListByAccount", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@Account", SqlDbType.NVarChar, 50).Value = account;
                conn.Open();
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadUserList(dr));
                    }
                }
                conn.Close();
                return list;
            }
        }

        /// <summary>
        /// 删除一个用户
        /// </summary>
        /// <param name="account"></param>
        public void DelUser(string account)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // A single call to user_delUser; nothing else is deleted from this method, so any
                // cleanup of the account's other data is whatever that procedure does.
                SqlCommand comm = new SqlCommand("user_delUser", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@Account", SqlDbType.NVarChar).Value = account;
                conn.Open();
                comm.ExecuteNonQuery();

            }
        }

        #endregion

        #region User_Link
        /// <summary>
        /// 创建用户链接
        /// </summary>
        /// <param name="ul">用户链接</param>
        /// <returns>是否成功</returns>
        public int CreateUserLink(UserLink ul)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // Inserts one link for an account and returns the affected-row count rather than
                // the new link ID.
                SqlCommand comm = new SqlCommand("User_CreateLink", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@Account", SqlDbType.NVarChar, 100).Value = ul.Account;
                comm.Parameters.Add("@UrlAddress", SqlDbType.NVarChar).Value = ul.UrlAddress;
                comm.Parameters.Add("@NewWindow", SqlDbType.Bit).Value = ul.NewWindow;
                comm.Parameters.Add("@LinkType", SqlDbType.Int, 4).Value = ul.LinkType;
                comm.Parameters.Add("@LinkName", SqlDbType.NVarChar).Value = ul.LinkName;
                comm.Parameters.Add("@Description", SqlDbType.NVarChar).Value = ul.Description;
                conn.Open();
                return comm.ExecuteNonQuery();
            }
        }
        public int UpdateUserLink(UserLink ul)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // Updates the link chosen by @LinkID; the account is sent too, alongside the other
                // fields.
                SqlCommand comm = new SqlCommand("User_UpdateLink", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@LinkID", SqlDbType.Int,4).Value = ul.LinkID;
                comm.Parameters.Add("@Account", SqlDbType.NVarChar, 100).Value = ul.Account;
                comm.Parameters.Add("@UrlAddress", SqlDbType.NVarChar).Value = ul.UrlAddress;
                comm.Parameters.Add("@NewWindow", SqlDbType.Bit).Value = ul.NewWindow;
                comm.Parameters.Add("@LinkType", SqlDbType.Int, 4).Value = ul.LinkType;
                comm.Parameters.Add("@LinkName", SqlDbType.NVarChar).Value = ul.LinkName;
                comm.Parameters.Add("@Description", SqlDbType.NVarChar).Value = ul.Description;
                conn.Open();
                return comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 删除用户链接
        /// </summary>
        /// <param name="IDs">需要记录的IDs</param>
        public void DelUserLinks(List<int> IDs)
        {
            // One declared @LinkID parameter is reused for each ID on one connection with no
            // transaction, so a failure stops the loop with earlier links already deleted; an
            // empty list deletes nothing.
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("User_DelLink", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@LinkID", SqlDbType.Int, 4);
                conn.Open();
                foreach (int ID in IDs)
                {
                    comm.Parameters["@LinkID"].Value = ID;
                    comm.ExecuteNonQuery();
                }
            }
        }


        public DataView SearchUsers(UserQuery query)
        {
            // Paged user search returning a DataView instead of objects. The SELECT text given to
            // user_Search as @SearchSQL is SearchText when non-empty, otherwise
            // GetSearchUsersSQL's output. The result columns are copied by name into a new table
            // named UsersPaged, and the total is written into query.TotalRecords.
            DataView dv = new DataView();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("user_Search", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@PageIndex", SqlDbType.Int, 4).Value = query.PageIndex;
                comm.Parameters.Add("@PageSize", SqlDbType.Int, 4).Value = query.PageSize;
                if (!string.IsNullOrEmpty(query.SearchText))
                {
                    comm.Parameters.Add("@SearchSQL", SqlDbType.NText).Value = query.SearchText;
                }
                else{
                comm.Parameters.Add("@SearchSQL", SqlDbType.NText).Value =GetSearchUsersSQL(query);
                }
                comm.Parameters.Add("@Count", SqlDbType.Int).Direction = ParameterDirection.Output;
                conn.Open();
                dv.Table = new DataTable("UsersPaged");
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    // Columns are added by name only, so each is typed string, and LoadDataRow
                    // then stores every value, numbers and dates included, as text; NULL cells
                    // stay DBNull.
                    for (int i = 0; i < dr.FieldCount; i++)
                    {
                        dv.Table.Columns.Add(dr.GetName(i));
                    }
                    while (dr.Read())
                    {
                        object[] row = new object[dr.FieldCount];
                        dr.GetValues(row);
                        // With fAcceptChanges true and no primary key on the table, every row is
                        // appended and marked unchanged rather than merged with an earlier row.
                        dv.Table.LoadDataRow(row, true);
                    }
                    // Moves past the row results so the @Count output value is available.
                    dr.NextResult();
                    query.TotalRecords = (int)comm.Parameters["@Count"].Value;
                }
          }
            return dv;
        }
        private string GetSearchUsersSQL(UserQuery query)
        {
            // Builds a SELECT of accounts from view_Users for user_Search. "where 1=1" lets every
            // filter start with " and ". Name, account, nickname and email are substring matches,
            // the two IP filters and city are prefix matches, and GroupID filters only when above
            // zero.
            StringBuilder sb = new StringBuilder();
            sb.Append(@"SELECT u.Account from [view_Users] u  where 1=1  ");
            {
                if (query.SearchJoinedDate)
                {
                    // Strict bounds written with the current culture's date format, so a join date
                    // equal to StartJoinedDate or EndJoinedDate is excluded.
                    sb.AppendFormat(" and u.[Created]>'{0}' and u.[Created]<'{1}' "
                        , query.StartJoinedDate, query.EndJoinedDate);
                }
                if (query.SearchLastLoginDate)
                {
                    sb.AppendFormat(" and u.[DateLastLogin]>'{0}' and u.[DateLastLogin]<'{1}' "
                        , query.StartLoginDate, query.EndLoginDate);
                }
                if (!string.IsNullOrEmpty(query.Username))
                {
                    sb.AppendFormat(" and u.[Username] like  '%{0}%' "
                        , Utils.SqlInput(query.Username));
                }
                if (!string.IsNullOrEmpty(query.Account))
                {
                    sb.AppendFormat(" and u.[Account] like  '%{0}%' "
                        , Utils.SqlInput(query.Account));
                }
                if (!string.IsNullOrEmpty(query.NickName))
                {
                    sb.AppendFormat(" and u.[NickName] like  '%{0}%' "
                        , Utils.SqlInput(query.NickName));
                }
                if (!string.IsNullOrEmpty(query.Email))
                {
                    sb.AppendFormat(" and u.[Email] like  '%{0}%' "
                        , Utils.SqlInput(query.Email));
                }
                if (!string.IsNullOrEmpty(query.LastLoginIP))
                {
                    // Prefix match: a LastLoginIP value keeps rows whose LastIP begins with
                    // exactly those characters; JoinedIP works the same on RegIP.
                    sb.AppendFormat(" and u.[LastIP] like  '{0}%' "
                        , Utils.SqlInput(query.LastLoginIP));
                }
                if (!string.IsNullOrEmpty(query.JoinedIP))
                {
                    sb.AppendFormat(" and u.[RegIP] like  '{0}%' "
                        , Utils.SqlInput(query.JoinedIP));
                }
                if (!string.IsNullOrEmpty(query.City))
                {
                    sb.AppendFormat(" and u.[City] like  '{0}%' "
                        , Utils.SqlInput(query.City));
                }

                // GroupID above zero adds an equality test; 0 or less lists users of every group.
                if (query.GroupID > 0)
                {
                    sb.AppendFormat(" and u.[GroupID]={0}   ", query.GroupID);
                }

                //排序
                switch (query.SortBy)
                {

                    case SortUsersBy.AccountName:
                        sb.Append(" order by u.[Account] ");
                        break;
                    case SortUsersBy.Email:
                        sb.Append(" order by u.[Email] ");
                        break;
                    case SortUsersBy.JoinedDate:
                        sb.Append(" order by u.[Created] ");
                        break;
                    case SortUsersBy.LastLoginDate:
                        sb.Append(" order by u.[DateLastLogin] ");
                        break;
                    case SortUsersBy.Name:
                        sb.Append(" order by u.[Username] ");
                        break;
                    case SortUsersBy.PostCount:

                        // PostCount sorts by a correlated subquery that counts the user's
                        // Blog_Content rows with parentID 0, evaluated once per user row.
                        sb.Append(" order by " +
                            "(SELECT Count([ID])  FROM  [Blog_Content] where BlogID=u.BlogID and parentID=0 ) ");
                        break;

                }
                // Anything other than SortOrder.Ascending sorts descending.
                if (query.Order == SortOrder.Ascending)
                {
                    sb.Append(" asc ");
                }
                else
                {
                    sb.Append(" desc ");
                }
            }
            return sb.ToString();
        }


        #endregion

        #region 角色权限


        public List<Role> Roles_GetRoles()
        {
            // Calls Roles_Get with no parameters and maps every row; Roles_GetRole calls the same
            // procedure with an ID and a name.
            List<Role> list = new List<Role>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("Roles_Get", conn);
                comm.CommandType = CommandType.StoredProcedure;
                conn.Open();
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadRole(dr));
                    }
                }
                return list;
            }
        }
        public Role Roles_GetRole(int roleID, string roleName)
        {
            // Sends both roleID and roleName, with a null name sent as DBNull; which of the two
            // selects the role is decided by Roles_Get. Returns the first row or null.
            Role role = null;
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("Roles_Get", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@RoleID", SqlDbType.Int, 4).Value = roleID;
                if (roleName == null)
                {
                    comm.Parameters.Add("@RoleName", SqlDbType.NVarChar, 255)
                        .Value = DBNull.Value;
                }
                else
                {
                    comm.Parameters.Add("@RoleName", SqlDbType.NVarChar, 255)
                        .Value = roleName;
                }
                conn.Open();
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        role = DataHelp.LoadRole(dr);
                    }
                }
                return role;
            }
        }

        public void AddUserToRole(string username, string roleName)
        {

            using (SqlConnection conn = GetSqlConnection())
            {
                // Links a user to a role by name through Roles_AddUserToRole; nothing is returned,
                // so failures surface only as exceptions.
                SqlCommand comm = new SqlCommand("Roles_AddUserToRole", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@Username", SqlDbType.NVarChar, 255).Value = username;
                comm.Parameters.Add("@RoleName", SqlDbType.NVarChar, 255).Value = roleName;
                conn.Open();
                comm.ExecuteNonQuery();
            }
        }

        public int Roles_CreateRole(Role role)
        {

            using (SqlConnection conn = GetSqlConnection())
            {
                // Creates the role and returns the scalar the procedure produces as its ID; the
                // direct cast requires that scalar to be a non-null int.
                SqlCommand comm = new SqlCommand("Roles_Create", conn);

                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@RoleName", SqlDbType.NVarChar, 255).Value = role.Name;
                comm.Parameters.Add("@Description", SqlDbType.NVarChar, 255).Value = role.Description;
                conn.Open();
                return (int)comm.ExecuteScalar();
            }
        }
        #endregion

        #region 相册

        public int Photo_CreateCategory(PhotoCategory p)
        {
            // Inserts an album category and returns the new ID from the @ID output parameter.
            using (SqlConnection con = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("Photo_CreateCategory", con);
                comm.CommandType = CommandType.StoredProcedure;

                comm.Parameters.Add("@ID", SqlDbType.Int).Direction = ParameterDirection.Output;
                comm.Parameters.Add("@Account", SqlDbType.NVarChar, 50).Value = p.Account;
                comm.Parameters.Add("@Name", SqlDbType.NVarChar, 255).Value = p.Name;
                comm.Parameters.Add("@Password", SqlDbType.NVarChar, 50).Value = p.Password;
                comm.Parameters.Add("@Limits", SqlDbType.Char, 10).Value = p.Limits;
                comm.Parameters.Add("@Description", SqlDbType.NVarChar, 4000).Value = p.Description;
                con.Open();
                comm.ExecuteNonQuery();
                int i = (int)comm.Parameters["@ID"].Value;

                return i;



            }
        }
        public int Photo_CreatePhoto(Photo p)
        {
            using (SqlConnection con = GetSqlConnection())
            {
                // Inserts a photo, reads its ID from @ID, then writes one PhotoTag row per tag on
                // the same connection, returning the photo ID.
                SqlCommand comm = new SqlCommand("Photo_CreatePhoto", con);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@ID", SqlDbType.Int).Direction = ParameterDirection.Output;
                comm.Parameters.Add("@CategoryID", SqlDbType.Int).Value = p.CategoryID;
                comm.Parameters.Add("@image", SqlDbType.NVarChar, 255).Value = p.Image;
                comm.Parameters.Add("@title", SqlDbType.NVarChar, 255).Value = p.Title;
                comm.Parameters.Add("@SmallPic", SqlDbType.NVarChar, 255).Value = p.SmallPic;
                comm.Parameters.Add("@PhotoSize", SqlDbType.Int).Value = p.Size;
                comm.Parameters.Add("@Width", SqlDbType.Int).Value = p.Width;
                comm.Parameters.Add("@height", SqlDbType.Int).Value = p.Height;
                comm.Parameters.Add("@detail", SqlDbType.NText).Value = p.Detail;
                comm.Parameters.Add("@IsCover", SqlDbType.Int).Value = p.IsCover;
                comm.Parameters.Add("@Order", SqlDbType.Int).Value = p.SortOrder;
                comm.Parameters.Add("@Tags", SqlDbType.NVarChar).Value = Spaces.Utils.TagsToString(p.Tags);
                con.Open();
                comm.ExecuteNonQuery();
                // Read after ExecuteNonQuery, once the output value is available; the tag rows
                // below need this ID.
                int photoID = (int)comm.Parameters["@ID"].Value;


                comm.Parameters.Clear();
                //tag
                if (p.Tags.Count > 0)
                {
                    for (int i = 0; i < p.Tags.Count; i++)
                    {
                        CreateTag(comm, p.Tags[i], photoID, TagType.PhotoTag);
                    }
                }
                return photoID;
            }
        }
        public void Photo_DelCategory(int id)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // Deletes one album category by ID; whether its photos go with it is decided by
                // Photo_DelCategory.
                SqlCommand comm = new SqlCommand("Photo_DelCategory", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@ID", SqlDbType.Int).Value = id;
                conn.Open();
                comm.ExecuteNonQuery();
            }
        }
        public void Photo_DelPhoto(int photoID)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // Deletes the photo row, then its PhotoTag rows with the same command, on one
                // connection.
                SqlCommand comm = new SqlCommand("Photo_DelPhoto", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@PhotoID", SqlDbType.Int).Value = photoID;
                conn.Open();
                comm.ExecuteNonQuery();
                comm.Parameters.Clear();
                comm.CommandText = "spaces_DelEntityTag";
                comm.Parameters.Add("@EntityID", SqlDbType.Int).Value = photoID;
                comm.Parameters.Add("@TagType", SqlDbType.Int).Value = TagType.PhotoTag;
                comm.ExecuteNonQuery();
            }
        }
        public List<Photo> Photo_GetPhotos(string account, int categoryID)
        {
            List<Photo> list = new List<Photo>();
            using (SqlConnection conn = GetSqlConnection())
            {
                // Photos of one account and category from Photo_GetPhotos, mapped through
                // LoadPhoto.
                SqlCommand comm = new SqlCommand("Photo_GetPhotos", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@Account", SqlDbType.NVarChar, 50).Value = account;
                comm.Parameters.Add("categoryID", SqlDbType.Int).Value = categoryID;
                conn.Open();
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadPhoto(dr));
                    }
                }
                return list;
            }
        }
        public List<PhotoCategory> Photo_GetCategories(string account)
        {

            // All album categories of one account, in procedure order.
            List<PhotoCategory> list = new List<PhotoCategory>();

            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("Photo_GetCategories", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@Account", SqlDbType.NVarChar, 50).Value = account;
                conn.Open();
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadPhotoCategory(dr));
                    }
                }
                return list;
            }
        }
        public void Photo_UpdateCategory(PhotoCategory p)
        {
            using (SqlConnection con = GetSqlConnection())
            {
                // Also sends MainPhotoID and Updated, which Photo_CreateCategory does not send.
                SqlCommand comm = new SqlCommand("Photo_UpdateCategory", con);
                comm.CommandType = CommandType.StoredProcedure;

                comm.Parameters.Add("@ID", SqlDbType.Int).Value = p.ID;
                comm.Parameters.Add("@Account", SqlDbType.NVarChar, 50).Value = p.Account;
                comm.Parameters.Add("@Name", SqlDbType.NVarChar, 255).Value = p.Name;
                comm.Parameters.Add("@Password", SqlDbType.NVarChar, 50).Value = p.Password;
                comm.Parameters.Add("@Limits", SqlDbType.Char, 10).Value = p.Limits;
                comm.Parameters.Add("@MainPhotoID", SqlDbType.Int).Value = p.MainPhotoID;
                comm.Parameters.Add("@Updated", SqlDbType.DateTime).Value = p.Updated;
                comm.Parameters.Add("@Description", SqlDbType.NVarChar, 4000).Value = p.Description;


                con.Open();
                comm.ExecuteNonQuery();
            }
        }
        public void Photo_UpdatePhoto(Photo p)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // Same order as the other update paths: remove the photo's PhotoTag rows, update
                // the photo through Photo_UpdatePhoto, then re-add tags on one connection.
                SqlCommand comm = new SqlCommand("spaces_DelEntityTag", conn);
                comm.CommandType = CommandType.StoredProcedure;
                conn.Open();
                comm.Parameters.Add("@EntityID", SqlDbType.Int).Value = p.PhotoID;
                comm.Parameters.Add("@TagType", SqlDbType.Int).Value = TagType.PhotoTag;
                comm.ExecuteNonQuery();

                comm.Parameters.Clear();
                comm.CommandText = "Photo_UpdatePhoto";
                comm.Parameters.Add("@PhotoID", SqlDbType.Int).Value = p.PhotoID;
                comm.Parameters.Add("@CategoryID", SqlDbType.Int).Value = p.CategoryID;
                comm.Parameters.Add("@image", SqlDbType.NVarChar, 255).Value = p.Image;
                comm.Parameters.Add("@title", SqlDbType.NVarChar, 255).Value = p.Title;
                comm.Parameters.Add("@SmallPic", SqlDbType.NVarChar, 255).Value = p.SmallPic;
                comm.Parameters.Add("@PhotoSize", SqlDbType.Int).Value = p.Size;
                comm.Parameters.Add("@Width", SqlDbType.Int).Value = p.Width;
                comm.Parameters.Add("@height", SqlDbType.Int).Value = p.Height;
                comm.Parameters.Add("@detail", SqlDbType.NText).Value = p.Detail;
                comm.Parameters.Add("@IsCover", SqlDbType.Int).Value = p.IsCover;
                comm.Parameters.Add("@Order", SqlDbType.Int).Value = p.SortOrder;
                comm.Parameters.Add("@Tags", SqlDbType.NVarChar).Value = Spaces.Utils.TagsToString(p.Tags);
                comm.ExecuteNonQuery();

                //tag
                if (p.Tags.Count > 0)
                {
                    for (int i = 0; i < p.Tags.Count; i++)
                    {
                        CreateTag(comm, p.Tags[i], p.PhotoID, TagType.PhotoTag);
                    }
                }

            }
        }
        public Photo Photo_GetPhoto(int photoID)
        {
            // Returns the first matching photo or null.
            Photo photo = null;
            using (SqlConnection con = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("Photo_GetPhoto", con);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@PhotoID", SqlDbType.Int).Value = photoID;
                con.Open();

                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        photo = DataHelp.LoadPhoto(dr);
                    }
                }
                return photo;
            }
        }
        public PhotoCategory Photo_GetCategory(int id)
        {
            // Returns the first matching category or null; the procedure is called
            // Photo_GetCategoy.
            PhotoCategory photoCategory = null;
            using (SqlConnection con = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("Photo_GetCategoy", con);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@ID", SqlDbType.Int).Value = id;
                con.Open();

                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        photoCategory = DataHelp.LoadPhotoCategory(dr);

                    }
                }
                return photoCategory;
            }
        }

        public List<Photo> SearchPhotos(PhotoQuery query)
        {
            // Same SearchText-or-generated-SQL choice as SearchWeblogs, run through Photo_Search,
            // with the total written into query.TotalRecords.
            List<Photo> list = new List<Photo>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("Photo_Search", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@PageIndex", SqlDbType.Int, 4).Value = query.PageIndex;
                comm.Parameters.Add("@PageSize", SqlDbType.Int, 4).Value = query.PageSize;
                if (!string.IsNullOrEmpty(query.SearchText))
                {
                    comm.Parameters.Add("@SearchSQL", SqlDbType.NText).Value = query.SearchText;
                }
                else
                {
                    comm.Parameters.Add("@SearchSQL", SqlDbType.NText).Value = GetSearchPhotosSQL(query);
                }
                comm.Parameters.Add("@Count", SqlDbType.Int).Direction = ParameterDirection.Output;
                conn.Open();

                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    while (dr.Read())
                    {

                        list.Add(DataHelp.LoadPhoto(dr));
                    }
                    dr.NextResult();
                    query.TotalRecords = (int)comm.Parameters["@Count"].Value;
                }
            }
            return list;
        }
        private string GetSearchPhotosSQL(PhotoQuery query)
        {
            // Builds a SELECT of photo IDs joined to their category so the account filter and
            // account sort can use c.Account. Title and tag are substring matches, account is
            // exact, and the sort is by create time, account or title.
            StringBuilder sb = new StringBuilder();
            sb.Append(@"SELECT d.PhotoID FROM [Photo_Categories] c inner join [Photo_Data] 
d on (c.ID=d.CategoryID)  WHERE 1=1 ");
            if (query.SearchDateCreated)
            {
                // Strict date bounds on the photo's Created column, written with the current
                // culture's format.
                sb.AppendFormat(@" and d.[Created]>'{0}' and d.[Created]<'{1}' "
                    , query.StartDateCreated,  query.EndDateCreated);
            }
            if (!string.IsNullOrEmpty(query.Name))
            {
                sb.AppendFormat(" and d.[title] like  '%{0}%' "
                    , Utils.SqlInput(query.Name));
            }
             if (!string.IsNullOrEmpty(query.Tag))
            {
                sb.AppendFormat(" and d.[Tags] like  '%{0}%' "
                    , Utils.SqlInput(query.Tag));
            }
            if (!string.IsNullOrEmpty(query.Account))
            {
                sb.AppendFormat(" and c.[Account]= '{0}' "
                    , Utils.SqlInput(query.Account));
            }
            if (query.IsCover)
            {
                // The formatted constant yields " and d.[IsCover]= 1 "; a false IsCover adds no
                // filter at all, it does not select photos that are not covers.
                sb.AppendFormat(" and d.[IsCover]= {0} ", (int)1);
            }
            switch (query.SortBy)
            {
                case SortPhotosBy.CreateTime:
                    sb.Append(" order by d.[Created] ");
                    break;
                case SortPhotosBy.AccountName:
                    sb.Append(" order by c.[Account] ");
                    break;
                case SortPhotosBy.Name:
                    sb.Append(" order by d.[title] ");
                    break;
            }
            if (query.Order == SortOrder.Ascending)
            {
                sb.Append(" asc ");
            }
            else
            {
                sb.Append(" desc ");
            }
            return sb.ToString();
        }

        #endregion

        #region 消息
        public int GetNewMsgCount(string account)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // The scalar is unboxed straight to int, so Msg_NewMsgCount must return a non-null
                // int.
                SqlCommand comm = new SqlCommand("Msg_NewMsgCount", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@Account", SqlDbType.NVarChar, 50).Value = account;
                conn.Open();
                return (int)comm.ExecuteScalar();
            }

        }
        public void CreateMessage(Message msg)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // Stores one message; @GroupID is added only for a positive GroupID and is
                // otherwise left out of the call entirely.
                SqlCommand comm = new SqlCommand("Msg_Create", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@Account", SqlDbType.NVarChar, 50).Value = msg.Account;
                comm.Parameters.Add("@FromAccount", SqlDbType.NVarChar, 50).Value = msg.FromAccount;
                comm.Parameters.Add("@Subject", SqlDbType.NVarChar, 255).Value = msg.Subject;
                comm.Parameters.Add("@Body", SqlDbType.NText).Value = msg.Body;
                comm.Parameters.Add("@MessageType", SqlDbType.Int).Value = msg.MsgType;
                comm.Parameters.Add("@ReceiveDated", SqlDbType.DateTime).Value = msg.ReceiveDated;
                if (msg.GroupID > 0)
                {
                    comm.Parameters.Add("@GroupID", SqlDbType.Int).Value = msg.GroupID;
                }
                conn.Open();
                comm.ExecuteNonQuery();
            }
        }
        public void AddFriend(string account, string faccount, FriendType type)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // The FriendType enum goes in as its int; the pair of accounts names who adds
                // whom.
                SqlCommand comm = new SqlCommand("Friends_Add", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@Account", SqlDbType.NVarChar, 50).Value = account;
                comm.Parameters.Add("@FAccount", SqlDbType.NVarChar, 50).Value = faccount;
                comm.Parameters.Add("@FriendType", SqlDbType.Int).Value = type;
                conn.Open();
                comm.ExecuteNonQuery();
            }
        }
        public void RemoveFriend(string account, string faccount)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // Removes the friendship row for the account pair; the friend type is not sent.
                SqlCommand comm = new SqlCommand("Friends_Remove", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@Account", SqlDbType.NVarChar, 50).Value = account;
                comm.Parameters.Add("@FAccount", SqlDbType.NVarChar, 50).Value = faccount;
                conn.Open();
                comm.ExecuteNonQuery();
            }
        }
        public List<Friend> GetFriends(string account)
        {
            // Friend rows of one account mapped through LoadFriend.
            List<Friend> list = new List<Friend>();
            using (SqlConnection conn = GetSqlConnection())
            {

                SqlCommand comm = new SqlCommand("Friends_GetByAccount", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@Account", SqlDbType.NVarChar, 50).Value = account;
                conn.Open();
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadFriend(dr));

                    }
                }
                return list;
            }
        }

        public List<Message> GetMessagesFromUser(string account)
        {
            // Messages returned for one account by Msg_GetMessagesFromUser, mapped through
            // LoadMessage.
            List<Message> list = new List<Message>();
            using (SqlConnection conn = GetSqlConnection())
            {

                SqlCommand comm = new SqlCommand("Msg_GetMessagesFromUser", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@Account", SqlDbType.NVarChar, 50).Value = account;
                conn.Open();
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadMessage(dr));
                    }
                }
                return list;
            }

        }

        public void DeleteMessage(int msgID)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // Deletes one message by ID through Msg_DeleteMessage.
                SqlCommand comm = new SqlCommand("Msg_DeleteMessage", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@ID", SqlDbType.Int).Value = msgID;
                conn.Open();
                comm.ExecuteNonQuery();
            }
        }

        public void DeleteMessages(int[] msgIDs)
        {
            // Reuses one @ID parameter for every ID on one connection; a repeated ID just repeats
            // the call, and there is no transaction across the list.
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("Msg_DeleteMessage", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@ID", SqlDbType.Int);
                conn.Open();
                foreach (int msgID in msgIDs)
                {
                    comm.Parameters["@ID"].Value = msgID;
                    comm.ExecuteNonQuery();
                }
            }
        }
        public Message GetMessage(int msgID)
        {

            // Loops over all rows and keeps the last one mapped; null when Msg_GetMessage returns
            // nothing.
            Message msg = null;

            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("Msg_GetMessage", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@ID", SqlDbType.Int).Value = msgID;
                conn.Open();
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        msg = DataHelp.LoadMessage(dr);
                    }
                }
                return msg;
            }

        }
        #endregion

        #region 用户自定义的相关数据

        public int Fav_AddLayout(FavLayout fav)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // Stores a favourite layout with its bytes from fav.SerializeLayout as varbinary;
                // the new ID is the scalar converted by Convert.ToInt32, so a null scalar gives 0.
                SqlCommand comm = new SqlCommand("Fav_AddLayout", conn);
                comm.CommandType = CommandType.StoredProcedure;
                conn.Open();
                comm.Parameters.Add("@Account", SqlDbType.NVarChar, 50).Value = fav.Account;
                comm.Parameters.Add("@Name", SqlDbType.NVarChar, 255).Value = fav.Name;
                comm.Parameters.Add("@Theme", SqlDbType.NVarChar, 50).Value = fav.Theme;
                comm.Parameters.Add("@Flag", SqlDbType.Int, 50).Value = (int)fav.FavoriteFlag;
                comm.Parameters.Add("@Layout", SqlDbType.VarBinary).Value = fav.SerializeLayout();
                comm.Parameters.Add("@FavDated", SqlDbType.DateTime).Value = fav.FavDated;
                return Convert.ToInt32(comm.ExecuteScalar());
            }
        }
        public void Fav_DelLayout(int favID)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // Deletes one favourite layout by ID.
                SqlCommand comm = new SqlCommand("Fav_DelLayout", conn);
                comm.Parameters.Add("@ID", SqlDbType.Int).Value = favID;
                comm.CommandType = CommandType.StoredProcedure;
                conn.Open();
                comm.ExecuteNonQuery();
            }
        }
        public List<FavLayout> Fav_GetLayouts(string account, FavoriteFlag flag)
        {
            List<FavLayout> list = new List<FavLayout>();
            using (SqlConnection conn = GetSqlConnection())
            {
                // Layouts of one account with the given flag, sent as its int value.
                SqlCommand comm = new SqlCommand("Fav_GetLayouts", conn);
                comm.CommandType = CommandType.StoredProcedure;
                conn.Open();
                comm.Parameters.Add("@Account", SqlDbType.NVarChar, 50).Value = account;
                comm.Parameters.Add("@Flag", SqlDbType.Int, 50).Value = (int)flag;
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadFavLayout(dr));
                    }
                }
            }
            return list;
        }


        public List<Photo> GetPhotoPageByTag(PageQuery pq)
        {
            // Pages an account's photos carrying a tag through Photo_GetPageByTag; the total goes
            // into pq.TotalRecords after NextResult.
            List<Photo> list = new List<Photo>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("Photo_GetPageByTag", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@PageIndex", SqlDbType.Int, 4).Value = pq.PageIndex;
                comm.Parameters.Add("@PageSize", SqlDbType.Int, 4).Value = pq.PageSize;
                comm.Parameters.Add("@Account", SqlDbType.NVarChar, 50).Value = pq.Account;
                comm.Parameters.Add("@Tag", SqlDbType.NVarChar, 50).Value = pq.Tag;
                comm.Parameters.Add("@Count", SqlDbType.Int).Direction = ParameterDirection.Output;
                conn.Open();
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadPhoto(dr));
                    }
                    dr.NextResult();
                    pq.TotalRecords = (int)comm.Parameters["@Count"].Value;
                }
                return list;
            }
        }
        public List<UserFile> GetFilePageByTag(PageQuery pq)
        {
            // Same paging as GetPhotoPageByTag for netdisk files, mapped through LoadUserFile.
            List<UserFile> list = new List<UserFile>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("NetDisk_GetPageByTag", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@PageIndex", SqlDbType.Int, 4).Value = pq.PageIndex;
                comm.Parameters.Add("@PageSize", SqlDbType.Int, 4).Value = pq.PageSize;
                comm.Parameters.Add("@Account", SqlDbType.NVarChar, 50).Value = pq.Account;
                comm.Parameters.Add("@Tag", SqlDbType.NVarChar, 50).Value = pq.Tag;
                comm.Parameters.Add("@Count", SqlDbType.Int).Direction = ParameterDirection.Output;
                conn.Open();
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadUserFile(dr));
                    }
                    dr.NextResult();
                    pq.TotalRecords = (int)comm.Parameters["@Count"].Value;
                }
                return list;
            }
        }

        #endregion 用户自定义的相关数据


        #region 标签

        public List<TagItem> GetTagPage(PageQuery pq)
        {

            // Pages tags of one TagType through Tag_GetPaged, named here with its dbo schema; the
            // total is written into pq.TotalRecords.
            List<TagItem> list = new List<TagItem>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("[dbo].[Tag_GetPaged]", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@PageIndex", SqlDbType.Int, 4).Value = pq.PageIndex;
                comm.Parameters.Add("@PageSize", SqlDbType.Int, 4).Value = pq.PageSize;
                comm.Parameters.Add("@TagType", SqlDbType.Int, 4).Value = (int)pq.TagType;
                comm.Parameters.Add("@Count", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                conn.Open();
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadTagItem(dr));
                    }
                    dr.NextResult();
                    pq.TotalRecords = (int)comm.Parameters["@Count"].Value;
                }
            }
            return list;
        }

        public List<TagItem> SearchTags(PageQuery pq)
        {
            // Paged tag search through Tag_Search. An empty or null keyword is sent as DBNull, and
            // the three date parameters are added only when SearchDateCreated is set, otherwise
            // they are left out of the call.
            List<TagItem> list = new List<TagItem>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("Tag_Search", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@PageIndex", SqlDbType.Int, 4).Value = pq.PageIndex;
                comm.Parameters.Add("@PageSize", SqlDbType.Int, 4).Value = pq.PageSize;
                comm.Parameters.Add("@TagType", SqlDbType.Int, 4).Value = (int)pq.TagType;
                if (string.IsNullOrEmpty(pq.KeyWord))
                {
                    comm.Parameters.Add("@KeyWord", SqlDbType.NVarChar, 50).Value = DBNull.Value;
                }
                else
                {
                    comm.Parameters.Add("@KeyWord", SqlDbType.NVarChar, 50).Value = pq.KeyWord;
                }
                if (pq.SearchDateCreated)
                {
                    comm.Parameters.Add("@SearchDateCreated", SqlDbType.Bit).Value = pq.SearchDateCreated;
                    comm.Parameters.Add("@StartDate", SqlDbType.DateTime).Value = pq.StartDateTime;
                    comm.Parameters.Add("@EndDate", SqlDbType.DateTime).Value = pq.EndDateTime;
                }
                comm.Parameters.Add("@Count", SqlDbType.Int, 4).Direction = ParameterDirection.Output;
                conn.Open();

                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadTagItem(dr));
                    }
                    dr.NextResult();
                    pq.TotalRecords = (int)comm.Parameters["@Count"].Value;
                }

            }
            return list;
        }



        #endregion

        #region 支付

        public Guid Pay_CreateOrder(Order order)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // Inserts an order under the Guid the caller has already placed in order.OrderID
                // and returns that same Guid; no ID is generated here. @IFOrderID is always sent
                // as the string "0", whatever the order holds.
                SqlCommand comm = new SqlCommand("pay_CreateOrder", conn);
                comm.CommandType = CommandType.StoredProcedure;
                conn.Open();
                comm.Parameters.Add("@orderID", SqlDbType.UniqueIdentifier).Value = order.OrderID;
                comm.Parameters.Add("@Account", SqlDbType.NVarChar, 50).Value = order.Account;
                comm.Parameters.Add("@IP", SqlDbType.NChar,20).Value = order.IP;
                comm.Parameters.Add("@IFOrderID", SqlDbType.NVarChar, 50).Value = "0";
                comm.Parameters.Add("@Status", SqlDbType.Int).Value = order.Status;
                comm.Parameters.Add("@Price", SqlDbType.Float).Value = order.Price;
                comm.Parameters.Add("@PaymentType", SqlDbType.Int).Value = order.PaymentType;
                comm.Parameters.Add("@Service", SqlDbType.Int).Value = order.Service;
                comm.Parameters.Add("@OrderDated", SqlDbType.DateTime).Value = order.OrderDated;
                comm.Parameters.Add("@PayDated", SqlDbType.DateTime).Value = order.PayDated;
                comm.ExecuteNonQuery();
                return order.OrderID;
            }
        }
        public int Pay_UpdateOrder(Order order)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // Rewrites every order field, again sending @IFOrderID as "0", and returns the
                // affected-row count.
                SqlCommand comm = new SqlCommand("pay_UpdateOrder", conn);
                comm.CommandType = CommandType.StoredProcedure;
                conn.Open();
                comm.Parameters.Add("@orderID", SqlDbType.UniqueIdentifier).Value = order.OrderID;
                comm.Parameters.Add("@Account", SqlDbType.NVarChar, 50).Value = order.Account;
                comm.Parameters.Add("@IP", SqlDbType.NChar, 20).Value = order.IP;
                comm.Parameters.Add("@IFOrderID", SqlDbType.NVarChar, 50).Value = "0";
                comm.Parameters.Add("@Status", SqlDbType.Int).Value = order.Status;
                comm.Parameters.Add("@Price", SqlDbType.Float).Value = order.Price;
                comm.Parameters.Add("@PaymentType", SqlDbType.Int).Value = order.PaymentType;
                comm.Parameters.Add("@Service", SqlDbType.Int).Value = order.Service;
                comm.Parameters.Add("@OrderDated", SqlDbType.DateTime).Value = order.OrderDated;
                comm.Parameters.Add("@PayDated", SqlDbType.DateTime).Value = order.PayDated;
                return comm.ExecuteNonQuery();
            }
        }

        public int Pay_UpdateOrderStatus(Guid OrderID, OrderStatus status)
        {
            throw new Exception("The method or operation is not implemented.");
        }

      

        public Order Pay_GetOrder(Guid orderID)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // The reader is handed to DataHelp.LoadOrder before any Read call, so advancing to
                // the row, and what happens when there is none, depends on that loader.
                SqlCommand comm = new SqlCommand("pay_GetOrder", conn);
                comm.CommandType = CommandType.StoredProcedure;
                conn.Open();
                comm.Parameters.Add("@OrderID", SqlDbType.UniqueIdentifier).Value = orderID;
                using (SqlDataReader dr = comm.ExecuteReader())
                {

                    return DataHelp.LoadOrder(dr);

                }
            }            
        }

        public Guid Pay_CreateDomainOrder(DomainOrder order)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // Same caller-supplied Guid pattern as Pay_CreateOrder; BindDomainType is sent as
                // its int value.
                SqlCommand comm = new SqlCommand("pay_CreateDomainOrder", conn);
                comm.CommandType = CommandType.StoredProcedure;
                conn.Open();
                comm.Parameters.Add("@OrderID", SqlDbType.UniqueIdentifier).Value = order.OrderID;
                comm.Parameters.Add("@Account", SqlDbType.NVarChar, 50).Value = order.Account;
                comm.Parameters.Add("@Domain", SqlDbType.NVarChar, 255).Value = order.Domain;
                comm.Parameters.Add("@BindType", SqlDbType.Int).Value = (int)order.BindDomainType;
                comm.Parameters.Add("@Active", SqlDbType.Bit).Value = order.Active;
                comm.ExecuteNonQuery();
                return order.OrderID;
            }
        }

        public int Pay_UpdateDomainOrder(DomainOrder order)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // Sends both the integer row ID and the order Guid along with the domain fields;
                // returns the affected-row count.
                SqlCommand comm = new SqlCommand("pay_UpdateDomainOrder", conn);
                comm.CommandType = CommandType.StoredProcedure;
                conn.Open();
                comm.Parameters.Add("@ID", SqlDbType.Int).Value = order.ID;
                comm.Parameters.Add("@OrderID", SqlDbType.UniqueIdentifier).Value = order.OrderID;
                comm.Parameters.Add("@Account", SqlDbType.NVarChar, 50).Value = order.Account;
                comm.Parameters.Add("@Domain", SqlDbType.NVarChar, 255).Value = order.Domain;
                comm.Parameters.Add("@BindType", SqlDbType.Int).Value = (int)order.BindDomainType;
                comm.Parameters.Add("@Active", SqlDbType.Bit).Value = order.Active;
                return comm.ExecuteNonQuery();
            }
        }

        public DomainOrder Pay_GetDomainOrder(int ID)
        {
            return null;
        }

        public DomainOrder Pay_GetDomainOrderByOrderID(Guid orderID)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // As with Pay_GetOrder, the reader goes to DataHelp.LoadDomainOrder unread, and
                // that loader decides how a missing row is handled.
                SqlCommand comm = new SqlCommand("pay_GetDomainOrderByOrderID", conn);
                comm.CommandType = CommandType.StoredProcedure;
                conn.Open();
                comm.Parameters.Add("@OrderID", SqlDbType.UniqueIdentifier).Value = orderID;
                using (SqlDataReader dr = comm.ExecuteReader())
                {

                    return DataHelp.LoadDomainOrder(dr);

                }
            }            
        }


        #endregion

        #region 论坛模块

        public void Bbs_DelReply(int id)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // Deletes one reply by ID; unlike Bbs_DelTopic, no tag rows are touched.
                SqlCommand comm = new SqlCommand("BBS_DelReply", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@ID", SqlDbType.Int, 4).Value=id;
                conn.Open();
                comm.ExecuteNonQuery();
            }
            
        }
        public void Bbs_DelTopic(int id)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // Deletes the topic, then its BbsTag rows through spaces_DelEntityTag, on one
                // connection.
                SqlCommand comm = new SqlCommand("BBS_DelTopic", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@ID", SqlDbType.Int, 4).Value = id;
                conn.Open();
                comm.ExecuteNonQuery();
                comm.Parameters.Clear();
                comm.CommandText = "spaces_DelEntityTag";
                comm.Parameters.Add("@EntityID", SqlDbType.Int).Value = id;
                comm.Parameters.Add("@TagType", SqlDbType.Int).Value = TagType.BbsTag;
                comm.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// 改变帖子状态
        /// </summary>
        /// <param name="topicID"></param>
        /// <param name="s"></param>
        public void Bbs_SetTopicStatus(int topicID,BbsPostStatus s)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // Sends the new status enum as its int for the given topic.
                SqlCommand comm = new SqlCommand("Bbs_AlterTopicStatus", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@ID", SqlDbType.Int, 4).Value = topicID;
                comm.Parameters.Add("@Status", SqlDbType.Int, 4).Value = s;
                conn.Open();
                comm.ExecuteNonQuery();
            }
        }

        public void Bbs_AddManage(int forumID, string account)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // Adds an account as a manager of one forum.
                SqlCommand comm = new SqlCommand("bbs_AddManage", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@ForumID", SqlDbType.Int, 4).Value = forumID;
                comm.Parameters.Add("@Account", SqlDbType.NVarChar, 50).Value = account;
                conn.Open();
                comm.ExecuteNonQuery();
            }
        }

        public void Bbs_UpdateUserForumConfig(UserForumConfig ufc)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // Writes a user's forum profile; the Singnature property is sent as @Signature,
                // together with the post counters and approval flag.
                SqlCommand comm = new SqlCommand("bbs_UpdateUserConfig", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@Account", SqlDbType.NVarChar, 50).Value = ufc.Account;
                comm.Parameters.Add("@RankID", SqlDbType.Int, 4).Value = ufc.RankID;
                comm.Parameters.Add("@Signature", SqlDbType.NVarChar, 1000).Value = ufc.Singnature;
                comm.Parameters.Add("@Theme", SqlDbType.NVarChar, 50).Value = ufc.Theme;
                comm.Parameters.Add("@NumTopics", SqlDbType.Int).Value = ufc.NumTopics;
                comm.Parameters.Add("@NumReply", SqlDbType.Int).Value = ufc.NumReply;
                comm.Parameters.Add("@Approved", SqlDbType.Bit).Value = ufc.Approved;
                conn.Open();
                comm.ExecuteNonQuery();
            }
        }

        public int Bbs_CreateTopic(Topic t)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // The new topic ID comes back as the scalar result rather than an output parameter
                // and is unboxed directly, so the procedure must select it as a non-null int. Tag
                // rows follow as BbsTag entries on the same connection.
                SqlCommand comm = new SqlCommand("bbs_CreateTopic", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@ForumID", SqlDbType.Int, 4).Value = t.ForumID;
                comm.Parameters.Add("@Account", SqlDbType.NVarChar, 50).Value = t.Account;
                comm.Parameters.Add("@Subject", SqlDbType.NVarChar, 255).Value = t.Subject;
                comm.Parameters.Add("@Content", SqlDbType.NText).Value = t.Content;
                comm.Parameters.Add("@PublishDate", SqlDbType.DateTime).Value = t.PublishDate;
                comm.Parameters.Add("@PersonalForumID", SqlDbType.Int, 4).Value = t.PersonalForumID;
                comm.Parameters.Add("@Status", SqlDbType.Int, 4).Value = (int)t.PostStatus;
                
                comm.Parameters.Add("@Tags", SqlDbType.NVarChar, 255).Value = Spaces.Utils.TagsToString(t.Tags);
                conn.Open();
                int topicID = (int)comm.ExecuteScalar();

                //tag
                comm.Parameters.Clear();

                // One CreateTag call per tag with the new topic ID; an empty list writes none.
                if (t.Tags.Count > 0)
                {
                    for (int i = 0; i < t.Tags.Count; i++)
                    {
                        CreateTag(comm, t.Tags[i], topicID, TagType.BbsTag);
                    }
                }
                return topicID;
            }
        }

        public void Bbs_AddReply(PostItem p)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // The reply's Title is sent as @Subject and its PublishDate as @ReplyDate.
                SqlCommand comm = new SqlCommand("BBS_AddReply", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@TopicID", SqlDbType.Int, 4).Value = p.TopicID;
                comm.Parameters.Add("@Account", SqlDbType.NVarChar, 50).Value = p.Account;
                comm.Parameters.Add("@Subject", SqlDbType.NVarChar, 255).Value = p.Title;
                comm.Parameters.Add("@Content", SqlDbType.NText).Value = p.Content;
                comm.Parameters.Add("@ReplyDate", SqlDbType.DateTime).Value = p.PublishDate;
                conn.Open();
                comm.ExecuteNonQuery();
            }
        }

        public List<Topic> Bbs_GetPostPaged(ForumThreadQuery query)
        {
            List<Topic> list = new List<Topic>();
            using (SqlConnection conn = GetSqlConnection())
            {
                // Pages topics filtered by forum, tag and club through bbs_GetTopicPaged; the
                // total goes into query.TotalRecords after NextResult.
                SqlCommand comm = new SqlCommand("bbs_GetTopicPaged", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@PageIndex", SqlDbType.Int, 4).Value = query.PageIndex;
                comm.Parameters.Add("@PageSize", SqlDbType.Int, 4).Value = query.PageSize;
                comm.Parameters.Add("@ForumID", SqlDbType.Int, 4).Value = query.ForumID;
                comm.Parameters.Add("@Tag", SqlDbType.NVarChar, 255).Value = query.Tag;
                comm.Parameters.Add("@ClubID", SqlDbType.Int, 4).Value = query.ClubID;
                comm.Parameters.Add("@Count", SqlDbType.Int).Direction = ParameterDirection.Output;
                conn.Open();
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadBbsPost(dr));
                    }
                    dr.NextResult();
                    query.TotalRecords = (int)comm.Parameters["@Count"].Value;
                }
                return list;
            }
        }

        public List<Forum> Bbs_GetForums(int parentID)
        {
            List<Forum> list = new List<Forum>();
            using (SqlConnection conn = GetSqlConnection())
            {
                // parentID is sent as @ID, and each returned row becomes a Forum.
                SqlCommand comm = new SqlCommand("bbs_GetForums", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@ID", SqlDbType.Int, 4).Value = parentID;
                conn.Open();
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadForum(dr));
                    }
                }
                return list;
            }
        }

        public List<PostItem> Bbs_GetPostViewPaged(ForumThreadQuery query)
        {
            List<PostItem> list = new List<PostItem>();
            using (SqlConnection conn = GetSqlConnection())
            {
                // Pages the posts of one topic, sending query.PostID as @ID; the total goes into
                // query.TotalRecords.
                SqlCommand comm = new SqlCommand("bbs_GetPostViewPaged", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@PageIndex", SqlDbType.Int, 4).Value = query.PageIndex;
                comm.Parameters.Add("@PageSize", SqlDbType.Int, 4).Value = query.PageSize;
                comm.Parameters.Add("@ID", SqlDbType.Int, 4).Value = query.PostID;
                comm.Parameters.Add("@Count", SqlDbType.Int).Direction = ParameterDirection.Output;
                conn.Open();
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadPostItem(dr));
                    }
                    dr.NextResult();
                    query.TotalRecords = (int)comm.Parameters["@Count"].Value;
                }
                return list;
            }
        }

        public PostItem bbs_GetPostItem(int id, bool isReply)
        {
            // Starts from a new PostItem, so a missing row yields an empty object rather than
            // null; callers cannot detect absence with a null check.
            PostItem p = new PostItem();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("bbs_GetPostItem", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@ID", SqlDbType.Int, 4).Value = id;
                comm.Parameters.Add("@IsReply", SqlDbType.Bit).Value = isReply;
                conn.Open();
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        p = DataHelp.LoadPostItem(dr);
                    }
                }
            }
            return p;
        }

        public UserForumConfig Bbs_GetUserForumConfig(string account)
        {
            // Returns the first forum profile row for the account, or null.
            UserForumConfig c = null;
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("bbs_GetUserForumConfig", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@Account", SqlDbType.NVarChar, 50).Value = account;
                conn.Open();
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        c = DataHelp.LoadUserForumConfig(dr);
                    }
                }
                return c;
            }
        }

        public int Bbs_CreateForum(Forum f)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // Sends every Forum field, including the last-post and counter fields, and returns
                // the scalar through Convert.ToInt32, giving 0 for a null scalar. Club_CreateForum
                // builds on this ID.
                SqlCommand comm = new SqlCommand("bbs_CreateForum", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@Name", SqlDbType.NVarChar, 50).Value = f.Name;
                comm.Parameters.Add("@ParentID", SqlDbType.Int, 4).Value = f.ParentID;
                comm.Parameters.Add("@ForumType", SqlDbType.Int, 4).Value = (int)f.ForumType;
                comm.Parameters.Add("@Theme", SqlDbType.NVarChar, 50).Value = f.Theme;
                comm.Parameters.Add("@SortOrder", SqlDbType.Int).Value = f.SortOrder;
                comm.Parameters.Add("@Locked", SqlDbType.Bit).Value = f.Locked;
                comm.Parameters.Add("@Hidden", SqlDbType.Bit).Value = f.Hidden;
                comm.Parameters.Add("@IsPublic", SqlDbType.Bit).Value = f.IsPublic;
                comm.Parameters.Add("@LastTopicID", SqlDbType.Int).Value = f.LastTopicID;
                comm.Parameters.Add("@LastPosted", SqlDbType.DateTime).Value = f.LastPosted;
                comm.Parameters.Add("@LastAccount", SqlDbType.NVarChar, 50).Value = f.LastAccount;
                comm.Parameters.Add("@LastNickName", SqlDbType.NVarChar, 50).Value = f.LastNickName;
                comm.Parameters.Add("@NumTopics", SqlDbType.Int).Value = f.NumTopics;
                comm.Parameters.Add("@NumPosts", SqlDbType.Int).Value = f.NumPosts;
                comm.Parameters.Add("@CreateDate", SqlDbType.DateTime).Value = f.CreateDate;
                // A null description is sent as DBNull so the parameter counts as supplied.
                if (f.Description == null)
                {
                    comm.Parameters.Add("@Description", SqlDbType.NVarChar, 4000).Value = DBNull.Value;
                }
                else
                {
                    comm.Parameters.Add("@Description", SqlDbType.NVarChar, 4000).Value = f.Description;
                }
                conn.Open();
                return Convert.ToInt32(comm.ExecuteScalar());
            }
        }

        public Topic Bbs_GetTopic(int id)
        {
            // Returns the first topic row mapped with LoadBbsPost, or null.
            Topic t = null;
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("bbs_GetTopic", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@TopicID", SqlDbType.Int, 4).Value = id;
                conn.Open();
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        t = DataHelp.LoadBbsPost(dr);
                    }
                }
                return t;
            }
        }


     

        public List<TagItem> Bbs_GetForumTags(int clubID,int forumID, int count,string account)
        {
            // Tags for a club, forum and account, capped by count as sent to bbs_GetForumTags.
            List<TagItem> list = new List<TagItem>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("bbs_GetForumTags", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@ClubID", SqlDbType.Int, 4).Value = clubID;
                myCommand.Parameters.Add("@Account", SqlDbType.NVarChar).Value =account;
                myCommand.Parameters.Add("@ForumID", SqlDbType.Int, 4).Value = forumID;
                myCommand.Parameters.Add("@Count", SqlDbType.Int, 4).Value = count;
                conn.Open();
                using (SqlDataReader dr = myCommand.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadTagItem(dr));
                    }
                }
                return list;
            }
        }


        #endregion

        #region bug


        public List<Topic> bbs_GetPostByStatus(ForumThreadQuery query)
        {
            // query.TotalRecords is sent as the input @Count, so here that property carries a
            // value into the call instead of receiving a total back; the status enum goes in as
            // its int.
            List<Topic> list = new List<Topic>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("bbs_GetPostByStatus", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@ForumID", SqlDbType.Int, 4).Value = query.ForumID;
                comm.Parameters.Add("@ClubID", SqlDbType.Int, 4).Value = query.ClubID;
                comm.Parameters.Add("@Count", SqlDbType.Int).Value =query.TotalRecords ;
                comm.Parameters.Add("@Status", SqlDbType.Int).Value = (int)query.PostStatus;
                conn.Open();
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadBbsPost(dr));
                    }
                }
            }
            return list;
        }

        #endregion bug

        #region 评论管理
        /// <summary>
        /// 读取所有方志的评论
        /// </summary>
        /// <param name="blogID"></param>
        /// <returns></returns>
        public List<BlogComment> GetAllPagedFeedBack(PagedFeedBack p, out int TotalRecords)
        {
            // Pages every reply of one blog with blog_GetAllPagedFeedBack, mapped as BlogComment;
            // the total is returned through TotalRecords.
            List<BlogComment> list = new List<BlogComment>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("blog_GetAllPagedFeedBack", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@PageIndex", SqlDbType.Int, 4).Value = p.PageIndex;
                myCommand.Parameters.Add("@PageSize", SqlDbType.Int, 4).Value = p.PageSize;
                myCommand.Parameters.Add("@BlogID", SqlDbType.Int, 4).Value = p.BlogID;
                myCommand.Parameters.Add("@Count", SqlDbType.Int).Direction = ParameterDirection.Output;
                conn.Open();
                using (SqlDataReader dr = myCommand.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadBlogComment(dr));
                    }
                    dr.NextResult();
                    TotalRecords = (int)myCommand.Parameters["@Count"].Value;
                }
                return list;
            }
        }
        #endregion 评论管理

       

     

        public int UpdatePost(WeblogPost blog, List<Link> list)
        {
            // Rewrite of a post that also files it under categories. Tag rows are removed through
            // blog_DelPostTag here rather than spaces_DelEntityTag, link rows are removed for
            // every post type except ArticleBranch and Diary, and then each Link in list gets this
            // post's ID and is refiled through TopicToPutCategory. Returns 1 when it finishes.
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("blog_DelPostTag", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                conn.Open();
                myCommand.Parameters.Add("@PostID", SqlDbType.Int)
                    .Value = blog.ID;
                myCommand.ExecuteNonQuery();
                if (blog.PostType != PostType.ArticleBranch && blog.PostType != PostType.Diary)
                {
                    // blog_delLink runs with the @PostID parameter left over from the tag delete,
                    // since the collection is not cleared until after this call.
                    myCommand.CommandText = "blog_delLink";
                    myCommand.ExecuteNonQuery();
                }

                myCommand.Parameters.Clear();
                myCommand.CommandText = "Blog_Update_Content";
                myCommand.Parameters.Add("@ID", SqlDbType.Int).Value = blog.ID;
                myCommand.Parameters.Add("@BlogID", SqlDbType.Int, 4).Value = blog.BlogID;
                myCommand.Parameters.Add("@Title", SqlDbType.NVarChar, 255).Value = blog.Title;
                myCommand.Parameters.Add("@TitleUrl", SqlDbType.NVarChar, 1000).Value = blog.TitleUrl;
                myCommand.Parameters.Add("@SourceName", SqlDbType.NVarChar, 255).Value = blog.SourceName;
                myCommand.Parameters.Add("@Text", SqlDbType.Text).Value = blog.Text;
                myCommand.Parameters.Add("@PostType", SqlDbType.Int).Value = blog.PostType;
                myCommand.Parameters.Add("@EnableComment", SqlDbType.Bit).Value = blog.EnableComment;
                myCommand.Parameters.Add("@Hiding", SqlDbType.Bit).Value = blog.Hiding;
                myCommand.Parameters.Add("@Price", SqlDbType.Int).Value = blog.Price;
                myCommand.Parameters.Add("@Tags", SqlDbType.NVarChar, 255).Value = Spaces.Utils.TagsToString(blog.Tags);
                myCommand.Parameters.Add("@Author", SqlDbType.NVarChar, 255).Value = blog.Author;
                myCommand.Parameters.Add("@DateAdded", SqlDbType.DateTime).Value = blog.DateAdded;
                myCommand.Parameters.Add("@ParentID", SqlDbType.Int).Value = blog.ParentID;
                myCommand.Parameters.Add("@DateUpdated", SqlDbType.DateTime).Value = blog.DateUpdated;
                myCommand.ExecuteNonQuery();
                //tag
                if (blog.Tags.Count > 0)
                {
                    for (int i = 0; i < blog.Tags.Count; i++)
                    {
                        // Tags are re-added with the post's existing ID after the content update.
                        CreateTag(myCommand, blog.Tags[i], blog.ID, TagType.BlogTag);
                    }
                }
                if (list.Count > 0)
                {
                    foreach (Link l in list)
                    {
                        // Each Link object is changed in place: its PostID is overwritten with
                        // blog.ID before filing, so the caller's list ends up pointing at this
                        // post.
                        l.PostID = blog.ID;
                        TopicToPutCategory(myCommand, l);
                    }
                }
            }
            return 1;
        }



        public int TopicsToPutCategory(List<Link> list)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public int CreatePost(WeblogPost blog, List<Link> list)
        {
            // Same insert path as CreatePost, followed by category filing: a null or empty list
            // skips it, otherwise each Link receives the new post ID and goes through
            // TopicToPutCategory on the same command. All steps share one connection with no
            // transaction.
            int theNewId;
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand("Blog_Insert_Content", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@ID", SqlDbType.Int).Direction = ParameterDirection.Output;
                myCommand.Parameters.Add("@BlogID", SqlDbType.Int, 4).Value = blog.BlogID;
                myCommand.Parameters.Add("@Title", SqlDbType.NVarChar, 255).Value = blog.Title;
                myCommand.Parameters.Add("@TitleUrl", SqlDbType.NVarChar, 1000).Value = blog.TitleUrl;
                myCommand.Parameters.Add("@SourceName", SqlDbType.NVarChar, 255).Value = blog.SourceName;
                myCommand.Parameters.Add("@Text", SqlDbType.Text).Value = blog.Text;
                myCommand.Parameters.Add("@PostType", SqlDbType.Int).Value = blog.PostType;
                myCommand.Parameters.Add("@EnableComment", SqlDbType.Bit).Value = blog.EnableComment;
                myCommand.Parameters.Add("@Hiding", SqlDbType.Bit).Value = blog.Hiding;
                myCommand.Parameters.Add("@Price", SqlDbType.Int).Value = blog.Price;
                myCommand.Parameters.Add("@Tags", SqlDbType.NVarChar, 255).Value = Spaces.Utils.TagsToString(blog.Tags);
                myCommand.Parameters.Add("@Author", SqlDbType.NVarChar, 255).Value = blog.Author;
                myCommand.Parameters.Add("@DateAdded", SqlDbType.DateTime).Value = blog.DateAdded;
                myCommand.Parameters.Add("@ParentID", SqlDbType.Int).Value = blog.ParentID;
                conn.Open();
                myCommand.ExecuteNonQuery();
                // Read after the insert has run, when the output value is available; tags and
                // links below both need it.
                theNewId = (int)myCommand.Parameters["@ID"].Value;

                myCommand.Parameters.Clear();
                //tag
                if (blog.Tags.Count > 0)
                {
                    for (int i = 0; i < blog.Tags.Count; i++)
                    {
                        CreateTag(myCommand, blog.Tags[i], theNewId, TagType.BlogTag);
                    }
                }
                if (list != null)
                {
                    if (list.Count > 0)
                    {
                        foreach (Link l in list)
                        {
                            // The caller's Link objects are changed in place to carry the new post
                            // ID.
                            l.PostID = theNewId;
                            TopicToPutCategory(myCommand, l);
                        }
                    }
                }

            }
            return theNewId;
        }

        #region 过滤字符

        public void CreateDisallowedWords(List<string> list, CheckType check)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // Replaces the word list of one CheckType: spaces_DelDisallowedWords first removes
                // the current words of that type, then each string is inserted. @Type stays in the
                // collection, so every insert also carries the type. An empty list leaves that
                // type with no words, and a failure midway leaves a partial list since there is no
                // transaction.
                SqlCommand myCommand = new SqlCommand("spaces_DelDisallowedWords", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@Type", SqlDbType.Int, 4);
                conn.Open();
                myCommand.Parameters["@Type"].Value = check;
                myCommand.ExecuteNonQuery();
                // Added only after the delete has run, so spaces_DelDisallowedWords receives @Type
                // alone.
                myCommand.Parameters.Add("@DisallowedWord", SqlDbType.NVarChar, 255);
                myCommand.CommandText = "spaces_CreateDisallowedWord";
                foreach (string str in list)
                {
                    myCommand.Parameters["@DisallowedWord"].Value = str;
                    myCommand.ExecuteNonQuery();
                }
            }
        }

        public List<string> GetDisallowedWords(CheckType ct)
        {
            List<string> disallowedWords = new List<string>();
            using (SqlConnection conn = GetSqlConnection())
            {
                // Reads the DisallowedWord column of every row as a string for one CheckType, sent
                // as its int.
                SqlCommand myCommand = new SqlCommand("spaces_GetDisallowedWords", conn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@Type", SqlDbType.Int, 4);
                conn.Open();
                myCommand.Parameters["@Type"].Value = ct;
                using (SqlDataReader reader = myCommand.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        disallowedWords.Add((string)reader["DisallowedWord"]);
                    }
                }
            }
            return disallowedWords;
        }

        #endregion

        #region Spaces

        #region User

        public DataView GetUsersByAlphabetical(UserQuery query)
        {
            // DataView form of GetUserInAlphabetical: the columns are copied by name into a table
            // named UsersByAlphabetical, typed string as in SearchUsers, and the total is written
            // into query.TotalRecords.
            DataView dv = new DataView();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("user_GetUserInAlphabetical", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@PageIndex", SqlDbType.Int, 4).Value = query.PageIndex;
                comm.Parameters.Add("@PageSize", SqlDbType.Int, 4).Value = query.PageSize;
                comm.Parameters.Add("@Letter", SqlDbType.NVarChar, 1).Value = query.Letter;

      
              

                comm.Parameters.Add("@Count", SqlDbType.Int).Direction = ParameterDirection.Output;
                conn.Open();
                dv.Table = new DataTable("UsersByAlphabetical");
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    for (int i = 0; i < dr.FieldCount; i++)
                    {
                        dv.Table.Columns.Add(dr.GetName(i));
                    }
                    while (dr.Read())
                    {
                        object[] row = new object[dr.FieldCount];
                        dr.GetValues(row);
                        dv.Table.LoadDataRow(row, true);
                    }
                    dr.NextResult();
                    query.TotalRecords = (int)comm.Parameters["@Count"].Value;
                }
            }
            return dv;
        }


        public DataView GetUsers(UserQuery query)
        {
            // Pages users of one group through User_GetUsersPaged into a DataView table named
            // UsersPaged, with string-typed columns and the total written into query.TotalRecords.
            DataView dv = new DataView();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("User_GetUsersPaged", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@PageIndex", SqlDbType.Int, 4).Value = query.PageIndex;
                comm.Parameters.Add("@PageSize", SqlDbType.Int, 4).Value = query.PageSize;
                comm.Parameters.Add("@GroupID", SqlDbType.Int, 4).Value = query.GroupID;
               
              

                comm.Parameters.Add("@Count", SqlDbType.Int).Direction = ParameterDirection.Output;
                conn.Open();
                dv.Table = new DataTable("UsersPaged");
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    for (int i = 0; i < dr.FieldCount; i++)
                    {
                        dv.Table.Columns.Add(dr.GetName(i));
                    }
                    while (dr.Read())
                    {
                        object[] row = new object[dr.FieldCount];
                        dr.GetValues(row);
                        dv.Table.LoadDataRow(row, true);
                    }
                    dr.NextResult();
                    query.TotalRecords = (int)comm.Parameters["@Count"].Value;
                }
            }
            return dv;
        }


        #endregion

        #region 首页数据
        /// <summary>
        /// 读出最新开通的博客
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        public DataView NewLoggedSpaces(int count)
        {

            // Builds the SQL by concatenating count, so count 8 gives "SELECT  top 8 ...". Rows
            // join user config, users and blog config by account and are ordered by DateLastLogin,
            // newest first, so the list follows recent logins.
            string sql = "SELECT  top " + count + " bc.BlogID,uc.[Account],uc.Description, uc.[Title] " +
                         "FROM [User_UserConfig] uc join users on (uc.Account=users.Account) join [Blog_Config] bc on (bc.Account=users.Account) " +
                         "order by   users.[DateLastLogin] desc";
            return GetDataView(sql);
        }


        /// <summary>
        /// 最近更新的空间列表
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        public DataView UpdatedSpaces(int count)
        {
            // Each result row is one space: posts with postType 1 that are not by the excluded
            // author are grouped per account and blog, and spaces are ordered by their newest
            // post's DateAdded. The max(post.DateAdded) column has no alias in the SELECT.
            string sql = "SELECT  top " + count +
      " bc.BlogID,uc.Account ,uc.Description,uc.title,max(post.DateAdded) FROM [Blog_Content] post ";
            sql += @"join blog_Config bc on (post.BlogID=bc.BlogID and post.postType=1 and post.Author<>'系统')
 join user_UserConfig uc on (uc.Account=bc.Account)
group by uc.Account,uc.Title ,uc.Description,bc.BlogID
order by max(post.DateAdded) desc";
            return GetDataView(sql);
        }


        #endregion

        #region  Spaces配置项操作

        public SiteSettings LoadSiteSettings()
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // Reads the single settings row. The result of Read is not checked; if mapping
                // throws, for example because there was no row, the catch returns a new default
                // SiteSettings instead of passing the error on.
                SqlCommand comm = new SqlCommand("spaces_SiteSettings_Get", conn);
                
                comm.CommandType = CommandType.StoredProcedure;
                
                conn.Open();
                SqlDataReader dr = comm.ExecuteReader();
                dr.Read();
                SiteSettings s=new SiteSettings();
                try
                {
                    s= DataHelp.LoadSiteSettings(dr);
                    
                }
                catch
                {
                    conn.Close();
                    return s;
                    
                }
                conn.Close();
                return s;
            }
            
        }

        public void SaveSiteSettings(SiteSettings siteSettings)
        {
            // Serialises siteSettings.Settings with BinaryFormatter into memory, copies the stream
            // into a byte array, and saves it with the DisabledSpaces flag through
            // spaces_SiteSettings_Save. The finally block disposes the connection even when
            // serialisation or the call fails.
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf =
                new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            SqlConnection sqlConn = GetSqlConnection();
            try
            {
                SqlCommand comm = new SqlCommand("spaces_SiteSettings_Save", sqlConn);
                comm.CommandType = CommandType.StoredProcedure;
                bf.Serialize(ms, siteSettings.Settings);
                // Rewinds the stream so the whole payload is copied from its start; ms.Length
                // sizes the buffer to exactly the serialized bytes.
                ms.Position = 0;
                byte[] buffer = new byte[ms.Length];
                ms.Read(buffer, 0, buffer.Length);
                comm.Parameters.Add("@DisabledSpaces", SqlDbType.Bit).Value = siteSettings.DisabledSpaces;
                // Declared with size 8000, the largest fixed length a varbinary column can hold.
                comm.Parameters.Add("@Settings", SqlDbType.VarBinary, 8000).Value = buffer;
                sqlConn.Open();
                comm.ExecuteNonQuery();
                sqlConn.Close();
            }
            finally
            {
                if (sqlConn != null)
                    sqlConn.Dispose();
            }
            bf = null;
            ms = null;


        }

        /// <summary>
        /// 得到标签排行榜
        /// </summary>
        /// <param name="type"></param>
        /// <param name="blogID"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public List<TagItem> GetTagTop(TagType type, int blogID, int count)
        {
            // Top tags of one TagType within one blog through spaces_getTagTop, the type sent as
            // its int.
            List<TagItem> list = new List<TagItem>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("spaces_getTagTop", conn);
               
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@BlogID", SqlDbType.Int, 4).Value =blogID ;
                comm.Parameters.Add("@TagType", SqlDbType.Int, 4).Value =type ;
                comm.Parameters.Add("@Count", SqlDbType.Int, 4).Value =count ;
                conn.Open();
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadTagItem(dr));
                    }
                }
                return list;
            }
        }

        #endregion


        #region 最新文件

        /// <summary>
        /// 读出最新文件
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        public DataView GetNewFiles(int count)
        {
            // The {0} placeholder receives count through string.Format. Only files in directories
            // whose Password is empty are listed, newest Created first, with the directory's
            // fields and the owner's account joined in; the directory's Attribute is renamed
            // FolderAttribute to avoid clashing with the file's own Attribute from f.*.
            string sql = @"SELECT top {0} u.Account,f.*,d.Directory,d.[Password],d.Attribute as FolderAttribute,d.limits FROM [NetDisk_Resource] f join
[NetDisk_Directory] d on( f.DirectoryID=d.DirectoryID) inner join Users u on u.Account =D.Account
where d.Password=''
order by f.Created desc";
            return GetDataView(string.Format(sql, count));
        }
        #endregion

        #region tags


        /// <summary>
        /// 得到某用户，某种类型的tag
        /// </summary>
        /// <param name="Account"></param>
        /// <param name="type"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public List<TagItem> GetTagTop(string Account,TagType type, int count)
        {
            // Top tags of one TagType for one account through tag_GetTagTop; the account has no
            // declared size.
            List<TagItem> list = new List<TagItem>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("tag_GetTagTop", conn);
                
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@Account", SqlDbType.NVarChar).Value =Account ;
                comm.Parameters.Add("@TagType", SqlDbType.Int, 4).Value =type ;
                comm.Parameters.Add("@Count", SqlDbType.Int, 4).Value =count ;
                conn.Open();
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadTagItem(dr));
                    }
                }
                return list;
            }
        }


        #endregion tags

     

        /// <summary>
        /// 得到一个IP地址，当天共注册了多少个帐户
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <returns></returns>
        public int GetDayRegIPCount(string ipAddress)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // The scalar is unboxed straight to int, so User_GetDayRegIPCount must return a
                // non-null int.
                SqlCommand comm = new SqlCommand("User_GetDayRegIPCount", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@IPAddress", SqlDbType.VarChar).Value = ipAddress;
                conn.Open();
                return (int)comm.ExecuteScalar();
            }
        }

        #region  访客

        public DataView Visitor_GetList(string account, int count)
        {
            // Copies the rows of Visitor_GetList into a DataView table named Visitor_List with
            // string-typed columns; no total is read.
            DataView dv = new DataView();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("Visitor_GetList", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@Account", SqlDbType.NVarChar).Value = account;
                comm.Parameters.Add("@Count", SqlDbType.Int).Value = count;
                conn.Open();
                dv.Table = new DataTable("Visitor_List");
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    for (int i = 0; i < dr.FieldCount; i++)
                    {
                        dv.Table.Columns.Add(dr.GetName(i));
                    }
                    while (dr.Read())
                    {
                        object[] row = new object[dr.FieldCount];
                        dr.GetValues(row);
                        dv.Table.LoadDataRow(row, true);
                    }
                }
                conn.Close();
                return dv;
            }
        }


        public void Visitor_UpdateList(string account, string vaccount, string ip, DateTime vDate)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // Records one visit of vaccount to account, with the visitor's IP and the date
                // supplied by the caller.
                SqlCommand comm = new SqlCommand("Visitor_UpdateList", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@Account", SqlDbType.NVarChar).Value = account;
                comm.Parameters.Add("@VisitorAccount", SqlDbType.NVarChar).Value = vaccount;
                comm.Parameters.Add("@IPAddress", SqlDbType.VarChar).Value = ip;
                comm.Parameters.Add("@VisitorDate", SqlDbType.DateTime).Value = vDate;
                conn.Open();
                comm.ExecuteNonQuery();
                
            }
        } 

        #endregion 访客
        #region 搬运专区

        /// <summary>
        /// 返回作者文章列表及其评论
        /// </summary>
        /// <param name="p"></param>
        /// <param name="TotalRecords"></param>
        /// <returns></returns>
        public BlogTopic GetBlogTopic(PagedFeedBack p, out int TotalRecords)
        {
            // Reads a topic and one page of its comments from blog_GetTopic: the first row of the
            // first set is the topic, the next set holds the comments, and @Count is read after
            // moving past the remaining results. A missing topic leaves topic.Topic unset, and
            // BlogTopic must already have its Comments list.
            BlogTopic topic=new BlogTopic();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("blog_GetTopic", conn);

                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@PageIndex", SqlDbType.Int, 4).Value = p.PageIndex;
                comm.Parameters.Add("@PageSize", SqlDbType.Int, 4).Value = p.PageSize;
                comm.Parameters.Add("@ParentID", SqlDbType.Int, 4).Value = p.ParentID;
                comm.Parameters.Add("@Count", SqlDbType.Int).Direction = ParameterDirection.Output;
                conn.Open();
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        topic.Topic=DataHelp.LoadWeblogPost(dr);

                    }
                    if (dr.NextResult())
                    {
                        while (dr.Read())
                        {
                            topic.Comments.Add(DataHelp.LoadBlogComment(dr));
                        }
                    }
                    // This extra NextResult steps past the last set so the output parameter is
                    // populated before it is read.
                    dr.NextResult();
                    TotalRecords = (int)comm.Parameters["@Count"].Value;
                }
                return topic;
            }
        } 

        public List<WeblogPost> GetWeblogPosts(BlogThreadQuery query)
        {
                // Two-level cache lookup. The ordered list of all matching post IDs is cached
                // under query.Key; on a miss it is rebuilt from a generated SELECT and stored
                // through IFCache.Insert. The result of Utils.GetIds over that list with PageIndex
                // and PageSize is then turned into posts by GetBlogTopics, and TotalRecords is the
                // full ID count.
                string key = query.Key;
                // query.Key has to reflect every filter used below: two queries with the same key
                // share one cached ID list even if their filters differ.
                List<int> ids = IFCache.Get(key) as List<int>;

                if (ids == null)
                {
                    using (SqlConnection conn = GetSqlConnection())
                    {
                        ids = new List<int>();

                        using (SqlCommand cmd = new SqlCommand("", conn))
                            try
                            {
                                #region  构造sql语句

                                StringBuilder sb = new StringBuilder();
                                sb.Append(@"  select  [ID] from blog_Content  c
                        left  join [blog_Links] l on (c.ID=l.PostID )
                        left  join [blog_Categories] d  on (d.CategoryID=l.CategoryID) where 1=1 ");


                                // Hiding true restricts the list to rows with Hiding 0; false adds
                                // no filter, so hidden posts are included.
                                if (query.Hiding)
                                    sb.Append(" and c.[Hiding]=0 ");
                                if (query.BlogID > 0)
                                    sb.AppendFormat(" and  c.[BlogID]={0} ", query.BlogID);
                                if (query.PostType != PostType.None)
                                    sb.AppendFormat("and  c.[PostType]={0} ", (int) query.PostType);
                                if (query.CategoryID > 0)
                                    sb.AppendFormat(" and d.[CategoryID]={0} ", query.CategoryID);
                                if (!string.IsNullOrEmpty(query.KeyWord))
                                {
                                    // The keyword is the one caller string in this query and goes
                                    // in as a parameter wrapped in wildcards, so "net" is sent as
                                    // "%net%".
                                    sb.Append(" and c.[title] like @KeyWord ");
                                    cmd.Parameters.Add("@KeyWord", SqlDbType.NVarChar).Value = "%" + query.KeyWord + "%";
                                }
                                // Picks the ORDER BY column from BlogThreadSortBy; the direction
                                // is appended after the switch.
                                switch (query.BlogThreadSortBy)
                                {
                                    case BlogThreadSortBy.DateAdded:
                                        sb.AppendFormat(" order by c.[DateAdded] ");
                                        break;
                                    case BlogThreadSortBy.WebCount:
                                        sb.AppendFormat(" order by c.[WebCount] ");
                                        break;
                                    case BlogThreadSortBy.FeedbackCount:
                                        sb.AppendFormat(" order by c.[FeedBackCount] ");
                                        break;
                                }

                                if (query.Order == SortOrder.Descending) sb.Append(" desc ");
                                else sb.Append(" asc ");
                                conn.Open();
                                #endregion  构造sql语句
                                cmd.CommandText = sb.ToString();

                                using (SqlDataReader dr = cmd.ExecuteReader())
                                {
                                    while (dr.Read())
                                    {
                                        ids.Add((int) dr["ID"]);
                                    }
                                    conn.Close();
                                    // Only a completed read is cached; the third argument, 6000,
                                    // is passed to IFCache unchanged.
                                    IFCache.Insert(key, ids, 6000);
                                }
                            }
                            finally
                            {
                                if (cmd != null)
                                {
                                    cmd.Dispose();
                                }
                            }
                    }
                }
                List<WeblogPost> results = null;
                results = GetBlogTopics(Utils.GetIds(ids, query.PageIndex, query.PageSize));
                // Set from the full ID list, cached or fresh, not from the size of the page
                // returned.
                query.TotalRecords = ids.Count;
                return results;
        }

        protected List<WeblogPost> GetBlogTopics(int[] topicIds)
        {
            // Returns posts in the order of topicIds, combining per-post hits from the
            // WeblogListKey CacheEntity with one batched query for the misses, and adds every
            // fetched post to that cache. An ID that is neither cached nor returned by
            // View_Content makes the final ordered lookup throw KeyNotFoundException, and a cached
            // ID that appears twice in topicIds makes items.Add throw.
            CacheEntity<int, WeblogPost> cache
               = new CacheEntity<int, WeblogPost>(IFCache.KeyWords.WeblogListKey);
            List<WeblogPost> results = new List<WeblogPost>();
            Dictionary<int, WeblogPost> items = new Dictionary<int, WeblogPost>();
            List<int> dbQueryIds = new List<int>();

            foreach (int topicId in topicIds)
            {
                WeblogPost t = cache.Get(topicId);
                if (t != null)
                {
                    items.Add(topicId, t);
                }
                else
                {
                    dbQueryIds.Add(topicId);
                }
            }
            // Only the misses reach the database; when every ID is cached no connection is opened.
            if (dbQueryIds.Count > 0)
            {
                using (SqlConnection conn = GetSqlConnection())
                {
                    conn.Open();
                    string sql = this.GetBlogicsSql(dbQueryIds);
                    using (SqlCommand comm = new SqlCommand(sql, conn))
                    {
                        using (SqlDataReader reader = comm.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                //从数据库读取
                                WeblogPost tmpTopic = DataHelp.LoadWeblogPost(reader);

                                //加入缓存并且加入要返回的结果中
                                cache.Add(tmpTopic.ID, tmpTopic);

                                //加入部分帖子结果
                                if (items.ContainsKey(tmpTopic.ID))
                                {
                                    // The check lets a row replace an entry already present
                                    // instead of failing on a duplicate Add.
                                    items[tmpTopic.ID] = tmpTopic;
                                }
                                else
                                {
                                    items.Add(tmpTopic.ID, tmpTopic);
                                }

                            }
                            reader.Close();
                        }
                    }
                    conn.Close();
                }
            }
            //排序
            foreach (int topicsId in topicIds)
            {
                // Rebuilding from topicIds restores the requested order, since an IN query without
                // ORDER BY returns rows in no guaranteed order.
                results.Add(items[topicsId]);
            }
            return results;
        }

        private string GetBlogicsSql(List<int> tIds)
        {
            // Builds an IN list from the IDs, each followed by a comma, and closes it with -1 so
            // the trailing comma stays valid; for example [5, 9] gives text ending in "where id
            // in(5,9,-1)". An empty list gives "in(-1)". The IDs are ints, so only digits and
            // minus signs enter the text.
            StringBuilder sb = new StringBuilder();
            sb.Append(@"select * FROM  	View_Content where id in(");
            foreach (int t in tIds)
            {
                sb.AppendFormat("{0},", t);
            }
            sb.Append("-1)");
            return sb.ToString();
        }
        /// <summary>
        /// 读取1个用户的信息
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public Spaces.User GetUserByAccount(string account)
        {
            // Matches the Account column directly with a parameterised text query, unlike GetUser,
            // which looks up by username; a null account is sent as an empty string.
            Spaces.User user = null;
            using (SqlConnection conn = GetSqlConnection())
            {
                string sql = @"SELECT * FROM [Users] where  [Account]=@Account";
                SqlCommand myCommand = new SqlCommand(sql, conn);
                myCommand.CommandType = CommandType.Text;
                myCommand.Parameters.Add("@Account", SqlDbType.NVarChar, 50).Value = account ?? string.Empty;
                conn.Open();
                using (SqlDataReader dr = myCommand.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        user = DataHelp.LoadUser(dr);
                    }
                }
                conn.Close();
                return user;
            }
        }
        /// <summary>
        /// 得到某个标签的相关标签
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="type"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public List<TagItem> Tag_RelationsTo(string tag, TagType type, int count)
        {
            // Tags that Tag_Relations returns for a given tag and TagType, capped by count as sent
            // to the procedure.
            List<TagItem> list = new List<TagItem>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("Tag_Relations", conn);
               
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@tag", SqlDbType.NVarChar, 255).Value = tag;
                comm.Parameters.Add("@TagType", SqlDbType.Int, 4).Value =type ;
                comm.Parameters.Add("@Count", SqlDbType.Int, 4).Value =count ;
                conn.Open();
                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadTagItem(dr));
                    }
                }
                return list;
            }
        }

        #endregion 搬运专区

        #region 权限控制，用户组管理

        public void UpdateUserGroup(UserGroup group)
        {
            using (SqlConnection conn = GetSqlConnection())
            {

                // DiskSize is sent as @TotalSize, and @Active is always UserGroupActiveType.Valid
                // whatever the group holds, so saving a group through this method marks it valid.
                SqlCommand comm = new SqlCommand("UserGroup_Update", conn);

                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@GroupID", SqlDbType.Int, 4).Value = group.GroupID;
                comm.Parameters.Add("@Name", SqlDbType.NVarChar, 50).Value = group.Name;
                comm.Parameters.Add("@TotalSize", SqlDbType.Int, 4).Value = group.DiskSize;
                comm.Parameters.Add("@MonthPrice", SqlDbType.Int, 4).Value = group.MonthPrice;
                comm.Parameters.Add("@DomainBind", SqlDbType.Bit).Value = group.DomainBind;
                comm.Parameters.Add("@DefaultGroup", SqlDbType.Bit).Value = group.DefaultGroup;
                comm.Parameters.Add("@Active", SqlDbType.Int, 4).Value = UserGroupActiveType.Valid;
                conn.Open();
                comm.ExecuteNonQuery();
            }
        }
        #endregion

    
        #region 文件管理

        /// <summary>
        /// 搜索文件
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public List<UserFile> SearchFiles(FileQuery query)
        {
            // Same SearchText-or-generated-SQL choice as the other searches, run through
            // NetDisk_SearchFiles, with the total written into query.TotalRecords.
            List<UserFile> list = new List<UserFile>();
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand("NetDisk_SearchFiles", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@PageIndex", SqlDbType.Int, 4).Value = query.PageIndex;
                comm.Parameters.Add("@PageSize", SqlDbType.Int, 4).Value = query.PageSize;
                if (!string.IsNullOrEmpty(query.SearchText))
                {
                    comm.Parameters.Add("@SearchSQL", SqlDbType.NText).Value = query.SearchText;
                }
                else
                {
                    comm.Parameters.Add("@SearchSQL", SqlDbType.NText).Value = GetSearchFilesSQL(query);
                }
                comm.Parameters.Add("@Count", SqlDbType.Int).Direction = ParameterDirection.Output;
                conn.Open();

                using (SqlDataReader dr = comm.ExecuteReader())
                {
                    while (dr.Read())
                    {

                        list.Add(DataHelp.LoadUserFile(dr));
                    }
                    dr.NextResult();
                    query.TotalRecords = (int)comm.Parameters["@Count"].Value;
                }
            }
            return list;
        }

        private string GetSearchFilesSQL(FileQuery query)
        {
            // Builds a SELECT of file IDs joined to their directory. No WHERE is written: each "
            // and ..." filter extends the inner join's ON condition, which for an inner join keeps
            // the same rows a WHERE would.
            StringBuilder sb = new StringBuilder();
            //获取属性
            sb.Append(@"SELECT f.FileID FROM [NetDisk_Resource] f inner join [NetDisk_Directory] d on( f.DirectoryID=d.DirectoryID) ");


            if (query.SearchDateCreated)
            {
                // Strict date bounds on the file's Created column, written with the current
                // culture's date format.
                sb.AppendFormat(@" and f.[Created]>'{0}' and f.[Created]<'{1}' "
                    , query.StartDateCreated, query.EndDateCreated);
            }

            if (query.SearchDateUpdated)
            {
                sb.AppendFormat(" and f.[Updated]>'{0}' and f.[Updated]<'{1}' "
                    , query.StartDateUpdated, query.EndDateUpdated);
            }

            if (query.SearchFileSize)
            {
                // MinSize and MaxSize are multiplied by 1024 before comparison, and both bounds
                // are strict; MinSize 10 and MaxSize 20 give " and f.[FileSize]>10240 and
                // f.[FileSize]<20480 ".
                sb.AppendFormat(" and f.[FileSize]>{0} and f.[FileSize]<{1} "
                    , query.MinSize * 1024, query.MaxSize * 1024);
            }

            if (!string.IsNullOrEmpty(query.SourceName))
            {
                // SourceName, FileName and Tag are substring matches; Account below is an exact
                // match on the directory's owner.
                sb.AppendFormat(" and f.[SourceName] like  '%{0}%' "
                    , Utils.SqlInput(query.SourceName));
            }
            if (!string.IsNullOrEmpty(query.FileName))
            {
                sb.AppendFormat(" and f.[Name] like  '%{0}%' "
                    , Utils.SqlInput(query.FileName));
            }

            if (!string.IsNullOrEmpty(query.Tag))
            {
                sb.AppendFormat(" and f.[Tags] like  '%{0}%' "
                    , Utils.SqlInput(query.Tag));
            }

            if (!string.IsNullOrEmpty(query.Account))
            {
                sb.AppendFormat(" and d.[Account]= '{0}' "
                    , Utils.SqlInput(query.Account));
            }

            // FileAttribute.All and DirAttribute.All turn their filters off; other values compare
            // as ints against the file's or the directory's Attribute column.
            if (query.FileAttribute != FileAttribute.All)
            {
                sb.AppendFormat(" and f.[Attribute]={0} "
                    , (int)query.FileAttribute);
            }
            if (query.DirAttribute != DirAttribute.All)
            {
                sb.AppendFormat(" and d.[Attribute]={0} "
                    , (int)query.DirAttribute);
            }

            // Maps SortBy to one ORDER BY column on the file or, for AccountName, on the
            // directory.
            switch (query.SortBy)
            {
                case SortFilesBy.CreateDate:
                    sb.Append(" order by f.[Created] ");
                    break;
                case SortFilesBy.AccountName:
                    sb.Append(" order by d.[Account] ");
                    break;
                case SortFilesBy.UpdateDate:
                    sb.Append(" order by f.[Updated] ");
                    break;
                case SortFilesBy.Size:
                    sb.Append(" order by f.[FileSize] ");
                    break;
                case SortFilesBy.Name:
                    sb.Append(" order by f.[Name] ");
                    break;
                case SortFilesBy.SourceName:
                    sb.Append(" order by f.[SourceName] ");
                    break;
            }
            // Anything other than SortOrder.Ascending sorts descending.
            if (query.Order == SortOrder.Ascending)
            {
                sb.Append(" asc ");
            }
            else
            {
                sb.Append(" desc ");
            }
            return sb.ToString();
        }

        #endregion

        #endregion

        #endregion
    }
}
