using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Security.Cryptography;
using System.Web;
using MySql.Data.MySqlClient;

namespace Spaces.Data

{
    public partial class MySqlDataProvider : ISpacesProvider, IRoleProvider, IPermissionProvider, IPhotoProvider, IClubProvider, IClubActivtity, IBankDataProvider
    {     

        #region tags

        /// <summary>
        /// Returns the most used tag names with their usage counts, highest first. An Account of
        /// "*" means all accounts and adds no account filter. For TagType.All, the account is never
        /// applied.
        /// </summary>
        public List<TagItem> GetTagTop(string Account, TagType type, int count)
        {
            List<TagItem> items = new List<TagItem>();
            StringBuilder query = new StringBuilder(); 
            // The TagType values 1, 2, 3 and 16 stored in tbl_entitytotag select which entity
            // table each tag row joins to.
            switch (type)
            {
                 
                case TagType.All:
                    // count is written straight into the limit, so 10 gives "limit 0,10", which is
                    // the first ten rows.
                    query.AppendFormat(@"SELECT  tag.TagName ,Count(tag.TagID) as RefCount FROM tbl_tags tag join tbl_entitytotag pt on tag.TagID=pt.TagID 
                    group by tagName order by RefCount desc limit 0,{0}", count);
                    break;
                case TagType.Blog:
                    query.Append(@"SELECT  tag.TagName ,Count(tag.TagID) as RefCount FROM tbl_tags tag join 
                    tbl_entitytotag pt on tag.TagID=pt.TagID and pt.TagType=1 ");
                    if (Account != "*")
                    {
                        // The account filter is part of a join, so it has to come before the group
                        // by that is appended after it.
                        query.Append(@"inner join blog_content bc on bc.ID=pt.EntityID inner join blog_config cc on (bc.blogID=cc.blogID)
                    and cc.Account=?Account ");
                    }
                    query.AppendFormat(@"  group by tagName order by RefCount desc limit 0,{0}", count);
                    break;
                case TagType.File:
                    query.Append(@"SELECT   tag.TagName ,Count(tag.TagID) as RefCount FROM  tbl_tags  
                    tag inner join  tbl_entitytotag  pt on tag.TagID=pt.TagID 
                    and pt.TagType=2  
                    inner join netdisk_resource  r ON(r.FileID=pt.EntityID)
                    inner join  netdisk_directory  d on(d.DirectoryID=r.DirectoryID) ");
                    if (Account != "*")
                    {
                        // This extends the ON clause of the last inner join. For an inner join
                        // that filters the same way a WHERE would.
                        query.Append(@" and d.Account=?Account ");
                         
                    }
                     query.AppendFormat(@"  group by tagName order by RefCount desc limit 0,{0}", count);
                    break;
                case TagType.Photo:
                    query.Append(@"SELECT   tag.TagName ,Count(tag.TagID) as RefCount FROM tbl_tags tag inner join 
                    tbl_entitytotag pt on tag.TagID=pt.TagID 
                    and pt.TagType=3  
                    inner join photo_data d on(d.PhotoID=pt.EntityID)
                    inner join photo_categories c on (d.CategoryID=c.ID) ");
                    if (Account != "*")
                    {
                        query.Append(@" and c.Account=?Account ");
                    }
                    query.AppendFormat(@"  group by tagName order by RefCount desc limit 0,{0}", count);
                    break;
                case TagType.Video:
                    query.Append(@"SELECT   tag.TagName ,Count(tag.TagID) as RefCount FROM  tbl_tags  tag inner join  tbl_entitytotag  pt on tag.TagID=pt.TagID 
                        and pt.TagType=16  inner join    video_items  i  on i.videoID=pt.EntityID  ");
                    if (Account != "*")
                       {
                           query.Append(@" and i.Account=?Account ");
                        }
                    query.AppendFormat(@" group by tagName order by RefCount desc  limit 0,{0}", count);
                        break;
            }
        using (MySqlConnection conn = GetMySqlConnection())
        {
            MySqlCommand cmd = new MySqlCommand(query.ToString(), conn);
            cmd.CommandType = CommandType.Text;
            // ?Account is bound only when the text above uses it. The null to empty string step
            // keeps the parameter from being sent as null.
            if (Account != "*")
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = Account ?? string.Empty;
            conn.Open();
            using (MySqlDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    items.Add(DataHelp.LoadTagItem(reader));
                }
            }
        }
            return items;
}

        #endregion

        #region    thread 
        /// <summary>
        /// Pages blog posts in two stages. First the full ordered id list for this query is cached
        /// under query.Key. Then only the ids on the requested page are turned into posts, so
        /// changing the page does not rerun the id query.
        /// </summary>
        public List<WeblogPost> GetWeblogPosts(BlogThreadQuery query)
        {
            string key = query.Key;
            // On a cache hit the filters below are skipped entirely, so two queries with different
            // filters must not share a Key.
            List<int> topids = Cacher.Get(key) as List<int>;
            if (topids == null)
            {
                using (MySqlConnection conn = GetMySqlConnection())
                {
                    topids = new List<int>();
                    MySqlDataReader dr;
                    using (MySqlCommand cmd = new MySqlCommand("", conn))
                    {
                        StringBuilder query1 = new StringBuilder();
                        query1.Append(@"  select  `ID` from `blog_content`  c
                        left  join `blog_links` l on (c.ID=l.PostID )
                        left  join `blog_categories` d  on (d.CategoryID=l.CategoryID) where 1=1 ");
                        // Hidden set to true means "exclude hidden posts", not "show hidden ones".
                        if (query.Hidden)
                        {
                            query1.Append(" and c.`Hidden`=0 ");
                        }
                        if (query.BlogID > 0)
                        {
                            query1.AppendFormat(" and  c.`BlogID`={0} ", query.BlogID);
                        }
                        if (query.PostType != PostType.Undeclared)
                        {
                            query1.AppendFormat("and  c.`PostType`={0} ", (int)query.PostType);
                        }
                        if (query.CategoryID > 0)
                        {
                            query1.AppendFormat(" and d.`CategoryID`={0} ", query.CategoryID);
                        }
                        switch (query.BlogThreadSortBy)
                        {
                            case BlogThreadSortBy.MostRecent:
                                query1.Append(" order by c.`DateAdded` ");
                                break;
                            case BlogThreadSortBy.MostViewed:
                                query1.AppendFormat(" order by c.`WebCount` ");
                                break;
                            case BlogThreadSortBy.MostComments:
                                query1.AppendFormat(" order by c.`FeedBackCount` ");
                                break;
                        }
                        // The direction is always appended after the sort clause. Anything other
                        // than Descending sorts ascending.
                        if (query.Order == SortOrder.Descending)
                        {
                            query1.Append(" desc ");
                        }
                        else
                        {
                            query1.Append(" asc ");
                        }
                        conn.Open();

                        cmd.CommandText = query1.ToString();
                        dr = cmd.ExecuteReader();
                        while (dr.Read())
                        {
                            topids.Add((int)dr["ID"]);
                        }
                        conn.Close();
                    }
                    // The complete id list is cached, not just one page, so TotalRecords below is
                    // available on a hit as well.
                    Cacher.CacherCache(key, topids, Cacher.CacheTime.High);
                }


            }
            List<WeblogPost> posts = null;
            {
                // Utils.GetIds slices the cached ids to the requested page. TotalRecords is the
                // size of the whole list, not of the page.
                posts = GetBlogTopics(Utils.GetIds(topids, query.PageIndex, query.PageSize));
                query.TotalRecords = topids.Count;
                return posts;
            }
        }
        /// <summary>
        /// Returns posts in the same order as topicIds. Each post is read from the per-id cache
        /// first, and only the ids not found there are loaded in one query. Loaded posts are then
        /// added to the cache.
        /// </summary>
        protected List<WeblogPost> GetBlogTopics(int[] topicIds)
        {
            var cache = new CacheEntity<int, WeblogPost>("BlogTopicsCacheKey");
            List<WeblogPost> posts = new List<WeblogPost>();
            Dictionary<int, WeblogPost> p1 = new Dictionary<int, WeblogPost>();
            List<int> unCached = new List<int>();
            foreach (var topicId in topicIds)
            {
                WeblogPost post = cache.Get(topicId);
                if (post != null)
                    p1.Add(topicId, post);
                else
                    unCached.Add(topicId);
            } 
            if (unCached.Count > 0)
            {
                using (MySqlConnection conn = GetMySqlConnection())
                {
                    conn.Open();
                    string sql = GetBlogicsSql(unCached);
                    using (MySqlCommand cmd = new MySqlCommand(sql, conn))
                    using (MySqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            // Each post is cached as soon as it is read, so a later page that
                            // shares ids reuses it.
                            WeblogPost p = DataHelp.LoadWeblogPost(dr); cache.Add(p.ID, p);
                            // The check keeps Add from throwing when the same ID comes back twice
                            // from the query.
                            if (p1.ContainsKey(p.ID))
                                p1[p.ID] = p;
                            else
                                p1.Add(p.ID, p);
                        }
                        dr.Close();
                    }
                    conn.Close();
                }
            }
            // Walks the caller's id order rather than the reader's order. An id with no row in
            // cache or database throws KeyNotFoundException here.
            foreach (var topicId in topicIds)
                posts.Add(p1[topicId]);
            return posts;

        }
        /// <summary>
        /// Builds the batch query for GetBlogTopics. Each id is written with a trailing comma, and
        /// the closing "-1)" ends the list, so ids 5 and 9 give "in(5,9,-1)". An empty list still
        /// gives valid SQL, "in(-1)".
        /// </summary>
        private string GetBlogicsSql(List<int> tIds)
        {
            StringBuilder query = new StringBuilder();
            query.Append(@"select DISTINCT c.*,bc.Account from `blog_content` c
inner JOIN `blog_config` bc on (bc.BLogID=c.BlogID)
 where c.`ID` in(");
            foreach (int id in tIds)
            {
                query.AppendFormat("{0},", id);
            }
            // The -1 only closes the comma list. It is taken not to match any post ID.
            query.Append("-1)");
            return query.ToString();
        }

        #endregion

        #region visitor
        /// <summary>
        /// Returns how many accounts were registered today from the address.
        /// </summary>
        public int GetDayRegIPCount(string ipAddress)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("User_GetDayRegIPCount", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?IPAddress", MySqlDbType.VarChar).Value = ipAddress;
                conn.Open();
                return Convert.ToInt32(cmd.ExecuteScalar());
            }
        }

        /// <summary>
        /// Returns the latest visitors for an account, newest first, with at most count rows.
        /// </summary>
        public DataView Visitor_GetList(string account, int count)
        {
            DataView dv = new DataView();
            using (MySqlConnection conn = GetMySqlConnection())
            {
                string query =
                     string.Format(@"SELECT u.Account,u.NickName,
                c.AvatarImage,c.Title,
                c.Description,v.VisitorDate,
                v.IPAddress FROM  Users u inner join 
                tbl_visitor v on (u.Account=v.VisitorAccount)
                inner join user_userconfig c 
                on (c.Account=v.VisitorAccount) where v.Account=?Account
                order by v.VisitorDate desc limit 0 ,{0}", count);
                MySqlCommand cmd = new MySqlCommand(query, conn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = account ?? string.Empty;

                conn.Open();
                // Columns are created from the reader's field names with no type, so each
                // DataColumn is a string column. VisitorDate and the other values therefore come
                // back as text.
                dv.Table = new DataTable("Visitor_List");
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    for (int i = 0; i < dr.FieldCount; i++)
                        dv.Table.Columns.Add(dr.GetName(i));
                    while (dr.Read())
                    {
                        object[] vals = new object[dr.FieldCount];
                        dr.GetValues(vals);
                        // Passing true accepts each row as it is loaded, so the table has no
                        // pending changes for the caller.
                        dv.Table.LoadDataRow(vals, true);
                    }

                }
                return dv;
            }
        }
        /// <summary>
        /// Records one visit through the Visitor_UpdateList procedure. How repeat visits are merged
        /// is left to the procedure.
        /// </summary>
        public void Visitor_UpdateList(string account, string vaccount, string ip, DateTime vDate)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("Visitor_UpdateList", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = account;
                cmd.Parameters.Add("?VisitorAccount", MySqlDbType.VarChar).Value = vaccount;
                cmd.Parameters.Add("?IPAddress", MySqlDbType.VarChar).Value = ip;
                cmd.Parameters.Add("?VisitorDate", MySqlDbType.DateTime).Value = vDate;
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }
        #endregion

        #region bbs

        #region 


        public int Bbs_CreateForum(Spaces.BBS.Forum f)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #region IForumProvider 成员

        public void Bbs_UpdateForum(Spaces.BBS.Forum f)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region IClubProvider 成员

        public List<Club.ClubInfo> SearchClubs(Club.ClubQuery query)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region IForumProvider 成员

        public int Bbs_DeleteForum(int fid)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

         

        #region IForumProvider 成员

        public Spaces.BBS.Topic Bbs_GetTopic(int id)
        {
            throw new Exception("The method or operation is not implemented.");
        }



        #endregion

        #region IForumProvider 成员

        public void Bbs_MoveForum(int sid, int fid)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region IForumProvider 成员

        public List<TagItem> Bbs_GetForumTags(int clubID, int forumID, int count, string account)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region IForumProvider 成员

        public List<BBS.Topic> Bbs_GetPostPaged(ForumThreadQuery query)
        {
            return new List<BBS.Topic>();
        }

        public List<BBS.Topic> bbs_GetPostByStatus(ForumThreadQuery query)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region IForumProvider 成员

        public List<BBS.PostItem> Bbs_GetPostViewPaged(ForumThreadQuery query)
        {
            throw new Exception("The method or operation is not implemented.");
        }


        #endregion
        #endregion

        #endregion

        #region club

        #region IClubProvider 成员

        /// <summary>
        /// 创建论坛
        /// </summary>
        public int Club_CreateForum(Club.ClubForum forum)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public List<Club.ClubForum> Club_GetClubForums(int clubID)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        #endregion

        #region IClubProvider 成员

        public Club.ClubMember Club_GetClubMember(int clubID, string account)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region IClubProvider 成员

        public void Club_DeleteMember(int clubID, string account)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region IClubProvider 成员

        public void Club_UpdateMember(Club.ClubMember member)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region IClubProvider 成员

        public Club.ClubInfo Club_GetInfo(int clubID)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region IClubProvider 成员

        public List<Club.ClubMember> Club_GetUsers(int clubID)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region IClubProvider 成员

        public int Club_Create(Club.ClubInfo info)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public int Club_Join(Club.ClubMember user)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void Club_Update(Club.ClubInfo info)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region IClubProvider 成员

        public List<ClubPermission> Club_GetPermissions(int clubID)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void Club_UpdatePermission(ClubPermission p)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public List<Club.ClubJoined> Club_GetClubsByJoined(string account)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public List<Club.ApplyJoin> Club_GetApplys(int clubID, string account)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void Club_DeleteApply(int clubID, string account)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void Club_SendApply(Club.ApplyJoin apply)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public List<Club.ApplyJoin> Club_GetMyInvitation(int clubID, string account, bool isJoined)
        {
            throw new Exception("The method or operation is not implemented.");
        }



        #endregion

        #region IClubProvider 成员


        public List<Club.ClubMember> Club_SearchMembers(Club.ClubMemberQuery query)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #endregion

        #region activity

        #region IClubActivtity 成员

        public void Club_Activtiy_Create(Club.Activity a)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region IClubActivtity 成员

        public Club.Activity Club_Activtiy_Get(int clubID, int id, bool detail)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void Club_Activtiy_Delete(int clubID, int id)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public List<Club.Activity> Club_SearchActivtiy(Club.ActivtiyQuery query)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region IClubActivtity 成员

        public List<Club.ActivityComment> Club_Activity_GetComments(Club.ActivtiyCommentQuery query)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region IClubActivtity 成员

        public void Club_Activity_DeleteComments(int activityID, int commentID)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region IClubActivtity 成员

        public void Club_Activity_AddComments(Club.ActivityComment comment)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region IClubActivtity 成员

        public void Club_Activity_AddImage(Club.ActivityImage aimg)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region IClubActivtity 成员

        public void Club_Activity_DeleteImage(int activityID, int imgID)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region IClubActivtity 成员

        public List<Club.ActivityImage> Club_Activity_GetImages(Club.ActivityImageQuery query)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region IClubActivtity 成员

        public void Club_Activity_Apply(int activityID, string account)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region IClubActivtity 成员

        public void Club_Activity_Join(Club.ActivityMember m)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region IClubActivtity 成员

        public void Club_Activity_DeleteMember(int activityID, string account)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #endregion


        #region IBankDataProvider 成员

        /// <summary>
        /// Returns the account bound to the outside id of this type, or null.
        /// </summary>
        public string Ext_GetAccount(string ext, AccountBindType type)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("SELECT `Account` FROM `tbl_accountext` WHERE `Ext`=?Ext and `Type`=?Type", conn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.Add("?Ext", MySqlDbType.VarChar).Value = ext;
                cmd.Parameters.Add("?Type", MySqlDbType.Int32).Value = (int)type;
                conn.Open();
                return cmd.ExecuteScalar() as string;
            }
        }

        public List<AccountExt> Ext_GetExts(string account)
        {
            List<AccountExt> list = new List<AccountExt>();
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("SELECT * FROM `tbl_accountext` WHERE `Account`=?Account", conn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = account;
                conn.Open();
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadAccountExt(dr));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Binds the outside id to the account; an id already bound moves to this account.
        /// </summary>
        public void Ext_BindAccount(AccountExt ext)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(@"INSERT INTO `tbl_accountext` (`Ext`,`Type`,`Account`) VALUES (?Ext,?Type,?Account)
 ON DUPLICATE KEY UPDATE `Account`=VALUES(`Account`)", conn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.Add("?Ext", MySqlDbType.VarChar).Value = ext.Ext;
                cmd.Parameters.Add("?Type", MySqlDbType.Int32).Value = (int)ext.BindType;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = ext.Account;
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        public void Ext_Delete(string account, AccountBindType type)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("DELETE FROM `tbl_accountext` WHERE `Account`=?Account and `Type`=?Type", conn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = account;
                cmd.Parameters.Add("?Type", MySqlDbType.Int32).Value = (int)type;
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        #endregion

        #region IBankDataProvider 成员

        public void Ext_Delete(string ext)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("DELETE FROM `tbl_accountext` WHERE `Ext`=?Ext", conn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.Add("?Ext", MySqlDbType.VarChar).Value = ext;
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        #endregion

        #region IBankDataProvider 成员


        /// <summary>
        /// Returns the account bound to the outside id under any type, or null.
        /// </summary>
        public string Ext_GetAccountByExt(string ext)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("SELECT `Account` FROM `tbl_accountext` WHERE `Ext`=?Ext limit 0,1", conn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.Add("?Ext", MySqlDbType.VarChar).Value = ext;
                conn.Open();
                return cmd.ExecuteScalar() as string;
            }
        }

        #endregion

        #region  comment

        private const string _ParamPrefix = "?";

        public Spaces.Comment Comment_Get(int id)
        {
            Spaces.Comment cmt = null;
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("SELECT c.* FROM `tbl_comments` c WHERE c.`ID`=?ID", conn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.Add("?ID", MySqlDbType.Int32).Value = id;
                conn.Open();
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    if (dr.Read())
                        cmt = DataHelp.LoadComment(dr);
                }
            }
            return cmt;
        }

        public void Comment_Update(Comment cmt)
        {
            string sql = @"UPDATE `tbl_comments` SET `EntityID`=?EntityID, `IdentityType`=?IdentityType, `CommentType`=?CommentType,
 `Owner`=?Owner, `AuthorAccount`=?AuthorAccount, `Title`=?Title, `Content`=?Content, `Author`=?Author,
 `AuthorLink`=?AuthorLink, `CommentStatus`=?CommentStatus, `IPAddress`=?IPAddress WHERE `ID`=?ID";
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.Add("?EntityID", MySqlDbType.Int32).Value = cmt.EntityID;
                cmd.Parameters.Add("?IdentityType", MySqlDbType.Int32).Value = (int)cmt.IdentityType;
                cmd.Parameters.Add("?CommentType", MySqlDbType.Int32).Value = (int)cmt.CommentType;
                cmd.Parameters.Add("?Owner", MySqlDbType.VarChar, 50).Value = cmt.Owner;
                cmd.Parameters.Add("?AuthorAccount", MySqlDbType.VarChar, 50).Value = cmt.AuthorAccount;
                cmd.Parameters.Add("?Title", MySqlDbType.VarChar, 255).Value = cmt.Title;
                cmd.Parameters.Add("?Content", MySqlDbType.Text).Value = cmt.Content;
                cmd.Parameters.Add("?Author", MySqlDbType.VarChar, 50).Value = cmt.Author;
                cmd.Parameters.Add("?AuthorLink", MySqlDbType.VarChar, 255).Value = cmt.AuthorLink;
                cmd.Parameters.Add("?CommentStatus", MySqlDbType.Int32).Value = (int)cmt.CommentStatus;
                cmd.Parameters.Add("?IPAddress", MySqlDbType.VarChar, 50).Value = cmt.IPAddress;
                cmd.Parameters.Add("?ID", MySqlDbType.Int32).Value = cmt.ID;
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }


        /// <summary>
        /// Inserts a comment through the Comment_Create procedure. The return value comes from
        /// ExecuteScalar, so the procedure must select the new id as its first value. If it selects
        /// nothing, the cast to int throws.
        /// </summary>
        public int Comment_Create(Spaces.Comment cmt)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("Comment_Create", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                // An ID output parameter is declared, but the id is taken from the scalar result
                // instead.
                cmd.Parameters.Add(_ParamPrefix + "ID", MySqlDbType.Int32, 4).Direction = ParameterDirection.Output;
                cmd.Parameters.Add(_ParamPrefix + "EntityID", MySqlDbType.Int32, 4).Value = cmt.EntityID;
                cmd.Parameters.Add(_ParamPrefix + "IdentityType", MySqlDbType.Int32, 4).Value = cmt.IdentityType;
                cmd.Parameters.Add(_ParamPrefix + "CommentType", MySqlDbType.Int32, 4).Value = cmt.CommentType;
                cmd.Parameters.Add(_ParamPrefix + "Owner", MySqlDbType.VarChar, 50).Value = cmt.Owner;
                cmd.Parameters.Add(_ParamPrefix + "AuthorAccount", MySqlDbType.VarChar, 50).Value = cmt.AuthorAccount;
                cmd.Parameters.Add(_ParamPrefix + "Title", MySqlDbType.VarChar, 255).Value = cmt.Title;
                cmd.Parameters.Add(_ParamPrefix + "Content", MySqlDbType.Text, 4).Value = cmt.Content;
                cmd.Parameters.Add(_ParamPrefix + "Author", MySqlDbType.VarChar, 50).Value = cmt.Author;
                cmd.Parameters.Add(_ParamPrefix + "AuthorLink", MySqlDbType.VarChar, 255).Value = cmt.AuthorLink;
                cmd.Parameters.Add(_ParamPrefix + "CommentStatus", MySqlDbType.Int32).Value = cmt.CommentStatus;
                cmd.Parameters.Add(_ParamPrefix + "IPAddress", MySqlDbType.VarChar, 50).Value = cmt.IPAddress;
                cmd.Parameters.Add(_ParamPrefix + "DateAdded", MySqlDbType.DateTime).Value = cmt.DateAdded;
                conn.Open();
                return (int)cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Runs a count query and then a page query over the same FROM/WHERE/ORDER text. PageIndex
        /// starts at 1: page 3 with size 20 gives "limit 40,20".
        /// </summary>
        public List<Spaces.Comment> Comment_Search(CommentQuery query)
        {
            string cond = GetSearchCommentsSQL(query); 
            string countStr = string.Format("SELECT count(c.ID) {0}",  cond);
            string pageStr = string.Format("SELECT c.* {0} limit {1},{2} ", cond,(query.PageIndex-1)*query.PageSize,query.PageSize);
            List<Spaces.Comment> comments = new List<Spaces.Comment>();
            using (MySqlConnection conn = GetMySqlConnection())
            {
                // One command serves both queries, so the parameters added once apply to both
                // texts.
                MySqlCommand cmd = new MySqlCommand(countStr, conn);
                cmd.CommandType = CommandType.Text;
                AddSearchCommentsParameters(cmd, query);
                conn.Open();
                // The first reader must be disposed before the same connection runs the page
                // query. The using block does this.
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        query.TotalRecords = Convert.ToInt32(dr[0]);
                    }
                    // No page query is run when the count is zero, and the caller gets an empty
                    // list.
                    if (query.TotalRecords < 1) return comments;
                }

                 cmd.CommandText=pageStr;
                    using (MySqlDataReader dr = cmd.ExecuteReader())
                        while (dr.Read())
                            comments.Add(DataHelp.LoadComment(dr));
            }
            return comments;
        }
        /// <summary>
        /// Returns the text from FROM onward, including ORDER BY, so the caller can put either a
        /// count or a column list in front. Every "?Name" placeholder added here must have a
        /// matching parameter in AddSearchCommentsParameters, under the same IsNullOrEmpty test.
        /// </summary>
        private string GetSearchCommentsSQL(CommentQuery query)
        {
            StringBuilder cond = new StringBuilder();
            cond.Append(" FROM `tbl_comments` c  WHERE 1=1 ");
            if (query.SearchDateCreated)
            {
                // Both date bounds are exclusive, so rows dated exactly at the start or end are
                // left out.
                cond.AppendFormat(" and  c.`DateAdded`>'{0}' and c.`DateAdded`<'{1}' ", query.StartDateCreated, query.EndDateCreated);
            }
            if (!string.IsNullOrEmpty(query.Owner))
            {
                cond.Append(" and c.`Owner`= ?Owner ");
            }
            if (query.EntityID > 0)
            {
                cond.AppendFormat(" and c.`EntityID`= '{0}' ", query.EntityID);
            }
            // The status filter is always applied, so there is no way to search across all
            // statuses.
            cond.AppendFormat(" and c.CommentStatus={0} ",(int)query.CommentStatus);
            if (!string.IsNullOrEmpty(query.AuthorAccount))
            {
                cond.Append(" and c.`AuthorAccount`= ?AuthorAccount ");
            }
            if (!string.IsNullOrEmpty(query.Author))
            {
                // Author matches by prefix. Title further down matches anywhere in the text, and
                // IpAddress matches by prefix.
                cond.Append(" and c.`Author` like CONCAT(?Author,'%') ");
            }
            if (query.CommentType != CommentType.None)
            {
                cond.AppendFormat(" and c.`CommentType`= '{0}' ", (int)query.CommentType);
            }
            if (query.IdentityType != IdentityType.All)
            {
                cond.AppendFormat(" and c.`IdentityType`= '{0}' ", (int)query.IdentityType);
            }
            if (!string.IsNullOrEmpty(query.Title))
            {
                cond.Append(" and c.`title` like  CONCAT('%',?Title,'%') ");
            }
            if (!string.IsNullOrEmpty(query.IpAddress))
            {
                cond.Append(" and c.`IpAddress` like  CONCAT(?IpAddress,'%') ");
            }
            switch (query.SortBy)
            {
                case SortCommentsBy.DateCreated:
                    cond.Append(" order by  c.`DateAdded` ");
                    break;
                case SortCommentsBy.EntityID:
                     cond.Append(" order by  c.`EntityID` ");
                    break;
                case SortCommentsBy.Title:
                    cond.Append(" order by  c.`Title` ");
                    break;
               
            }
            // Any Order other than Ascending sorts descending. This is the reverse of the default
            // in GetWeblogPosts.
            if (query.Order == SortOrder.Ascending)
            {
                cond.Append(" asc ");
            }
            else
            {
                cond.Append(" desc ");
            }
            return cond.ToString();
        }
        /// <summary>
        /// Adds only the parameters whose conditions GetSearchCommentsSQL wrote. Both methods have
        /// to change together.
        /// </summary>
        private void AddSearchCommentsParameters(MySqlCommand cmd, CommentQuery query)
        {
            if (!string.IsNullOrEmpty(query.Owner))
                cmd.Parameters.Add("?Owner", MySqlDbType.VarChar).Value = query.Owner;
            if (!string.IsNullOrEmpty(query.AuthorAccount))
                cmd.Parameters.Add("?AuthorAccount", MySqlDbType.VarChar).Value = query.AuthorAccount;
            if (!string.IsNullOrEmpty(query.Author))
                cmd.Parameters.Add("?Author", MySqlDbType.VarChar).Value = query.Author;
            if (!string.IsNullOrEmpty(query.Title))
                cmd.Parameters.Add("?Title", MySqlDbType.VarChar).Value = query.Title;
            if (!string.IsNullOrEmpty(query.IpAddress))
                cmd.Parameters.Add("?IpAddress", MySqlDbType.VarChar).Value = query.IpAddress;
        }
        /// <summary>
        /// Removes one comment by id through the Comment_Delete procedure.
        /// </summary>
        public void Comment_Delete(int id)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("Comment_Delete", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(_ParamPrefix + "ID", MySqlDbType.Int32, 4).Value = id;
                conn.Open();
                cmd.ExecuteNonQuery();
            }

        }

        /// <summary>
        /// Removes every comment the query would find, on all pages.
        /// </summary>
        public void Comment_Delete(CommentQuery query)
        {
            string sql = string.Format("DELETE FROM `tbl_comments` WHERE `ID` in (SELECT t.ID FROM (SELECT c.ID {0}) t)", GetSearchCommentsSQL(query));
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.CommandType = CommandType.Text;
                AddSearchCommentsParameters(cmd, query);
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }
        #endregion


        /// <summary>
        /// Runs the given SQL text exactly as passed and maps every row with
        /// Video.DataHelp.LoadVideo. The select list must therefore supply the columns that
        /// LoadVideo reads.
        /// </summary>
        public List<Video.Video> GetVideosBySql(string sql)
        {
            List<Video.Video> vds = new List<Video.Video>();
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("", conn);
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.CommandText = sql;
                conn.Open();
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        vds.Add(Video.DataHelp.LoadVideo(dr));
                    }
                }
                return vds;
            }
        }

        /// <summary>
        /// Returns only the first row, or null when the query returns no rows.
        /// </summary>
        public Video.Video GetVideoBySql(string sql)
        {
            Video.Video v = null;
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("", conn);
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.CommandText = sql;
                conn.Open();
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    if (dr.Read())
                        v = Video.DataHelp.LoadVideo(dr);
                }
                return v;
            }
        }
    }
}
