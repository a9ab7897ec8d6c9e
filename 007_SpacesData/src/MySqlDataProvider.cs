/*
 * Reads and writes a community site's MySQL data: tag clouds, blog post lists, visitors, forums,
 * clubs with their members, permissions, applications and activities, links between outside ids
 * and accounts, comments and videos. Each database call opens a connection from GetMySqlConnection
 * inside a using block and builds SQL text with ?-prefixed parameters or calls a stored procedure.
 * Rows are mapped through DataHelp loaders. Paged searches share one pattern: a count query fills
 * query.TotalRecords, then the same command, with an offset and a page size added, reads one page.
 * Blog listings keep each query's id list in Cacher and single posts in a CacheEntity, so only
 * uncached ids reach the database.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Globalization;
using System.Security.Cryptography;
using System.Web;
using MySql.Data.MySqlClient;

namespace Spaces.Data

{
    public partial class MySqlDataProvider : ISpacesProvider, IRoleProvider, IPermissionProvider, IPhotoProvider, IClubProvider, IClubActivtity, IBankDataProvider
    {     

        #region tags

        /// <summary>
        /// Returns up to count tag names with their use counts for one kind of tagged entity, most
        /// used first. An Account of "*" counts the tags of every owner. Any other value joins
        /// through the entity's owner and keeps only that account's entities. TagType.All ignores
        /// Account and counts every tag link of every kind.
        /// </summary>
        public List<TagItem> GetTagTop(string Account, TagType type, int count)
        {
            List<TagItem> items = new List<TagItem>();
            StringBuilder query = new StringBuilder(); 
            // Each case joins tbl_entitytotag to the entity table of its kind and keeps only the
            // links with that kind's TagType code. count goes into the limit text as a formatted
            // int.
            switch (type)
            {
                 
                case TagType.All:
                    // Groups by name, so links of every kind add to one count per tag name.
                    query.AppendFormat(@"SELECT  tag.TagName ,Count(tag.TagID) as RefCount FROM tbl_tags tag join tbl_entitytotag pt on tag.TagID=pt.TagID 
                    group by tagName order by RefCount desc limit 0,{0}", count);
                    break;
                case TagType.Blog:
                    query.Append(@"SELECT  tag.TagName ,Count(tag.TagID) as RefCount FROM tbl_tags tag join 
                    tbl_entitytotag pt on tag.TagID=pt.TagID and pt.TagType=1 ");
                    // The owner test sits in the on clause of the blog_config join, so posts of
                    // other accounts drop out of the inner join, not through a where clause.
                    if (Account != "*")
                    {
                        query.Append(@"inner join blog_content bc on bc.ID=pt.EntityID inner join blog_config cc on (bc.blogID=cc.blogID)
                    and cc.Account=?Account ");
                    }
                    query.AppendFormat(@"  group by tagName order by RefCount desc limit 0,{0}", count);
                    break;
                case TagType.File:
                    // Files reach their owner through their netdisk directory. A file without a
                    // directory row drops out of the count.
                    query.Append(@"SELECT   tag.TagName ,Count(tag.TagID) as RefCount FROM  tbl_tags  
                    tag inner join  tbl_entitytotag  pt on tag.TagID=pt.TagID 
                    and pt.TagType=2  
                    inner join netdisk_resource  r ON(r.FileID=pt.EntityID)
                    inner join  netdisk_directory  d on(d.DirectoryID=r.DirectoryID) ");
                    if (Account != "*")
                    {
                        // The filter extends the last join's on clause, which is why it starts
                        // with "and" and comes before the group by.
                        query.Append(@" and d.Account=?Account ");
                         
                    }
                     query.AppendFormat(@"  group by tagName order by RefCount desc limit 0,{0}", count);
                    break;
                case TagType.Photo:
                    // Photos reach their owner through their photo category.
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
                    // Videos carry the owner in video_items itself, so one join is enough.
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
            // ?Account is bound only when the text uses it, by the same "*" test as the cases. A
            // null Account is sent as an empty string.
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
        /// Returns one page of blog posts for the query and sets query.TotalRecords to the number
        /// of all matches. The full ordered id list is cached under query.Key, so the SQL runs only
        /// when that entry is absent. Paging then takes ids from the list with Utils.GetIds, and
        /// GetBlogTopics turns them into posts. Two queries with the same Key share one list, so
        /// the Key has to reflect every filter and sort that changes the result.
        /// </summary>
        public List<WeblogPost> GetWeblogPosts(BlogThreadQuery query)
        {
            string key = query.Key;
            // The cache holds id lists. A value of any other type reads as null through the as
            // cast, and the query runs again.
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
                        // The left joins to links and categories serve the CategoryID filter. A
                        // post filed in several categories yields one row per category.
                        query1.Append(@"  select  `ID` from `blog_content`  c
                        left  join `blog_links` l on (c.ID=l.PostID )
                        left  join `blog_categories` d  on (d.CategoryID=l.CategoryID) where 1=1 ");
                        // When Hidden is set, hidden posts are left out. When it is unset, there
                        // is no filter on Hidden at all.
                        if (query.Hidden)
                        {
                            query1.Append(" and c.`Hidden`=0 ");
                        }
                        if (query.BlogID > 0)
                        {
                            // Numeric filters are formatted into the text as ints. Only the
                            // keyword goes in as a parameter.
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
                        if (!string.IsNullOrEmpty(query.KeyWord))
                        {
                            query1.Append(" and c.`Title` like ?KeyWord ");
                            // The % signs are added here, so the keyword matches anywhere in the
                            // title. A % or _ inside the keyword still acts as a LIKE wildcard.
                            cmd.Parameters.Add("?KeyWord", MySqlDbType.VarChar).Value = "%" + query.KeyWord + "%";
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
                        // Any order other than Descending, an unset one included, sorts ascending.
                        if (query.Order == SortOrder.Descending)
                        {
                            query1.Append(" desc ");
                        }
                        else
                        {
                            query1.Append(" asc ");
                        }
                        // The connection opens only after the text is complete. The keyword
                        // parameter was bound while its condition was appended.
                        conn.Open();

                        cmd.CommandText = query1.ToString();
                        dr = cmd.ExecuteReader();
                        while (dr.Read())
                        {
                            int id = (int)dr["ID"];
                            // Drops the repeats caused by the category joins and keeps each id at
                            // its first position. Example: rows 7, 7, 3 give the list 7, 3.
                            if (!topids.Contains(id))
                                topids.Add(id);
                        }
                        conn.Close();
                    }
                    // The whole id list, not one page, goes to the cache, so every page of the
                    // same query reuses it.
                    Cacher.CacherCache(key, topids, Cacher.CacheTime.High);
                }


            }
            List<WeblogPost> posts = null;
            {
                // TotalRecords is the length of the cached list, so it counts distinct matching
                // posts. Example: 45 ids with PageSize 20 give TotalRecords 45, whichever ids
                // GetIds returns for the page.
                posts = GetBlogTopics(Utils.GetIds(topids, query.PageIndex, query.PageSize));
                query.TotalRecords = topids.Count;
                return posts;
            }
        }
        /// <summary>
        /// Returns the posts for topicIds in the same order. Each post is read from the
        /// BlogTopicsCacheKey cache, and all misses are loaded with one query and added to the
        /// cache. Every id needs an entry in p1 by the end, because the final loop indexes p1
        /// directly.
        /// </summary>
        protected List<WeblogPost> GetBlogTopics(int[] topicIds)
        {
            var cache = new CacheEntity<int, WeblogPost>("BlogTopicsCacheKey");
            List<WeblogPost> posts = new List<WeblogPost>();
            Dictionary<int, WeblogPost> p1 = new Dictionary<int, WeblogPost>();
            List<int> unCached = new List<int>();
            // Hits go straight into p1. Misses are collected so the database is asked once for all
            // of them.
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
                            // Each loaded post is cached before it is placed. The ContainsKey test
                            // covers an id whose row comes back more than once.
                            WeblogPost p = DataHelp.LoadWeblogPost(dr); cache.Add(p.ID, p);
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
            // The result is built from topicIds rather than from the reader, which keeps the
            // caller's order: the IN query returns rows in no set order.
            foreach (var topicId in topicIds)
                posts.Add(p1[topicId]);
            return posts;

        }
        /// <summary>
        /// Builds the select of posts, with their blog owner's Account, for a list of ids. Each id
        /// is followed by a comma and the list closes with -1, so the text stays valid without
        /// trimming. Ids 5 and 9 give in(5,9,-1), and an empty list gives in(-1). The ids are ints
        /// formatted into the text.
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
                // Convert.ToInt32 turns a null scalar into 0. Otherwise the procedure's first
                // column is taken as the count.
                return Convert.ToInt32(cmd.ExecuteScalar());
            }
        }

        /// <summary>
        /// Returns the latest count visitors of account, newest first, as a view over a new table
        /// named Visitor_List. Each row holds the visitor's nickname, avatar, title, description,
        /// visit time and address. The profile comes from inner joins on Users and user_userconfig,
        /// so a visitor without both rows is left out.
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
                dv.Table = new DataTable("Visitor_List");
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    // Columns are added by name only, so each gets the DataColumn default type,
                    // string.
                    for (int i = 0; i < dr.FieldCount; i++)
                        dv.Table.Columns.Add(dr.GetName(i));
                    while (dr.Read())
                    {
                        object[] vals = new object[dr.FieldCount];
                        dr.GetValues(vals);
                        // With true, LoadDataRow accepts each row at once. The table has no
                        // primary key, so every call appends a new row.
                        dv.Table.LoadDataRow(vals, true);
                    }

                }
                return dv;
            }
        }
        /// <summary>
        /// Records one visit by vaccount to account from ip at vDate, through the
        /// Visitor_UpdateList procedure. How an earlier visit by the same account is treated is
        /// decided inside the procedure.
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


        // A topic row as LoadBbsPost reads it: poster's nickname, city and avatar, the last
        // replier's nickname, and the club whose forum (or parent forum) holds the topic.
        private const string BbsTopicSelect = @"SELECT t.*, u.`NickName`, u.`City`, uc.`AvatarImage`, lu.`NickName` as LastReplyUser,
 IFNULL((SELECT cf.`ClubID` FROM `club_forums` cf inner join `bbs_forums` bf on (cf.ForumID=bf.ID or cf.ForumID=bf.ParentID)
  where bf.ID=t.ForumID limit 0,1),0) as ClubID
 FROM `bbs_topics` t left join `users` u on (u.Account=t.Account) left join `user_userconfig` uc on (uc.Account=t.Account)
 left join `users` lu on (lu.Account=t.LastReplyAccount) ";

        // The forums of a club: its roots in club_forums and the forums under them.
        private const string BbsClubForums = @"(SELECT cf.`ForumID` FROM `club_forums` cf where cf.ClubID=?ClubID
 union SELECT bf.`ID` FROM `bbs_forums` bf inner join `club_forums` cf on (cf.ForumID=bf.ParentID) where cf.ClubID=?ClubID)";

        // A topic (IsReply 0) or a reply (IsReply 1) as LoadPostItem reads it, with the poster's
        // member data and forum counts.
        private const string BbsPostItemSelect = @"SELECT p.`ID`, p.`Account`, p.`Subject`, p.`Content`, p.`PublishDate`, p.`IsReply`,
 u.`NickName`, uc.`AvatarImage`, IFNULL(u.`Gender`,0) as Gender, IFNULL(u.`Created`,p.`PublishDate`) as Created,
 IFNULL(b.`NumTopics`,0) as PostCount, IFNULL(b.`NumReply`,0) as ReplyCount, '' as RankName, '' as RankImage, b.`Signature`
 FROM ({0}) p left join `users` u on (u.Account=p.Account) left join `user_userconfig` uc on (uc.Account=p.Account)
 left join `bbs_userconfig` b on (b.Account=p.Account) ";

        /// <summary>
        /// Inserts a forum and returns its new id. The command holds two statements. The insert
        /// yields no result set, so ExecuteScalar reads the id from SELECT LAST_INSERT_ID() on the
        /// same connection. LastPosted always starts as NULL, and a CreateDate left at
        /// DateTime.MinValue is stored as the current time.
        /// </summary>
        public int Bbs_CreateForum(Spaces.BBS.Forum f)
        {
            string sql = @"INSERT INTO `bbs_forums` (`ParentID`,`Name`,`Description`,`Hidden`,`IsPublic`,`Locked`,`LastAccount`,`LastNickName`,
 `LastPosted`,`LastTopicID`,`NumPosts`,`NumTopics`,`SortOrder`,`Theme`,`Manager`,`ForumType`,`CreateDate`)
 VALUES (?ParentID,?Name,?Description,?Hidden,?IsPublic,?Locked,?LastAccount,?LastNickName,NULL,?LastTopicID,?NumPosts,?NumTopics,
 ?SortOrder,?Theme,?Manager,?ForumType,?CreateDate);
SELECT LAST_INSERT_ID();";
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                // The structure fields come from AddForumParameters. The counters and last-post
                // fields are bound only here, because Bbs_UpdateForum leaves them alone.
                AddForumParameters(cmd, f);
                cmd.Parameters.Add("?LastTopicID", MySqlDbType.Int32).Value = f.LastTopicID;
                cmd.Parameters.Add("?NumPosts", MySqlDbType.Int32).Value = f.NumPosts;
                cmd.Parameters.Add("?NumTopics", MySqlDbType.Int32).Value = f.NumTopics;
                cmd.Parameters.Add("?LastAccount", MySqlDbType.VarChar).Value = f.LastAccount;
                cmd.Parameters.Add("?LastNickName", MySqlDbType.VarChar).Value = f.LastNickName;
                cmd.Parameters.Add("?CreateDate", MySqlDbType.DateTime).Value = f.CreateDate == DateTime.MinValue ? DateTime.Now : f.CreateDate;
                conn.Open();
                return Convert.ToInt32(cmd.ExecuteScalar());
            }
        }

        /// <summary>
        /// Binds the ten parameters shared by forum create and update. Booleans go in as 1 or 0,
        /// and a null Name or Theme as an empty string. Description and Manager are passed as they
        /// are.
        /// </summary>
        private void AddForumParameters(MySqlCommand cmd, Spaces.BBS.Forum f)
        {
            cmd.Parameters.Add("?ParentID", MySqlDbType.Int32).Value = f.ParentID;
            cmd.Parameters.Add("?Name", MySqlDbType.VarChar).Value = f.Name ?? string.Empty;
            cmd.Parameters.Add("?Description", MySqlDbType.Text).Value = f.Description;
            cmd.Parameters.Add("?Hidden", MySqlDbType.Int16).Value = f.Hidden ? 1 : 0;
            cmd.Parameters.Add("?IsPublic", MySqlDbType.Int16).Value = f.IsPublic ? 1 : 0;
            cmd.Parameters.Add("?Locked", MySqlDbType.Int16).Value = f.Locked ? 1 : 0;
            cmd.Parameters.Add("?SortOrder", MySqlDbType.Int32).Value = f.SortOrder;
            cmd.Parameters.Add("?Theme", MySqlDbType.VarChar).Value = f.Theme ?? string.Empty;
            cmd.Parameters.Add("?Manager", MySqlDbType.VarChar).Value = f.Manager;
            cmd.Parameters.Add("?ForumType", MySqlDbType.Int32).Value = (int)f.ForumType;
        }

        #region IForumProvider 成员

        /// <summary>
        /// Rewrites the structure fields of forum f.ID. Counters, last-post data and CreateDate
        /// stay as stored. A changed ParentID here has the same effect as Bbs_MoveForum.
        /// </summary>
        public void Bbs_UpdateForum(Spaces.BBS.Forum f)
        {
            string sql = @"UPDATE `bbs_forums` SET `ParentID`=?ParentID,`Name`=?Name,`Description`=?Description,`Hidden`=?Hidden,
 `IsPublic`=?IsPublic,`Locked`=?Locked,`SortOrder`=?SortOrder,`Theme`=?Theme,`Manager`=?Manager,`ForumType`=?ForumType WHERE `ID`=?ID";
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                AddForumParameters(cmd, f);
                cmd.Parameters.Add("?ID", MySqlDbType.Int32).Value = f.ID;
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        #endregion

        #region IClubProvider 成员

        /// <summary>
        /// One page of clubs by name, catchword, tag and city (parts of them), newest first;
        /// query.TotalRecords gets the number of all.
        /// </summary>
        public List<Club.ClubInfo> SearchClubs(Club.ClubQuery query)
        {
            // Conditions are appended only for the filters that are set. Name, CatchWord and Tag
            // match anywhere in their column, City only as a prefix: "ab" matches "abc" but not
            // "cab".
            StringBuilder where = new StringBuilder(" FROM `clubs` c where 1=1 ");
            if (query.ClubID > 0)
                where.Append(" and c.`ClubID`=?ClubID ");
            if (!string.IsNullOrEmpty(query.Name))
                where.Append(" and c.`Name` like CONCAT('%',?Name,'%') ");
            if (!string.IsNullOrEmpty(query.CatchWord))
                where.Append(" and c.`Catchword` like CONCAT('%',?CatchWord,'%') ");
            if (!string.IsNullOrEmpty(query.Tag))
                where.Append(" and c.`Tags` like CONCAT('%',?Tag,'%') ");
            if (!string.IsNullOrEmpty(query.City))
                where.Append(" and c.`City` like CONCAT(?City,'%') ");
            if (query.VerifyType != Club.ClubVerifyType.NoSet)
                where.Append(" and c.`VerifyType`=?VerifyType ");
            List<Club.ClubInfo> list = new List<Club.ClubInfo>();
            using (MySqlConnection conn = GetMySqlConnection())
            {
                // Every parameter is bound whatever the filters, so one command serves both the
                // count and the page query.
                MySqlCommand cmd = new MySqlCommand("SELECT count(*) " + where, conn);
                cmd.Parameters.Add("?ClubID", MySqlDbType.Int32).Value = query.ClubID;
                cmd.Parameters.Add("?VerifyType", MySqlDbType.Int32).Value = (int)query.VerifyType;
                cmd.Parameters.Add("?Name", MySqlDbType.VarChar).Value = query.Name;
                cmd.Parameters.Add("?CatchWord", MySqlDbType.VarChar).Value = query.CatchWord;
                cmd.Parameters.Add("?Tag", MySqlDbType.VarChar).Value = query.Tag;
                cmd.Parameters.Add("?City", MySqlDbType.VarChar).Value = query.City;
                conn.Open();
                query.TotalRecords = Convert.ToInt32(cmd.ExecuteScalar());
                // The same where text and parameters are reused for the page, so the page and
                // TotalRecords agree. The order is Created descending unless Ascending is asked
                // for.
                cmd.CommandText = string.Format("SELECT c.* {0} order by c.`Created` {1} limit ?Offset,?PageSize", where,
                    query.Order == SortOrder.Ascending ? "asc" : "desc");
                // The offset is for a one-based PageIndex. PageSize 20 and PageIndex 3 give 40,
                // which returns rows 41 to 60. PageIndex 1 gives 0.
                cmd.Parameters.Add("?Offset", MySqlDbType.Int32).Value = query.PageSize * (query.PageIndex - 1);
                cmd.Parameters.Add("?PageSize", MySqlDbType.Int32).Value = query.PageSize;
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                        list.Add(DataHelp.LoadClubInfo(dr));
                }
            }
            return list;
        }

        #endregion

        #region IForumProvider 成员

        /// <summary>
        /// Deletes the forum with its sub-forums, their topics and replies; returns the number of
        /// forums deleted.
        /// </summary>
        public int Bbs_DeleteForum(int fid)
        {
            // The statements run in this order because each delete finds its rows by joining
            // through tables deleted after it: replies through topics, topics through forums. Only
            // fid and the forums whose ParentID is fid are covered. The club link is removed for
            // fid alone.
            string sql = @"DELETE r FROM `bbs_replies` r inner join `bbs_topics` t on (t.ID=r.TopicID) inner join `bbs_forums` f on (f.ID=t.ForumID) where f.ID=?ID or f.ParentID=?ID;
DELETE t FROM `bbs_topics` t inner join `bbs_forums` f on (f.ID=t.ForumID) where f.ID=?ID or f.ParentID=?ID;
DELETE FROM `club_forums` WHERE `ForumID`=?ID;
DELETE FROM `bbs_forums` WHERE `ID`=?ID or `ParentID`=?ID;";
            using (MySqlConnection conn = GetMySqlConnection())
            {
                // The count is taken before the deletes, so it gives the number of forums about to
                // go; afterwards it would be 0. Example: a forum with two sub-forums returns 3.
                MySqlCommand cmd = new MySqlCommand("SELECT count(*) FROM `bbs_forums` WHERE `ID`=?ID or `ParentID`=?ID", conn);
                cmd.Parameters.Add("?ID", MySqlDbType.Int32).Value = fid;
                conn.Open();
                int count = Convert.ToInt32(cmd.ExecuteScalar());
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
                return count;
            }
        }

        #endregion

         

        #region IForumProvider 成员

        /// <summary>
        /// Returns the topic with the poster's profile, the last replier's nickname and the club
        /// id, as BbsTopicSelect reads them. Returns null when no topic has that id.
        /// </summary>
        public Spaces.BBS.Topic Bbs_GetTopic(int id)
        {
            Spaces.BBS.Topic t = null;
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(BbsTopicSelect + " where t.`ID`=?ID", conn);
                cmd.Parameters.Add("?ID", MySqlDbType.Int32).Value = id;
                conn.Open();
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    if (dr.Read())
                        t = DataHelp.LoadBbsPost(dr);
                }
            }
            return t;
        }



        #endregion

        #region IForumProvider 成员

        /// <summary>
        /// Puts forum sid under forum fid.
        /// </summary>
        public void Bbs_MoveForum(int sid, int fid)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {
                // Only the ParentID of sid changes. Forums under sid still point at sid and move
                // with it.
                MySqlCommand cmd = new MySqlCommand("UPDATE `bbs_forums` SET `ParentID`=?ParentID WHERE `ID`=?ID", conn);
                cmd.Parameters.Add("?ID", MySqlDbType.Int32).Value = sid;
                cmd.Parameters.Add("?ParentID", MySqlDbType.Int32).Value = fid;
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        #endregion

        #region IForumProvider 成员

        /// <summary>
        /// The most used tags of the topics in a forum (forumID above 0) or else in a club's forums
        /// (clubID above 0), of one poster unless account is "*".
        /// </summary>
        public List<TagItem> Bbs_GetForumTags(int clubID, int forumID, int count, string account)
        {
            // TagType 4 links tags to bbs_topics rows. The same code is used by the tag filter in
            // GetBbsTopicsWhere.
            StringBuilder sql = new StringBuilder(@"SELECT tag.TagName, count(tag.TagID) as RefCount FROM `tbl_tags` tag
 inner join `tbl_entitytotag` pt on (tag.TagID=pt.TagID and pt.TagType=4) inner join `bbs_topics` t on (t.ID=pt.EntityID) where 1=1 ");
            // ForumID wins when both ids are set. With neither set, topics of all forums count.
            if (forumID > 0)
                sql.Append(" and t.ForumID=?ForumID ");
            else if (clubID > 0)
                sql.Append(" and t.ForumID in " + BbsClubForums);
            if (account != "*")
                sql.Append(" and t.Account=?Account ");
            sql.Append(" group by tag.TagName order by RefCount desc limit 0,?Count");
            List<TagItem> list = new List<TagItem>();
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(sql.ToString(), conn);
                // All four parameters are bound whatever the filters. BbsClubForums refers to
                // ?ClubID twice, and both uses take this one value.
                cmd.Parameters.Add("?ForumID", MySqlDbType.Int32).Value = forumID;
                cmd.Parameters.Add("?Count", MySqlDbType.Int32).Value = count;
                cmd.Parameters.Add("?ClubID", MySqlDbType.Int32).Value = clubID;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = account ?? string.Empty;
                conn.Open();
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                        list.Add(DataHelp.LoadTagItem(dr));
                }
            }
            return list;
        }

        #endregion

        #region IForumProvider 成员

        /// <summary>
        /// The filter of a topic list: the forum (ForumID above 0) or else the club's forums
        /// (ClubID above 0), the tag and the poster unless "*".
        /// </summary>
        private string GetBbsTopicsWhere(ForumThreadQuery query)
        {
            StringBuilder where = new StringBuilder(" where 1=1 ");
            if (query.ForumID > 0)
                where.Append(" and t.ForumID=?ForumID ");
            else if (query.ClubID > 0)
                where.Append(" and t.ForumID in " + BbsClubForums);
            // An empty tag and "*" both mean no tag filter. Otherwise topics are matched through
            // view_tags with the forum topic code 4.
            if (!string.IsNullOrEmpty(query.Tag) && query.Tag != "*")
                where.Append(" and t.ID in (SELECT `EntityID` FROM `view_tags` where TagType=4 and TagName=?Tag) ");
            if (!string.IsNullOrEmpty(query.Account) && query.Account != "*")
                where.Append(" and t.Account=?Account ");
            return where.ToString();
        }

        /// <summary>
        /// Binds every parameter GetBbsTopicsWhere may use, whichever conditions it added, so the
        /// two have to change together. A null Tag or Account is sent as an empty string.
        /// </summary>
        private void AddBbsTopicsParameters(MySqlCommand cmd, ForumThreadQuery query)
        {
            cmd.Parameters.Add("?ForumID", MySqlDbType.Int32).Value = query.ForumID;
            cmd.Parameters.Add("?ClubID", MySqlDbType.Int32).Value = query.ClubID;
            cmd.Parameters.Add("?Tag", MySqlDbType.VarChar).Value = query.Tag ?? string.Empty;
            cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = query.Account ?? string.Empty;
        }

        /// <summary>
        /// One page of topics, the last replied first; query.TotalRecords gets the number of all.
        /// </summary>
        public List<BBS.Topic> Bbs_GetPostPaged(ForumThreadQuery query)
        {
            // The where text refers only to alias t, so it fits both the bare bbs_topics count and
            // BbsTopicSelect. It is built once and used by both.
            string where = GetBbsTopicsWhere(query);
            List<BBS.Topic> list = new List<BBS.Topic>();
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("SELECT count(*) FROM `bbs_topics` t " + where, conn);
                AddBbsTopicsParameters(cmd, query);
                conn.Open();
                query.TotalRecords = Convert.ToInt32(cmd.ExecuteScalar());
                // Topics are ordered only by LastReplyDate, descending. The offset follows the
                // same one-based rule as the other paged searches.
                cmd.CommandText = string.Format("{0} {1} order by t.`LastReplyDate` desc limit ?Offset,?PageSize", BbsTopicSelect, where);
                cmd.Parameters.Add("?Offset", MySqlDbType.Int32).Value = query.PageSize * (query.PageIndex - 1);
                cmd.Parameters.Add("?PageSize", MySqlDbType.Int32).Value = query.PageSize;
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                        list.Add(DataHelp.LoadBbsPost(dr));
                }
            }
            return list;
        }

        /// <summary>
        /// The topics that carry every flag of query.PostStatus (e.g. Top), at most
        /// query.TotalRecords of them.
        /// </summary>
        public List<BBS.Topic> bbs_GetPostByStatus(ForumThreadQuery query)
        {
            // A topic matches when every bit of PostStatus is set in its Status. Status 0101 with
            // PostStatus 0100 gives 0101 & 0100 = 0100, equal to PostStatus, so it matches.
            // PostStatus 0110 gives 0100 and does not match. A PostStatus of 0 matches every
            // topic.
            string sql = string.Format("{0} {1} and (t.`Status` & ?Status)=?Status order by t.`LastReplyDate` desc limit 0,?Count", BbsTopicSelect,
                GetBbsTopicsWhere(query));
            List<BBS.Topic> list = new List<BBS.Topic>();
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                AddBbsTopicsParameters(cmd, query);
                cmd.Parameters.Add("?Status", MySqlDbType.Int32).Value = (int)query.PostStatus;
                // query.TotalRecords is read here as the row limit, not written.
                cmd.Parameters.Add("?Count", MySqlDbType.Int32).Value = query.TotalRecords;
                conn.Open();
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                        list.Add(DataHelp.LoadBbsPost(dr));
                }
            }
            return list;
        }

        #endregion

        #region IForumProvider 成员

        /// <summary>
        /// One page of a thread: the topic first, then its replies in order; query.TotalRecords
        /// gets the topic and replies together. Reading the first page counts one read.
        /// </summary>
        public List<BBS.PostItem> Bbs_GetPostViewPaged(ForumThreadQuery query)
        {
            // Unions the topic and its replies into one list, with the topic flagged IsReply 0.
            // Column names come from the first select, so a reply's ReplyDate appears as
            // PublishDate.
            string posts = @"SELECT `ID`,`Account`,`Subject`,`Content`,`PublishDate`,0 as IsReply FROM `bbs_topics` where `ID`=?ID
 union all SELECT `ID`,`Account`,`Subject`,`Content`,`ReplyDate`,1 FROM `bbs_replies` where `TopicID`=?ID";
            List<BBS.PostItem> list = new List<BBS.PostItem>();
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("", conn);
                cmd.Parameters.Add("?ID", MySqlDbType.Int32).Value = query.PostID;
                conn.Open();
                // Only the first page raises ReadCount, so paging through a thread counts one
                // read. An unknown id updates no row.
                if (query.PageIndex == 1)
                {
                    cmd.CommandText = "UPDATE `bbs_topics` SET `ReadCount`=`ReadCount`+1 WHERE `ID`=?ID";
                    cmd.ExecuteNonQuery();
                }
                // TotalRecords counts the topic plus its replies. A topic with 24 replies gives
                // 25, and with PageSize 10 the third page holds rows 21 to 25.
                cmd.CommandText = string.Format("SELECT count(*) FROM ({0}) p", posts);
                query.TotalRecords = Convert.ToInt32(cmd.ExecuteScalar());
                // IsReply puts the topic ahead of every reply. PublishDate, then ID, order the
                // replies, and ID breaks ties between equal dates.
                cmd.CommandText = string.Format(BbsPostItemSelect, posts) + " order by p.`IsReply`, p.`PublishDate`, p.`ID` limit ?Offset,?PageSize";
                cmd.Parameters.Add("?Offset", MySqlDbType.Int32).Value = query.PageSize * (query.PageIndex - 1);
                cmd.Parameters.Add("?PageSize", MySqlDbType.Int32).Value = query.PageSize;
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        BBS.PostItem item = DataHelp.LoadPostItem(dr);
                        // TopicID is set from the query on the topic and the replies alike,
                        // because the union doesn't carry it.
                        item.TopicID = query.PostID;
                        list.Add(item);
                    }
                }
            }
            return list;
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
            // The type is forced to Club whatever the caller set. Bbs_CreateForum writes the forum
            // row on its own connection, then the club link below is written on a second
            // connection, so the two writes are separate statements.
            forum.ForumType = BBS.ForumType.Club;
            int forumID = Bbs_CreateForum(forum);
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("INSERT INTO `club_forums` (`ClubID`,`ForumID`) VALUES (?ClubID,?ForumID)", conn);
                cmd.Parameters.Add("?ClubID", MySqlDbType.Int32).Value = forum.ClubID;
                cmd.Parameters.Add("?ForumID", MySqlDbType.Int32).Value = forumID;
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            return forumID;
        }

        /// <summary>
        /// The club's forum roots and the forums under them, roots first.
        /// </summary>
        public List<Club.ClubForum> Club_GetClubForums(int clubID)
        {
            // A forum matches when it is a club root (cf.ForumID=f.ID) or sits right under one
            // (cf.ForumID=f.ParentID). The first sort key is 0 for roots and 1 for the rest, so
            // roots come first. Each group is then sorted by SortOrder, then ID.
            string sql = @"SELECT f.*, cf.`ClubID` FROM `bbs_forums` f inner join `club_forums` cf on (cf.ForumID=f.ID or cf.ForumID=f.ParentID)
 where cf.`ClubID`=?ClubID order by (f.`ID`<>cf.`ForumID`), f.`SortOrder`, f.`ID`";
            List<Club.ClubForum> list = new List<Club.ClubForum>();
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.Parameters.Add("?ClubID", MySqlDbType.Int32).Value = clubID;
                conn.Open();
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                        list.Add(DataHelp.LoadClubForum(dr));
                }
            }
            return list;
        }

        // A membership with the member's user data, as LoadClubMember reads it.
        private const string ClubMemberSelect = @"SELECT m.*, u.`Username`, u.`NickName`, u.`Email`, u.`Gender`, u.`City`, uc.`AvatarImage`
 FROM `club_members` m inner join `users` u on (u.Account=m.Account) left join `user_userconfig` uc on (uc.Account=m.Account) ";

        /// <summary>
        /// Runs a members query built on ClubMemberSelect and maps each row with
        /// DataHelp.LoadClubMember. ?ClubID and ?Account are always bound, a null account as an
        /// empty string, and any extra parameters are appended, so the sql may use any of them.
        /// </summary>
        private List<Club.ClubMember> GetClubMembers(string sql, int clubID, string account, params MySqlParameter[] parameters)
        {
            List<Club.ClubMember> list = new List<Club.ClubMember>();
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.Parameters.Add("?ClubID", MySqlDbType.Int32).Value = clubID;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = account ?? string.Empty;
                cmd.Parameters.AddRange(parameters);
                conn.Open();
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                        list.Add(DataHelp.LoadClubMember(dr));
                }
            }
            return list;
        }
        #endregion

        #region IClubProvider 成员

        public Club.ClubMember Club_GetClubMember(int clubID, string account)
        {
            // Returns the first membership of the account in the club, or null when there is none.
            List<Club.ClubMember> list = GetClubMembers(ClubMemberSelect + " where m.`ClubID`=?ClubID and m.`Account`=?Account", clubID, account);
            return list.Count > 0 ? list[0] : null;
        }

        #endregion

        #region IClubProvider 成员

        public void Club_DeleteMember(int clubID, string account)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {
                // After the delete, MemberCount is recounted from club_members instead of being
                // decremented, so it ends right even when the account wasn't a member.
                MySqlCommand cmd = new MySqlCommand(@"DELETE FROM `club_members` WHERE `ClubID`=?ClubID and `Account`=?Account;
UPDATE `clubs` SET `MemberCount`=(SELECT count(*) FROM `club_members` m where m.ClubID=?ClubID) WHERE `ClubID`=?ClubID;", conn);
                cmd.Parameters.Add("?ClubID", MySqlDbType.Int32).Value = clubID;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = account;
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        #endregion

        #region IClubProvider 成员

        public void Club_UpdateMember(Club.ClubMember member)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {
                // Changes the type, status, limits and active flag of an existing membership,
                // found by ClubID and Account. AddClubMemberParameters also binds AddDated, which
                // this text doesn't use.
                MySqlCommand cmd = new MySqlCommand(@"UPDATE `club_members` SET `MemberType`=?MemberType,`Status`=?Status,`Limits`=?Limits,`Active`=?Active
 WHERE `ClubID`=?ClubID and `Account`=?Account", conn);
                AddClubMemberParameters(cmd, member);
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Binds every membership column for both the join insert and the update. Limits takes the
        /// property spelled Limlits. An AddDated of DateTime.MinValue is stored as the current
        /// time.
        /// </summary>
        private void AddClubMemberParameters(MySqlCommand cmd, Club.ClubMember member)
        {
            cmd.Parameters.Add("?ClubID", MySqlDbType.Int32).Value = member.ClubID;
            cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = member.Account;
            cmd.Parameters.Add("?MemberType", MySqlDbType.Int32).Value = (int)member.MemberType;
            cmd.Parameters.Add("?Status", MySqlDbType.Int32).Value = member.Status;
            cmd.Parameters.Add("?Limits", MySqlDbType.VarChar).Value = member.Limlits;
            cmd.Parameters.Add("?Active", MySqlDbType.Int32).Value = member.Active;
            cmd.Parameters.Add("?AddDated", MySqlDbType.DateTime).Value = member.AddDated == DateTime.MinValue ? DateTime.Now : member.AddDated;
        }

        #endregion

        #region IClubProvider 成员

        /// <summary>
        /// Returns the club row mapped by DataHelp.LoadClubInfo, or null when the id is unknown.
        /// </summary>
        public Club.ClubInfo Club_GetInfo(int clubID)
        {
            Club.ClubInfo info = null;
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("SELECT * FROM `clubs` WHERE `ClubID`=?ClubID", conn);
                cmd.Parameters.Add("?ClubID", MySqlDbType.Int32).Value = clubID;
                conn.Open();
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    if (dr.Read())
                        info = DataHelp.LoadClubInfo(dr);
                }
            }
            return info;
        }

        #endregion

        #region IClubProvider 成员

        public List<Club.ClubMember> Club_GetUsers(int clubID)
        {
            // Lists all members of the club, higher MemberType values first and, within one type,
            // the earliest joined first.
            return GetClubMembers(ClubMemberSelect + " where m.`ClubID`=?ClubID order by m.`MemberType` desc, m.`AddDated`", clubID, null);
        }

        #endregion

        #region IClubProvider 成员

        /// <summary>
        /// Creates the club with the rights of each kind of member and returns its id: visitors
        /// view and read, members also post and reply, the club's officers also edit, delete,
        /// stick and moderate, and the owner administers.
        /// </summary>
        public int Club_Create(Club.ClubInfo info)
        {
            string sql = @"INSERT INTO `clubs` (`Type`,`Name`,`Catchword`,`Tags`,`Description`,`Theme`,`Memo`,`Locked`,`IsOpen`,`VerifyType`,`JoinCost`,
 `IsVip`,`LogoUrl`,`BannerUrl`,`Creator`,`Owner`,`Layout`,`Language`,`City`,`Created`) VALUES (?Type,?Name,?Catchword,?Tags,?Description,?Theme,
 ?Memo,?Locked,?IsOpen,?VerifyType,?JoinCost,?IsVip,?LogoUrl,?BannerUrl,?Creator,?Owner,?Layout,?Language,?City,?Created);
SELECT LAST_INSERT_ID();";
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                AddClubParameters(cmd, info);
                cmd.Parameters.Add("?Creator", MySqlDbType.VarChar).Value = info.Creator ?? string.Empty;
                cmd.Parameters.Add("?Created", MySqlDbType.DateTime).Value = info.Created == DateTime.MinValue ? DateTime.Now : info.Created;
                conn.Open();
                // As with forums, the insert yields no result set, so ExecuteScalar reads the new
                // id from SELECT LAST_INSERT_ID().
                int clubID = Convert.ToInt32(cmd.ExecuteScalar());
                // Each mask builds on the one before, so every rank has all the rights of the
                // ranks below it. Read is View|Read. Member adds Post and Reply. Officer adds
                // Edit, Delete, Sticky, Announcement and Moderate. The owner mask adds Administer.
                long read = (long)(Permission.View | Permission.Read);
                long member = read | (long)(Permission.Post | Permission.Reply);
                long officer = member | (long)(Permission.Edit | Permission.Delete | Permission.Sticky | Permission.Announcement | Permission.Moderate);
                // The same command is reused, so the club parameters from the insert stay bound.
                // Of the five rows, Distinguished gets the plain member mask and Portreeve the
                // officer mask.
                cmd.CommandText = @"INSERT INTO `club_permissions` (`ClubID`,`MemberType`,`AllowMask`) VALUES
 (?ClubID,?Noclubmember,?ReadMask),(?ClubID,?Member,?MemberMask),(?ClubID,?Distinguished,?MemberMask),(?ClubID,?Portreeve,?OfficerMask),
 (?ClubID,?OwnerType,?OwnerMask)";
                cmd.Parameters.Add("?ClubID", MySqlDbType.Int32).Value = clubID;
                cmd.Parameters.Add("?Noclubmember", MySqlDbType.Int32).Value = (int)Club.ClubMemberType.Noclubmember;
                cmd.Parameters.Add("?Member", MySqlDbType.Int32).Value = (int)Club.ClubMemberType.Member;
                cmd.Parameters.Add("?Distinguished", MySqlDbType.Int32).Value = (int)Club.ClubMemberType.Distinguished;
                cmd.Parameters.Add("?Portreeve", MySqlDbType.Int32).Value = (int)Club.ClubMemberType.Portreeve;
                cmd.Parameters.Add("?OwnerType", MySqlDbType.Int32).Value = (int)Club.ClubMemberType.Owner;
                cmd.Parameters.Add("?ReadMask", MySqlDbType.Int64).Value = read;
                cmd.Parameters.Add("?MemberMask", MySqlDbType.Int64).Value = member;
                cmd.Parameters.Add("?OfficerMask", MySqlDbType.Int64).Value = officer;
                cmd.Parameters.Add("?OwnerMask", MySqlDbType.Int64).Value = officer | (long)Permission.Administer;
                cmd.ExecuteNonQuery();
                return clubID;
            }
        }

        /// <summary>
        /// Binds the club columns shared by Club_Create and Club_Update. Creator, Created and
        /// ClubID are added by each caller. Tags are joined into one string by Utils.TagsToString,
        /// and booleans go in as 1 or 0.
        /// </summary>
        private void AddClubParameters(MySqlCommand cmd, Club.ClubInfo info)
        {
            cmd.Parameters.Add("?Type", MySqlDbType.Int32).Value = (int)info.Type;
            cmd.Parameters.Add("?Name", MySqlDbType.VarChar).Value = info.Name;
            cmd.Parameters.Add("?Catchword", MySqlDbType.VarChar).Value = info.Catchword;
            cmd.Parameters.Add("?Tags", MySqlDbType.VarChar).Value = Utils.TagsToString(info.Tags);
            cmd.Parameters.Add("?Description", MySqlDbType.VarChar).Value = info.Description;
            cmd.Parameters.Add("?Theme", MySqlDbType.VarChar).Value = info.Theme;
            cmd.Parameters.Add("?Memo", MySqlDbType.Text).Value = info.Memo;
            cmd.Parameters.Add("?Locked", MySqlDbType.Int16).Value = info.Locked ? 1 : 0;
            cmd.Parameters.Add("?IsOpen", MySqlDbType.Int16).Value = info.IsOpen ? 1 : 0;
            cmd.Parameters.Add("?VerifyType", MySqlDbType.Int32).Value = (int)info.VerifyType;
            cmd.Parameters.Add("?JoinCost", MySqlDbType.Double).Value = info.JoinCost;
            cmd.Parameters.Add("?IsVip", MySqlDbType.Int16).Value = info.IsVip ? 1 : 0;
            cmd.Parameters.Add("?LogoUrl", MySqlDbType.VarChar).Value = info.LogoUrl;
            cmd.Parameters.Add("?BannerUrl", MySqlDbType.VarChar).Value = info.BannerUrl;
            cmd.Parameters.Add("?Owner", MySqlDbType.VarChar).Value = info.Owner;
            // Layout is read through ConfigBase and converted with an explicit cast to byte[] for
            // the blob column. A null layout is stored as null.
            cmd.Parameters.Add("?Layout", MySqlDbType.Blob).Value = ((ConfigBase)info).Layout == null ? null : (byte[])((ConfigBase)info).Layout;
            cmd.Parameters.Add("?Language", MySqlDbType.VarChar).Value = info.Language;
            cmd.Parameters.Add("?City", MySqlDbType.VarChar).Value = info.City;
        }

        /// <summary>
        /// Adds the member (a member already there is left as it is) and returns the rows added.
        /// </summary>
        public int Club_Join(Club.ClubMember user)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {
                // INSERT IGNORE skips a row whose key is already present, so rows is 1 for a new
                // member and 0 for one already there.
                MySqlCommand cmd = new MySqlCommand(@"INSERT IGNORE INTO `club_members` (`ClubID`,`Account`,`MemberType`,`Status`,`Limits`,`Active`,`AddDated`)
 VALUES (?ClubID,?Account,?MemberType,?Status,?Limits,?Active,?AddDated)", conn);
                AddClubMemberParameters(cmd, user);
                conn.Open();
                int rows = cmd.ExecuteNonQuery();
                // MemberCount is recounted whether or not a row was added.
                cmd.CommandText = "UPDATE `clubs` SET `MemberCount`=(SELECT count(*) FROM `club_members` m where m.ClubID=?ClubID) WHERE `ClubID`=?ClubID";
                cmd.ExecuteNonQuery();
                return rows;
            }
        }

        public void Club_Update(Club.ClubInfo info)
        {
            // Writes every column bound by AddClubParameters. Creator and Created aren't in the
            // text, so they keep their first stored values.
            string sql = @"UPDATE `clubs` SET `Type`=?Type,`Name`=?Name,`Catchword`=?Catchword,`Tags`=?Tags,`Description`=?Description,`Theme`=?Theme,
 `Memo`=?Memo,`Locked`=?Locked,`IsOpen`=?IsOpen,`VerifyType`=?VerifyType,`JoinCost`=?JoinCost,`IsVip`=?IsVip,`LogoUrl`=?LogoUrl,
 `BannerUrl`=?BannerUrl,`Owner`=?Owner,`Layout`=?Layout,`Language`=?Language,`City`=?City WHERE `ClubID`=?ClubID";
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                AddClubParameters(cmd, info);
                cmd.Parameters.Add("?ClubID", MySqlDbType.Int32).Value = info.ClubID;
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        #endregion

        #region IClubProvider 成员

        /// <summary>
        /// Returns the club's permission rows ordered by MemberType. Club_Create writes five of
        /// them, and Club_UpdatePermission can add more.
        /// </summary>
        public List<ClubPermission> Club_GetPermissions(int clubID)
        {
            List<ClubPermission> list = new List<ClubPermission>();
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("SELECT * FROM `club_permissions` WHERE `ClubID`=?ClubID order by `MemberType`", conn);
                cmd.Parameters.Add("?ClubID", MySqlDbType.Int32).Value = clubID;
                conn.Open();
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                        list.Add(DataHelp.LoadClubPermission(dr));
                }
            }
            return list;
        }

        public void Club_UpdatePermission(ClubPermission p)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {
                // Inserts the mask for this club and member type. When the insert hits a duplicate
                // key, only AllowMask of the existing row is replaced.
                MySqlCommand cmd = new MySqlCommand(@"INSERT INTO `club_permissions` (`ClubID`,`MemberType`,`AllowMask`) VALUES (?ClubID,?MemberType,?AllowMask)
 ON DUPLICATE KEY UPDATE `AllowMask`=VALUES(`AllowMask`)", conn);
                cmd.Parameters.Add("?ClubID", MySqlDbType.Int32).Value = p.ClubID;
                cmd.Parameters.Add("?MemberType", MySqlDbType.Int32).Value = (int)p.MemberType;
                cmd.Parameters.Add("?AllowMask", MySqlDbType.Int64).Value = (long)p.AllowMask;
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns each membership of the account with its club's name and description, latest
        /// joined first. Memberships whose club has no row in clubs are dropped by the inner join.
        /// </summary>
        public List<Club.ClubJoined> Club_GetClubsByJoined(string account)
        {
            List<Club.ClubJoined> list = new List<Club.ClubJoined>();
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(@"SELECT m.`Account`,m.`AddDated`,m.`ClubID`,m.`Status`,m.`MemberType`,c.`Name`,c.`Description`
 FROM `club_members` m inner join `clubs` c on (c.ClubID=m.ClubID) where m.`Account`=?Account order by m.`AddDated` desc", conn);
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = account;
                conn.Open();
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                        list.Add(DataHelp.LoadClubJoined(dr));
                }
            }
            return list;
        }

        // An application or invitation with the club's name and the member's nickname.
        private List<Club.ApplyJoin> GetApplys(string where, int clubID, string account, params MySqlParameter[] parameters)
        {
            List<Club.ApplyJoin> list = new List<Club.ApplyJoin>();
            using (MySqlConnection conn = GetMySqlConnection())
            {
                // The caller's where text is spliced in before the fixed order by ApplyDated
                // descending. Applications whose club or account has no row are dropped by the
                // inner joins.
                MySqlCommand cmd = new MySqlCommand(@"SELECT a.*, c.`Name` as ClubName, u.`NickName` FROM `club_applys` a
 inner join `clubs` c on (c.ClubID=a.ClubID) inner join `users` u on (u.Account=a.Account) " + where + " order by a.`ApplyDated` desc", conn);
                cmd.Parameters.Add("?ClubID", MySqlDbType.Int32).Value = clubID;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = account ?? string.Empty;
                cmd.Parameters.AddRange(parameters);
                conn.Open();
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                        list.Add(DataHelp.LoadApplyJoin(dr));
                }
            }
            return list;
        }

        /// <summary>
        /// A club of -1 means every club, an account of "*" every member.
        /// </summary>
        public List<Club.ApplyJoin> Club_GetApplys(int clubID, string account)
        {
            // The ?ClubID=-1 and ?Account='*' tests compare the bound values themselves, so one
            // text serves both the filtered and the unfiltered case. (-1, "*") lists every
            // application.
            return GetApplys(" where (?ClubID=-1 or a.`ClubID`=?ClubID) and (?Account='*' or a.`Account`=?Account) ", clubID, account);
        }

        public void Club_DeleteApply(int clubID, string account)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("DELETE FROM `club_applys` WHERE `ClubID`=?ClubID and `Account`=?Account", conn);
                cmd.Parameters.Add("?ClubID", MySqlDbType.Int32).Value = clubID;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = account;
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Saves the application or invitation; a later one for the same club and member replaces it.
        /// </summary>
        public void Club_SendApply(Club.ApplyJoin apply)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {
                // REPLACE removes an existing row with the same key and inserts the new one, so
                // columns not listed here take their defaults rather than keeping old values. An
                // ApplyDated of MinValue becomes the current time. JoinDated is stored as given.
                MySqlCommand cmd = new MySqlCommand(@"REPLACE INTO `club_applys` (`ClubID`,`Account`,`FromAccount`,`Description`,`JoinMode`,`Status`,`ApplyDated`,`JoinDated`)
 VALUES (?ClubID,?Account,?FromAccount,?Description,?JoinMode,?Status,?ApplyDated,?JoinDated)", conn);
                cmd.Parameters.Add("?ClubID", MySqlDbType.Int32).Value = apply.ClubID;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = apply.Account;
                cmd.Parameters.Add("?FromAccount", MySqlDbType.VarChar).Value = apply.FromAccount;
                cmd.Parameters.Add("?Description", MySqlDbType.VarChar).Value = apply.Description ?? string.Empty;
                cmd.Parameters.Add("?JoinMode", MySqlDbType.Int32).Value = (int)apply.JoinMode;
                cmd.Parameters.Add("?Status", MySqlDbType.Int32).Value = (int)apply.Status;
                cmd.Parameters.Add("?ApplyDated", MySqlDbType.DateTime).Value = apply.ApplyDated == DateTime.MinValue ? DateTime.Now : apply.ApplyDated;
                cmd.Parameters.Add("?JoinDated", MySqlDbType.DateTime).Value = apply.JoinDated;
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The invitations sent to the account (to one club when clubID is above 0), the accepted
        /// ones when isJoined, else the open ones.
        /// </summary>
        public List<Club.ApplyJoin> Club_GetMyInvitation(int clubID, string account, bool isJoined)
        {
            // Any clubID below 1 lists invitations to all clubs. The extra parameters fix JoinMode
            // to Invitation and Status to Joined or Applying.
            return GetApplys(" where (?ClubID<1 or a.`ClubID`=?ClubID) and a.`Account`=?Account and a.`JoinMode`=?JoinMode and a.`Status`=?Status ",
                clubID, account, new MySqlParameter("?JoinMode", (int)Club.JoinMode.Invitation),
                new MySqlParameter("?Status", (int)(isJoined ? Club.ClubApplyStatus.Joined : Club.ClubApplyStatus.Applying)));
        }



        #endregion

        #region IClubProvider 成员


        /// <summary>
        /// One page of a club's members of a kind (all for All) whose account or nickname holds
        /// the keyword, officers first; query.TotalRecords gets the number of all.
        /// </summary>
        public List<Club.ClubMember> Club_SearchMembers(Club.ClubMemberQuery query)
        {
            StringBuilder where = new StringBuilder(" where m.`ClubID`=?ClubID ");
            // ClubMembersPart's "newest members" (type 9999) is no member type: no filter either.
            if (query.MemberType != Club.ClubMemberType.All && Enum.IsDefined(typeof(Club.ClubMemberType), query.MemberType))
                where.Append(" and m.`MemberType`=?MemberType ");
            // The keyword is bound as ?Account and matched anywhere in the account or the
            // nickname. GetClubMembers binds the same keyword under that name for the page query.
            if (!string.IsNullOrEmpty(query.KeyWord))
                where.Append(" and (m.`Account` like CONCAT('%',?Account,'%') or u.`NickName` like CONCAT('%',?Account,'%')) ");
            using (MySqlConnection conn = GetMySqlConnection())
            {
                // The count runs on its own connection, before the page query. Its inner join on
                // users is the same as in ClubMemberSelect, so both count the same members.
                MySqlCommand cmd = new MySqlCommand("SELECT count(*) FROM `club_members` m inner join `users` u on (u.Account=m.Account) " + where, conn);
                cmd.Parameters.Add("?ClubID", MySqlDbType.Int32).Value = query.ClubID;
                // A null keyword is bound as empty; the where text then has no keyword condition
                // to use it.
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = query.KeyWord ?? string.Empty;
                cmd.Parameters.Add("?MemberType", MySqlDbType.Int32).Value = (int)query.MemberType;
                conn.Open();
                query.TotalRecords = Convert.ToInt32(cmd.ExecuteScalar());
            }
            // The page query reuses the where text, with MemberType, Offset and PageSize passed as
            // extra parameters. Offset follows the one-based rule: PageSize 10 and PageIndex 2
            // give 10.
            return GetClubMembers(string.Format("{0} {1} order by m.`MemberType` desc, m.`AddDated` limit ?Offset,?PageSize", ClubMemberSelect, where),
                query.ClubID, query.KeyWord, new MySqlParameter("?MemberType", (int)query.MemberType),
                new MySqlParameter("?Offset", query.PageSize * (query.PageIndex - 1)), new MySqlParameter("?PageSize", query.PageSize));
        }

        #endregion

        #endregion

        #region activity

        #region IClubActivtity 成员

        /// <summary>
        /// Inserts an activity without returning its id. Null text fields are stored as empty
        /// strings, and ActionTime and ApplyTime as given. A DateCreated of DateTime.MinValue is
        /// stored as the current time.
        /// </summary>
        public void Club_Activtiy_Create(Club.Activity a)
        {
            string sql = @"INSERT INTO `club_activities` (`ClubID`,`Account`,`Title`,`Place`,`Location`,`Contact`,`Charge`,`Content`,`Image`,`PlanAmount`,
 `Status`,`SortOrder`,`ActionTime`,`ApplyTime`,`DateCreated`) VALUES (?ClubID,?Account,?Title,?Place,?Location,?Contact,?Charge,?Content,?Image,
 ?PlanAmount,?Status,?SortOrder,?ActionTime,?ApplyTime,?DateCreated)";
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.Parameters.Add("?ClubID", MySqlDbType.Int32).Value = a.ClubID;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = a.Account;
                cmd.Parameters.Add("?Title", MySqlDbType.VarChar).Value = a.Title ?? string.Empty;
                cmd.Parameters.Add("?Place", MySqlDbType.VarChar).Value = a.Place ?? string.Empty;
                cmd.Parameters.Add("?Location", MySqlDbType.VarChar).Value = a.Location ?? string.Empty;
                cmd.Parameters.Add("?Contact", MySqlDbType.VarChar).Value = a.Contact ?? string.Empty;
                cmd.Parameters.Add("?Charge", MySqlDbType.VarChar).Value = a.Charge ?? string.Empty;
                cmd.Parameters.Add("?Content", MySqlDbType.Text).Value = a.Content ?? string.Empty;
                cmd.Parameters.Add("?Image", MySqlDbType.VarChar).Value = a.Image ?? string.Empty;
                cmd.Parameters.Add("?PlanAmount", MySqlDbType.Int32).Value = a.PlanAmount;
                cmd.Parameters.Add("?Status", MySqlDbType.Int32).Value = (int)a.Status;
                cmd.Parameters.Add("?SortOrder", MySqlDbType.Int32).Value = a.SortOrder;
                cmd.Parameters.Add("?ActionTime", MySqlDbType.DateTime).Value = a.ActionTime;
                cmd.Parameters.Add("?ApplyTime", MySqlDbType.DateTime).Value = a.ApplyTime;
                cmd.Parameters.Add("?DateCreated", MySqlDbType.DateTime).Value = a.DateCreated == DateTime.MinValue ? DateTime.Now : a.DateCreated;
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        // An activity with its organiser's nickname, as LoadActivity reads it.
        private const string ActivitySelect = @"SELECT a.*, IFNULL(u.`NickName`,a.`Account`) as NickName FROM `club_activities` a
 left join `users` u on (u.Account=a.Account) ";

        #endregion

        #region IClubActivtity 成员

        /// <summary>
        /// The club's activity, or null; with detail also its members and comments.
        /// </summary>
        public Club.Activity Club_Activtiy_Get(int clubID, int id, bool detail)
        {
            Club.Activity a = null;
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(ActivitySelect + " where a.`ClubID`=?ClubID and a.`ID`=?ID", conn);
                cmd.Parameters.Add("?ClubID", MySqlDbType.Int32).Value = clubID;
                cmd.Parameters.Add("?ID", MySqlDbType.Int32).Value = id;
                conn.Open();
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    if (dr.Read())
                        a = DataHelp.LoadActivity(dr);
                }
                // Without detail, or for an unknown id, Members and Comments stay as LoadActivity
                // left them.
                if (a == null || !detail)
                    return a;
                a.Members = new List<Club.ActivityMember>();
                // Members and comments are filtered by ?ID alone. The club check was already made
                // by the first query, which gave null for an activity of another club.
                cmd.CommandText = @"SELECT m.*, IFNULL(u.`NickName`,m.`Account`) as NickName, IFNULL(uc.`AvatarImage`,'') as AvatarImage
 FROM `club_activity_members` m left join `users` u on (u.Account=m.Account) left join `user_userconfig` uc on (uc.Account=m.Account)
 where m.`ActivityID`=?ID order by m.`DateAdded`";
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                        a.Members.Add(DataHelp.LoadActivityMember(dr));
                }
                a.Comments = new List<Club.ActivityComment>();
                cmd.CommandText = "SELECT * FROM `club_activity_comments` where `ActivityID`=?ID order by `ID`";
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        Club.ActivityComment c = new Club.ActivityComment();
                        // Comments are read by direct casts, so each of these columns needs a
                        // value: a NULL would throw InvalidCastException.
                        c.ID = (int)dr["ID"];
                        c.ActivityID = (int)dr["ActivityID"];
                        c.Account = (string)dr["Account"];
                        c.Title = (string)dr["Title"];
                        c.Content = (string)dr["Content"];
                        c.DateAdded = (DateTime)dr["DateAdded"];
                        a.Comments.Add(c);
                    }
                }
            }
            return a;
        }

        public void Club_Activtiy_Delete(int clubID, int id)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {
                // Members and comments are deleted first because they are found by joining to the
                // activity row together with the club check. Once the activity row is gone, these
                // statements can no longer reach them.
                MySqlCommand cmd = new MySqlCommand(@"DELETE m FROM `club_activity_members` m inner join `club_activities` a on (a.ID=m.ActivityID) where a.`ClubID`=?ClubID and a.`ID`=?ID;
DELETE c FROM `club_activity_comments` c inner join `club_activities` a on (a.ID=c.ActivityID) where a.`ClubID`=?ClubID and a.`ID`=?ID;
DELETE FROM `club_activities` WHERE `ClubID`=?ClubID and `ID`=?ID;", conn);
                cmd.Parameters.Add("?ClubID", MySqlDbType.Int32).Value = clubID;
                cmd.Parameters.Add("?ID", MySqlDbType.Int32).Value = id;
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// One page of activities of a club (ClubID above 0) by title, place, location and the
        /// organiser, newest first; query.TotalRecords gets the number of all.
        /// </summary>
        public List<Club.Activity> Club_SearchActivtiy(Club.ActivtiyQuery query)
        {
            // Title, Place and Location match anywhere in their column, and Account must match
            // exactly. A Status of NotSet means any status.
            StringBuilder where = new StringBuilder(" where 1=1 ");
            if (query.ClubID > 0)
                where.Append(" and a.`ClubID`=?ClubID ");
            if (query.Status != Club.ActivityStatus.NotSet)
                where.Append(" and a.`Status`=?Status ");
            if (!string.IsNullOrEmpty(query.Title))
                where.Append(" and a.`Title` like CONCAT('%',?Title,'%') ");
            if (!string.IsNullOrEmpty(query.Place))
                where.Append(" and a.`Place` like CONCAT('%',?Place,'%') ");
            if (!string.IsNullOrEmpty(query.Location))
                where.Append(" and a.`Location` like CONCAT('%',?Location,'%') ");
            if (!string.IsNullOrEmpty(query.Account))
                where.Append(" and a.`Account`=?Account ");
            List<Club.Activity> list = new List<Club.Activity>();
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("SELECT count(*) FROM `club_activities` a " + where, conn);
                cmd.Parameters.Add("?ClubID", MySqlDbType.Int32).Value = query.ClubID;
                cmd.Parameters.Add("?Status", MySqlDbType.Int32).Value = (int)query.Status;
                cmd.Parameters.Add("?Title", MySqlDbType.VarChar).Value = query.Title;
                cmd.Parameters.Add("?Place", MySqlDbType.VarChar).Value = query.Place;
                cmd.Parameters.Add("?Location", MySqlDbType.VarChar).Value = query.Location;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = query.Account;
                conn.Open();
                query.TotalRecords = Convert.ToInt32(cmd.ExecuteScalar());
                // ActivitySelect already ends in its join, so the where text follows it directly.
                // The order is DateCreated descending unless Ascending is asked for, and the
                // offset works as in the other paged searches.
                cmd.CommandText = string.Format("{0} {1} order by a.`DateCreated` {2} limit ?Offset,?PageSize", ActivitySelect, where,
                    query.Order == SortOrder.Ascending ? "asc" : "desc");
                cmd.Parameters.Add("?Offset", MySqlDbType.Int32).Value = query.PageSize * (query.PageIndex - 1);
                cmd.Parameters.Add("?PageSize", MySqlDbType.Int32).Value = query.PageSize;
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                        list.Add(DataHelp.LoadActivity(dr));
                }
            }
            return list;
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
            using (MySqlConnection conn = GetMySqlConnection())
            {
                // A comment is removed only when both its id and its activity match.
                MySqlCommand cmd = new MySqlCommand("DELETE FROM `club_activity_comments` WHERE `ActivityID`=?ActivityID and `ID`=?ID", conn);
                cmd.Parameters.Add("?ActivityID", MySqlDbType.Int32).Value = activityID;
                cmd.Parameters.Add("?ID", MySqlDbType.Int32).Value = commentID;
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        #endregion

        #region IClubActivtity 成员

        public void Club_Activity_AddComments(Club.ActivityComment comment)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {
                // A DateAdded left at DateTime.MinValue is stored as the current time. A null
                // Title or Content becomes an empty string.
                MySqlCommand cmd = new MySqlCommand(@"INSERT INTO `club_activity_comments` (`ActivityID`,`Account`,`Title`,`Content`,`DateAdded`)
 VALUES (?ActivityID,?Account,?Title,?Content,?DateAdded)", conn);
                cmd.Parameters.Add("?ActivityID", MySqlDbType.Int32).Value = comment.ActivityID;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = comment.Account;
                cmd.Parameters.Add("?Title", MySqlDbType.VarChar).Value = comment.Title ?? string.Empty;
                cmd.Parameters.Add("?Content", MySqlDbType.Text).Value = comment.Content ?? string.Empty;
                cmd.Parameters.Add("?DateAdded", MySqlDbType.DateTime).Value = comment.DateAdded == DateTime.MinValue ? DateTime.Now : comment.DateAdded;
                conn.Open();
                cmd.ExecuteNonQuery();
            }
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

        /// <summary>
        /// Signs the account up for the activity with its own name and phone.
        /// </summary>
        public void Club_Activity_Apply(int activityID, string account)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {
                // The sign-up row is copied from users: NickName as TrueName, IDNumber and Phone
                // with NULL turned into empty, Status 0 and the current time. An account missing
                // from users inserts nothing, and INSERT IGNORE leaves an existing sign-up
                // unchanged.
                MySqlCommand cmd = new MySqlCommand(@"INSERT IGNORE INTO `club_activity_members` (`ActivityID`,`Account`,`TrueName`,`IDNumber`,`Phone`,`Status`,`DateAdded`)
 SELECT ?ActivityID, u.`Account`, u.`NickName`, IFNULL(u.`IDNumber`,''), IFNULL(u.`Phone`,''), 0, now() FROM `users` u where u.`Account`=?Account", conn);
                cmd.Parameters.Add("?ActivityID", MySqlDbType.Int32).Value = activityID;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = account;
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        #endregion

        #region IClubActivtity 成员

        /// <summary>
        /// Adds the member to the activity, or updates its details and status.
        /// </summary>
        public void Club_Activity_Join(Club.ActivityMember m)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {
                // On a duplicate key, the details and Status are overwritten but DateAdded keeps
                // its first value.
                MySqlCommand cmd = new MySqlCommand(@"INSERT INTO `club_activity_members` (`ActivityID`,`Account`,`TrueName`,`IDNumber`,`Phone`,`Status`,`DateAdded`)
 VALUES (?ActivityID,?Account,?TrueName,?IDNumber,?Phone,?Status,?DateAdded)
 ON DUPLICATE KEY UPDATE `TrueName`=VALUES(`TrueName`),`IDNumber`=VALUES(`IDNumber`),`Phone`=VALUES(`Phone`),`Status`=VALUES(`Status`)", conn);
                cmd.Parameters.Add("?ActivityID", MySqlDbType.Int32).Value = m.ActivityID;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = m.Account;
                cmd.Parameters.Add("?TrueName", MySqlDbType.VarChar).Value = m.TrueName ?? string.Empty;
                cmd.Parameters.Add("?IDNumber", MySqlDbType.VarChar).Value = m.IDNumber ?? string.Empty;
                cmd.Parameters.Add("?Phone", MySqlDbType.VarChar).Value = m.Phone ?? string.Empty;
                cmd.Parameters.Add("?Status", MySqlDbType.Int32).Value = (int)m.Status;
                cmd.Parameters.Add("?DateAdded", MySqlDbType.DateTime).Value = m.DateAdded == DateTime.MinValue ? DateTime.Now : m.DateAdded;
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        #endregion

        #region IClubActivtity 成员

        public void Club_Activity_DeleteMember(int activityID, string account)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {
                // Removes one account's sign-up for one activity. Matching no row is no error.
                MySqlCommand cmd = new MySqlCommand("DELETE FROM `club_activity_members` WHERE `ActivityID`=?ActivityID and `Account`=?Account", conn);
                cmd.Parameters.Add("?ActivityID", MySqlDbType.Int32).Value = activityID;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = account;
                conn.Open();
                cmd.ExecuteNonQuery();
            }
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
                // ExecuteScalar gives null when no row matches, and the as cast also turns a
                // DBNull Account into null.
                return cmd.ExecuteScalar() as string;
            }
        }

        /// <summary>
        /// Returns every outside-id binding of the account, mapped by DataHelp.LoadAccountExt, in
        /// no set order.
        /// </summary>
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
                // ON DUPLICATE KEY UPDATE overwrites only Account, so a clashing row keeps its Ext
                // and Type.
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

        /// <summary>
        /// Removes the account's bindings of one type. Ext_Delete(string) instead removes one
        /// outside id under every type.
        /// </summary>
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

        /// <summary>
        /// Deletes every binding of the outside id, of any type and any account.
        /// </summary>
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
                // When the id is bound under more than one type, limit 0,1 returns one of them, in
                // no set order.
                MySqlCommand cmd = new MySqlCommand("SELECT `Account` FROM `tbl_accountext` WHERE `Ext`=?Ext limit 0,1", conn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.Add("?Ext", MySqlDbType.VarChar).Value = ext;
                conn.Open();
                return cmd.ExecuteScalar() as string;
            }
        }

        #endregion

        #region  comment

        /// <summary>
        /// Prefix of the parameter names passed to the Comment_Create and Comment_Delete
        /// procedures. The text queries write ? directly.
        /// </summary>
        private const string _ParamPrefix = "?";

        /// <summary>
        /// Returns the comment with this id, or null.
        /// </summary>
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

        /// <summary>
        /// Rewrites every comment column except DateAdded, by ID. The string parameter sizes are
        /// the same as those passed to Comment_Create.
        /// </summary>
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
        /// Creates the comment through the Comment_Create procedure. Returns the first column of
        /// the first row the procedure yields, unboxed to int, so a null scalar makes the cast
        /// throw. ID is also declared as an output parameter.
        /// </summary>
        public int Comment_Create(Spaces.Comment cmt)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("Comment_Create", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(_ParamPrefix + "ID", MySqlDbType.Int32, 4).Direction = ParameterDirection.Output;
                cmd.Parameters.Add(_ParamPrefix + "EntityID", MySqlDbType.Int32, 4).Value = cmt.EntityID;
                cmd.Parameters.Add(_ParamPrefix + "IdentityType", MySqlDbType.Int32, 4).Value = cmt.IdentityType;
                cmd.Parameters.Add(_ParamPrefix + "CommentType", MySqlDbType.Int32, 4).Value = cmt.CommentType;
                cmd.Parameters.Add(_ParamPrefix + "Owner", MySqlDbType.VarChar, 50).Value = cmt.Owner;
                cmd.Parameters.Add(_ParamPrefix + "AuthorAccount", MySqlDbType.VarChar, 50).Value = cmt.AuthorAccount;
                cmd.Parameters.Add(_ParamPrefix + "Title", MySqlDbType.VarChar, 255).Value = cmt.Title;
                cmd.Parameters.Add(_ParamPrefix + "Content", MySqlDbType.Text).Value = cmt.Content;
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
        /// Returns one page of comments matching the query and sets query.TotalRecords. The filter
        /// text from GetSearchCommentsSQL feeds both the count and the page. Parameters are bound
        /// once and serve both queries on the same command.
        /// </summary>
        public List<Spaces.Comment> Comment_Search(CommentQuery query)
        {
            string cond = GetSearchCommentsSQL(query); 
            string countStr = string.Format("SELECT count(c.ID) {0}",  cond);
            // Offset and size are formatted as ints: PageIndex 2 with PageSize 15 gives limit
            // 15,15. The filter text ends with the order clause, so the limit follows it.
            string pageStr = string.Format("SELECT c.* {0} limit {1},{2} ", cond,(query.PageIndex-1)*query.PageSize,query.PageSize);
            List<Spaces.Comment> comments = new List<Spaces.Comment>();
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(countStr, conn);
                cmd.CommandType = CommandType.Text;
                AddSearchCommentsParameters(cmd, query);
                conn.Open();
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        query.TotalRecords = Convert.ToInt32(dr[0]);
                    }
                    // With no match, the page query is skipped and the empty list returns from
                    // inside the reader's using block, which closes the reader.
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
        /// Builds the FROM, WHERE and ORDER BY text for comment searches and deletes. Owner,
        /// AuthorAccount, Author, Title and IpAddress go in as parameters; dates and enum values
        /// are formatted into the text. CommentStatus is always filtered, so each search covers one
        /// status.
        /// </summary>
        private string GetSearchCommentsSQL(CommentQuery query)
        {
            StringBuilder cond = new StringBuilder();
            cond.Append(" FROM `tbl_comments` c  WHERE 1=1 ");
            if (query.SearchDateCreated)
            {
                // Both bounds are exclusive, formatted with the invariant culture in MySQL
                // datetime form. A comment added exactly at StartDateCreated is not found.
                cond.AppendFormat(CultureInfo.InvariantCulture, " and  c.`DateAdded`>'{0:yyyy-MM-dd HH:mm:ss}' and c.`DateAdded`<'{1:yyyy-MM-dd HH:mm:ss}' ", query.StartDateCreated, query.EndDateCreated);
            }
            if (!string.IsNullOrEmpty(query.Owner))
            {
                cond.Append(" and c.`Owner`= ?Owner ");
            }
            if (query.EntityID > 0)
            {
                cond.AppendFormat(" and c.`EntityID`= '{0}' ", query.EntityID);
            }
            cond.AppendFormat(" and c.CommentStatus={0} ",(int)query.CommentStatus);
            if (!string.IsNullOrEmpty(query.AuthorAccount))
            {
                cond.Append(" and c.`AuthorAccount`= ?AuthorAccount ");
            }
            if (!string.IsNullOrEmpty(query.Author))
            {
                // Author and IpAddress match as prefixes, Title anywhere in the column.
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
            // Any order other than Ascending sorts descending.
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
        /// Binds a parameter for each text filter under the same emptiness tests
        /// GetSearchCommentsSQL uses to add its condition, which keeps the text and the parameters
        /// in step.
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
        /// Deletes one comment by id through the Comment_Delete procedure.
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
            // MySQL won't delete from a table that a subquery in the same statement reads
            // directly. Wrapping the inner select in derived table t gathers its ids first. No
            // limit is applied, so every match on every page is deleted.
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
        /// Runs the given SQL text as it is and maps each row with Video.DataHelp.LoadVideo. The
        /// text has to select the columns that loader reads.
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
        /// Works like GetVideosBySql but returns only the first row's video, or null when the query
        /// returns no row.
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
