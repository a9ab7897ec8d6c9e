/*
 * Runs the MySQL searches and paged listings for photos, files, tags, blog posts and users, and
 * also lists and updates user groups and records ratings. Each public method opens its own
 * connection from GetMySqlConnection, runs either a stored procedure or SQL text built with
 * StringBuilder, and turns each row into an object through a DataHelp loader. The text-based
 * searches first run a count query that sets TotalRecords on the query object, then reuse the same
 * command and its bound parameters for a LIMIT page query over the same tail. GetSearchFilesSQL
 * and GetSearchWeblogsSQL build that shared tail, so their parameter names and the ?TagName
 * numbering must match what SearchFiles and SearchWeblogs bind. Spaces_Rating also evicts the
 * rated blog post from the blog entity cache.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Data.Common;
using System.Text;

namespace Spaces.Data
{
    public partial class MySqlDataProvider
    {
        #region IWebsiteProvider Members

        /// <summary>
        /// Passes the photo procedure and the photo loader to GetPageByTag; the procedure's output
        /// count ends up in pq.TotalRecords.
        /// </summary>
        public List<Photo> GetPhotoPageByTag(PageQuery pq)
        {
            return GetPageByTag("Photo_GetPageByTag", pq, DataHelp.LoadPhoto);
        }

        /// <summary>
        /// Same path as GetPhotoPageByTag, with the file procedure and DataHelp.LoadUserFile.
        /// </summary>
        public List<UserFile> GetFilePageByTag(PageQuery pq)
        {
            return GetPageByTag("NetDisk_GetPageByTag", pq, DataHelp.LoadUserFile);
        }

        /// <summary>
        /// One page of the items carrying pq.Tag (of pq.Account when given), through the procedure named;
        /// sets pq.TotalRecords.
        /// </summary>
        private List<T> GetPageByTag<T>(string procedure, PageQuery pq, Func<IDataReader, T> load)
        {
            // The element type comes from the load delegate, so one method serves each procedure
            // that returns rows in the first result set and a count in ?Count.
            List<T> list = new List<T>();
            using (MySqlConnection conn = GetMySqlConnection())
            {
                // The command text is the procedure name. CommandType.StoredProcedure makes the
                // connector call it and match the ?-named parameters by name.
                MySqlCommand cmd = new MySqlCommand(procedure, conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?PageIndex", MySqlDbType.Int32).Value = pq.PageIndex;
                cmd.Parameters.Add("?PageSize", MySqlDbType.Int32).Value = pq.PageSize;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar, 50).Value = pq.Account;
                cmd.Parameters.Add("?Tag", MySqlDbType.VarChar, 100).Value = pq.Tag;
                // ?Count is output-only. The procedure fills it, and it is read only after the
                // reader below has been disposed.
                cmd.Parameters.Add("?Count", MySqlDbType.Int32).Direction = ParameterDirection.Output;
                conn.Open();
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    // Each row of the first result set becomes one item through the loader passed
                    // in.
                    while (reader.Read())
                    {
                        list.Add(load(reader));
                    }
                    // NextResult advances past the rows already read before the reader closes. The
                    // output value is taken once this using block ends.
                    reader.NextResult();
                }
                // The total is the full match count, not the page length. For example, 45 matches
                // with PageSize 20 still returns at most 20 items from this call, while
                // TotalRecords becomes 45.
                pq.TotalRecords = Convert.ToInt32(cmd.Parameters["?Count"].Value);
            }
            return list;
        }

        /// <summary>
        /// Lists tags by how many references each has, most-referenced first, and sets
        /// pq.TotalRecords from a count query over the same text.
        /// </summary>
        public List<TagItem> GetTagPage(PageQuery pq)
        {
            // The body holds FROM, the optional type filter, GROUP BY and ORDER BY. Both queries
            // use it, so the count and the page agree on which tags exist.
            StringBuilder where = new StringBuilder();

            where.Append(" from view_tags v  ");
            // TagType.unknown means no filter by type.
            if (pq.TagType != TagType.unknown)
            {
                where.AppendFormat(" where tagtype={0} ", (int)pq.TagType);
            }
            where.Append(" group by  v.tagID order by count(v.tagID) desc ");
            string body = where.ToString();

          
            // The count query counts the groups of the same body.
            string sqlCount = string.Format("SELECT count(*) from (SELECT v.tagID {0}) t", body);

            // PageIndex is 1-based. PageIndex 3 with PageSize 20 gives "limit 40,20", which is
            // rows 41 to 60 of the ranking; PageIndex 1 gives offset 0.
            string sql = string.Format("SELECT v.tagName,count(v.tagID) as  refCount {0} limit {1},{2} "
                , body
                , (pq.PageIndex - 1) * pq.PageSize, pq.PageSize);
          
            List<TagItem> list = new List<TagItem>();
            using (MySqlConnection conn = GetMySqlConnection())
            {
                // One command runs both queries: first the count, then the page after CommandText
                // is swapped.
                MySqlCommand cmd = new MySqlCommand(sqlCount, conn);
                cmd.CommandType = CommandType.Text;
                conn.Open();
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        pq.TotalRecords = Convert.ToInt32(reader[0]);
                    }
                    // A total below 1 returns the empty list at once, so the page query never
                    // runs. Returning inside the using blocks still disposes the reader and the
                    // connection.
                    if (pq.TotalRecords < 1)
                    {
                        return list;
                    }
                }
                // The first reader is already disposed here. That matters because the connection
                // serves one open reader at a time, and the page query runs on the same open
                // connection.
                cmd.CommandText = sql;
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        list.Add(DataHelp.LoadTagItem(reader));
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Searches tags, optionally by date range, type and keyword. The type and keyword filters
        /// sit in HAVING because they follow GROUP BY; HAVING 1=1 lets each one start with "and".
        /// </summary>
        public List<TagItem> SearchTags(PageQuery pq)
        {
            // Unlike GetTagPage, it groups by tagID, tagName and TagType, so that TagType and
            // TagName can be tested in HAVING.
            StringBuilder where = new StringBuilder();

            where.Append(" from view_tags ");
            // The date bounds are exclusive at both ends. They use the invariant culture, so the
            // literal keeps the yyyy-MM-dd HH:mm:ss pattern with ':' separators whatever the
            // current culture is.
            if (pq.SearchDateCreated)
            {
                where.AppendFormat(CultureInfo.InvariantCulture, " where DateCreated>'{0:yyyy-MM-dd HH:mm:ss}' and DateCreated<'{1:yyyy-MM-dd HH:mm:ss}' ",pq.StartDateTime,pq.EndDateTime);
            }
            where.Append(" group by  tagID,tagName,TagType having 1=1 ");
            if (pq.TagType!=TagType.unknown)
            {
                where.AppendFormat("  and TagType={0} ",(int)pq.TagType);
            }

            // The clause only names ?KeyWord; the value is bound on the command further down.
            if (!string.IsNullOrEmpty(pq.KeyWord))
            {
                where.Append(" and TagName like ?KeyWord ");
            }

            where.Append(" order by count(tagID) desc");
            // The count wraps the whole grouped text, HAVING included, as a derived table. It
            // therefore counts the tags that pass the filters, not the underlying tag rows.
            string sqlCount=string.Format("select count(*) from (select tagID {0}) t",where.ToString());

            // Same 1-based paging as GetTagPage, applied after the HAVING filters and the ORDER
            // BY.
            string sql = string.Format("Select tagName,count(tagID) as refCount {0}  limit {1},{2} "
                ,where.ToString(),(pq.PageIndex-1)*pq.PageSize,pq.PageSize);

                   List<TagItem>   list = new List<TagItem>();
                using (MySqlConnection conn = GetMySqlConnection())
                {
                    MySqlCommand cmd = new MySqlCommand(sqlCount, conn);
                    cmd.CommandType = CommandType.Text;
                    // Always bound; it only takes effect when the keyword clause was added. A null
                    // KeyWord gives "%%".
                    cmd.Parameters.AddWithValue("?KeyWord", "%" + pq.KeyWord + "%");
                    conn.Open();
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            pq.TotalRecords =Convert.ToInt32( reader[0]);
                        }
                        // With no matching tags, the method returns before the page query is built
                        // into the command.
                        if (pq.TotalRecords<1)
                        {
                            return list;
                        }
                    }
                    // The ?KeyWord binding stays on the command, so the page query filters by the
                    // same keyword as the count did.
                    cmd.CommandText = sql;
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            list.Add(DataHelp.LoadTagItem(reader));
                        }
                    }
                }
      
            return list;
        }

        public List<UserGroup> GetUserGroups()
        {
            // Reads every row of user_group with no filter and no ORDER BY, so the list follows
            // whatever order the server returns.
            List<UserGroup> list = new List<UserGroup>();
            using (MySqlConnection conn = GetMySqlConnection())
            {
                
                string sql = "SELECT * FROM  `user_group`";

                MySqlCommand cmd = new MySqlCommand(sql,conn);

                cmd.CommandType = CommandType.Text;
                conn.Open();
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // SELECT * hands every user_group column to DataHelp.LoadUserGroup for
                        // each row.
                        list.Add(DataHelp.LoadUserGroup(reader));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Updates a membership tier's name, storage size, monthly price and flags. Only the name
        /// is a bound parameter; the other values are formatted into the text by position.
        /// </summary>
        public void UpdateUserGroup(UserGroup group)
        {
            string format = @"UPDATE  `user_group`
   SET `GroupName` =?GroupName
      ,`TotalSize` = {1}
      ,`MonthPrice` = {2}
      ,`DomainBind` = {3}
      ,`DefaultGroup` ={4}
      ,`Active` = {5} 
 WHERE `GroupID`= {0}";
            // Placeholder {0} is GroupID, used in WHERE. DiskSize is written to TotalSize,
            // booleans are written as 1/0, and Active is always set to 1.
            string sql = string.Format(format, group.GroupID, group.DiskSize, group.MonthPrice, group.DomainBind ? 1 : 0, group.DefaultGroup ? 1 : 0,1);

            // The SQL text is complete before the connection opens. Only ?GroupName remains to be
            // bound.
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(sql, conn);

                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("?GroupName", group.Name);
                conn.Open();
                // The affected-row count is discarded. A GroupID that matches no row changes
                // nothing and raises no error here.
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Pages files joined with their directory; the page query also returns the directory's
        /// Directory, Password, Attribute (as FolderAttribute), limits and Account.
        /// </summary>
        public List<UserFile> SearchFiles(FileQuery query)
        {
            // Both queries wrap the builder's tail: the count with count(f.FileID), and the page
            // with the selected columns plus LIMIT. So both see the same joins, filters and order.
            string sqlSearch = this.GetSearchFilesSQL(query);
            string sqlCount = string.Format("select count(f.FileID) {0}",sqlSearch);
            // The directory columns are added to f.* for the file loader. d.Attribute is aliased
            // FolderAttribute so it does not clash with the file's own Attribute column.
            string sql = string.Format(@"select f.*,d.Directory,d.`Password`,d.Attribute as FolderAttribute,d.limits,d.Account {0}  limit {1},{2} "
                , sqlSearch, (query.PageIndex - 1) * query.PageSize, query.PageSize);
            List<UserFile> list = new List<UserFile>();
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(sqlCount, conn);
                cmd.CommandType = CommandType.Text;
                // Every optional parameter is bound on both queries whether or not
                // GetSearchFilesSQL used it.
                cmd.Parameters.AddWithValue("?SourceName", "%" + query.SourceName + "%");
                cmd.Parameters.AddWithValue("?FileName", "%" + query.FileName + "%");
                cmd.Parameters.AddWithValue("?Tag", "%" + query.Tag + "%");
                // Account is bound as given, with no wildcards, because the builder compares it
                // with '=' on d.Account.
                cmd.Parameters.AddWithValue("?Account", query.Account);
                cmd.Parameters.AddWithValue("?Description", "%" + query.Description + "%");
                if (query.Tags != null)
                {
                    // Tags are bound as ?TagName0, ?TagName1 and so on, in list order.
                    // GetSearchFilesSQL numbers its IN placeholders in the same foreach order, so
                    // both must enumerate Tags the same way.
                    int i = 0;
                    foreach (string tag in query.Tags)
                    {
                        cmd.Parameters.AddWithValue("?TagName" + i++, tag);
                    }
                }
                conn.Open();
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        query.TotalRecords = Convert.ToInt32(reader[0]);
                    }
                    // No matching files means an empty list and no page query. TotalRecords still
                    // holds the count that was read.
                    if (query.TotalRecords < 1)
                    {
                        return list;
                    }
                }
                // The page query reuses every parameter bound for the count, including the
                // ?TagName list.
                cmd.CommandText = sql;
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
        /// Builds the shared FROM/join/filter/ORDER text for file searches. There is no WHERE
        /// keyword, so every filter is appended as "and" onto the join's ON condition.
        /// </summary>
        private string GetSearchFilesSQL(FileQuery query)
        {
            // Example: with only SearchDateCreated set, SortBy Name and Order Ascending, the
            // result is the join text, then the two f.`Created` bounds, then " order by f.`Name` "
            // followed by " asc ".
            StringBuilder where = new StringBuilder();
            where.Append("  FROM `netdisk_resource` f inner join `netdisk_directory` d on( f.DirectoryID=d.DirectoryID) ");

            // Both date bounds are strict, and the invariant culture fixes the literal format.
            if (query.SearchDateCreated)
            {
                where.AppendFormat(CultureInfo.InvariantCulture, " and f.`Created`>'{0:yyyy-MM-dd HH:mm:ss}' and f.`Created`<'{1:yyyy-MM-dd HH:mm:ss}' ", query.StartDateCreated, query.EndDateCreated);
            }
         
            if (query.SearchDateUpdated)
            {
                where.AppendFormat(CultureInfo.InvariantCulture, " and f.`Updated`>'{0:yyyy-MM-dd HH:mm:ss}' and f.`Updated`<'{1:yyyy-MM-dd HH:mm:ss}' ", query.StartDateUpdated, query.EndDateUpdated);
            }
            // Sizes are multiplied by 1024 and compared strictly. MinSize 10 and MaxSize 100 give
            // FileSize>10240 and FileSize<102400, so files of exactly those sizes are left out.
            if (query.SearchFileSize)
            {
                where.AppendFormat(" and f.`FileSize`>{0} and f.`FileSize`<{1} ", query.MinSize * 1024, query.MaxSize*1024);
            }

            // Each text filter is added only for a non-empty value. The caller binds the
            // wildcard-wrapped value in every case.
            if (!string.IsNullOrEmpty(query.SourceName))
            {
                where.Append(" and f.`SourceName` like  ?SourceName ");
            }

            if (!String.IsNullOrEmpty(query.FileName))
            {
                where.Append(" and f.`Name` like  ?FileName ");
            }

            if (!string.IsNullOrEmpty(query.Tag))
            {
                where.Append(" and f.`Tags` like  ?Tag ");
            }
            // Account matches the directory's owner exactly, not a column on the file.
            if (!string.IsNullOrEmpty(query.Account))
            {
                where.Append(" and d.`Account`= ?Account ");
            }

            if (!string.IsNullOrEmpty(query.Description))
            {
                where.Append(" and f.`Description` like  ?Description ");
            }
            // When SearchMusic is set, it replaces the single-attribute filter with a match on
            // either Music or MusicStream.
            if (query.FileAttribute != FileAttribute.All && !query.SearchMusic)
            {
                where.AppendFormat(" and f.`Attribute`={0} ", (int)query.FileAttribute);
            }
            //音乐查询
            if (query.SearchMusic)
            {
                where.AppendFormat(" and (f.`Attribute`={0}  or f.`Attribute`={1}) ", (int)FileAttribute.Music,(int)FileAttribute.MusicStream);
            }

            // DirAttribute.All means no filter on the directory's attribute.
            if (query.DirAttribute != DirAttribute.All)
            {
                where.AppendFormat(" and d.`Attribute`={0} ", (int)query.DirAttribute);
            }
            // Same ?TagName0… list as the video search, but matched against tags of type 2.
            if (query.Tags!=null && query.Tags.Count>0)
            {
                // For three tags, the text becomes ?TagName0,?TagName1,?TagName2 once the trailing
                // comma is removed. This is the same numbering SearchFiles binds.
                StringBuilder sb=new StringBuilder();
                int i = 0;
                foreach (string  tag in query.Tags)
                {
                    sb.AppendFormat("?TagName{0},", i++);
                }
                // The check of Count > 0 above guarantees there is a trailing comma to drop.
                sb.Remove(sb.Length-1,1);
                where.AppendFormat("and f.FileID in(SELECT `EntityID` FROM  `view_tags` where TagType=2 and TagName in({0}))",sb.ToString());
            }
            // This picks the sort column; the direction is appended after the switch.
            switch (query.SortBy)
            {
                case SortFilesBy.CreateDate:
                    where.Append(" order by f.`Created` ");
                    break;
                    case SortFilesBy.Account:
                    where.Append(" order by d.`Account` ");
                    break;
                    case SortFilesBy.LastUpdated:
                    where.Append(" order by f.`Updated` ");
                    break;
                    case SortFilesBy.Size:
                    where.Append(" order by f.`FileSize` ");
                    break;
                    case SortFilesBy.Name:
                    where.Append(" order by f.`Name` ");
                    break;
                    case SortFilesBy.SourceName:
                     where.Append(" order by f.`SourceName` ");
                    break;
            }
            // Any Order value other than Ascending sorts descending.
            if (query.Order==SortOrder.Ascending)
            {
                where.Append(" asc ");
            }
            else
            {
                 where.Append(" desc ");
            }

            return where.ToString();
        }

        /// <summary>
        /// Pages blog posts together with the owning blog's Account, setting query.TotalRecords
        /// first.
        /// </summary>
        public List<WeblogPost> SearchWeblogs(WeblogQuery query)
        {
            // Both queries wrap this tail: the count with count(p.ID), and the page with p.* and
            // c.Account plus LIMIT.
            string sqlSearch = this.GetSearchWeblogsSQL(query);
            string sqlCount = string.Format("select count(p.ID) {0}", sqlSearch);
            string sql = string.Format(@"select p.*,c.Account {0}  limit {1},{2} "
                , sqlSearch, (query.PageIndex - 1) * query.PageSize, query.PageSize);
            List<WeblogPost> list = new List<WeblogPost>();
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(sqlCount, conn);
                cmd.CommandType = CommandType.Text;
                // Language and Author are bound without wildcards because the builder compares
                // them with '='.
                cmd.Parameters.AddWithValue("?Language", query.Language);
                cmd.Parameters.AddWithValue("?Author", query.Author);
                // SourceName gets only a trailing %, so it matches as a prefix, while Title,
                // TitleUrl and Tag match anywhere.
                cmd.Parameters.AddWithValue("?SourceName", query.SourceName + "%");
                cmd.Parameters.AddWithValue("?Title", "%" + query.Title + "%");
                cmd.Parameters.AddWithValue("?TitleUrl", "%" + query.TitleUrl + "%");
                cmd.Parameters.AddWithValue("?Tag", "%" + query.Tag + "%");
                cmd.Parameters.AddWithValue("?Account", query.Account);
                if (query.Tags != null)
                {
                    // Tags are bound as ?TagName0, ?TagName1 and so on, in list order, matching
                    // the numbering used in GetSearchWeblogsSQL.
                    int i = 0;
                    foreach (string tag in query.Tags)
                    {
                        cmd.Parameters.AddWithValue("?TagName" + i++, tag);
                    }
                }
                conn.Open();
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        query.TotalRecords = Convert.ToInt32(reader[0]);
                    }
                    // No matching posts means an empty list and no page query.
                    if (query.TotalRecords < 1)
                    {
                        return list;
                    }
                }
                // The page query reuses every parameter already bound for the count.
                cmd.CommandText = sql;
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        list.Add(DataHelp.LoadWeblogPost(reader));
                    }
                }
            }
            return list;
        }


        /// <summary>
        /// Builds the shared text for post searches. Joins are appended before WHERE because SQL
        /// requires that order, which is why the category joins and the category filter are added
        /// in two places.
        /// </summary>
        private string GetSearchWeblogsSQL(WeblogQuery query)
        {
            // Posts are always inner-joined to their blog's config. That is what supplies
            // c.Account for the Account filter, the Account sort and the page query.
            StringBuilder where = new StringBuilder();
            where.Append(" from blog_content p inner join blog_config c on (p.blogID=c.blogID)");
            // The category joins are added only when filtering by category, and that filter sits
            // in WHERE on ca, so only posts linked to that category are returned.
            if (query.CategoryID > 0)
            {
                where.Append("left  join blog_links l  on (l.postID=p.ID) ");
                where.Append(" left  join blog_categories ca on (ca.CategoryID=l.CategoryID)  ");
          
            }
            // The inner join keeps only posts whose blog owner's user config has the requested
            // language.
            if (!string.IsNullOrEmpty(query.Language))
            {
                where.Append(" inner join user_userconfig uc on(uc.account=c.account and uc.language=?Language) ");
            }
            where.Append(" where p.parentID<>0 ");
            
          // CategoryID is an integer formatted straight into the text. A value of 0 or less skips
          // both the category joins and this filter.
          if (query.CategoryID>0)
          {
               where.AppendFormat(" and ca.CategoryID={0} ", query.CategoryID);
          }

            // Every filter from here on starts with "and" because the WHERE above is always
            // present. Both date bounds are strict and formatted with the invariant culture.
            if (query.SearchDateCreated)
            {
                where.AppendFormat(CultureInfo.InvariantCulture, " and p.`DateAdded`>'{0:yyyy-MM-dd HH:mm:ss}' and p.`DateAdded`<'{1:yyyy-MM-dd HH:mm:ss}' ", query.StartDateCreated, query.EndDateCreated);
            }
            if (query.SearchDateUpdated)
            {
                where.AppendFormat(CultureInfo.InvariantCulture, " and p.`DateUpdated`>'{0:yyyy-MM-dd HH:mm:ss}' and p.`DateUpdated`<'{1:yyyy-MM-dd HH:mm:ss}' ", query.StartDateUpdated, query.EndDateUpdated);
            }
            // Author matches exactly, unlike the LIKE filters that follow.
            if (!string.IsNullOrEmpty(query.Author))
            {
                where.Append(" and p.`Author` = ?Author ");
            }
            if (!string.IsNullOrEmpty(query.SourceName))
            {
                where.Append(" and p.`SourceName` like  ?SourceName ");
            }
            if (!string.IsNullOrEmpty(query.Title))
            {
                where.Append(" and p.`Title` like  ?Title ");
            }
            if (!string.IsNullOrEmpty(query.TitleUrl))
            {
                where.Append(" and p.`TitleUrl` like  ?TitleUrl ");
            }
            // Numeric filters apply only above zero, so 0 means no filter. BlogID and ParentID
            // must match exactly, while FeedBackCount and ShowPostCount are minimums compared with
            // >=.
            if (query.BlogID > 0)
            {
                where.AppendFormat(" and p.`BlogID`={0} ", query.BlogID);
            }
            if (query.ParentID > 0)
            {
                where.AppendFormat(" and p.`ParentID`={0} ", query.ParentID);
            }
            if (query.FeedBackCount > 0)
            {
                where.AppendFormat(" and p.`FeedBackCount`>={0} ", query.FeedBackCount);
            }
            if (query.ShowPostCount > 0)
            {
                where.AppendFormat(" and p.`WebCount`>={0} ", query.ShowPostCount);
            }

            // PostType.Undeclared means no filter on post type.
            if (query.PostType != PostType.Undeclared)
            {
                where.AppendFormat(" and p.`PostType`={0} ", (int)query.PostType);
            }
            if (!string.IsNullOrEmpty(query.Tag))
            {
                where.Append(" and p.`Tags` like  ?Tag ");
            }
            if (!string.IsNullOrEmpty(query.Account))
            {
                where.Append(" and c.`Account`= ?Account ");
            }

            // Same ?TagName0… list, matched against tags of type 1.
            if (query.Tags != null && query.Tags.Count > 0)
            {
                // Placeholders follow the same order and numbering that SearchWeblogs binds; the
                // trailing comma is dropped after the loop.
                StringBuilder sb = new StringBuilder();
                int i = 0;
                foreach (string tag in query.Tags)
                {
                    sb.AppendFormat("?TagName{0},", i++);
                }
                sb.Remove(sb.Length - 1, 1);
                where.AppendFormat("and p.ID in(SELECT `EntityID` FROM  `view_tags` where TagType=1 and TagName in({0}))", sb.ToString());
            }

            // This picks the sort column, and the direction is appended after the switch.
            // ShowPostCount sorts on WebCount, the same column that its filter tests.
            switch (query.SortBy)
            {
                case WeblogsBy.DateAdded:
                    where.Append(" order by p.`DateAdded` ");
                    break;
                case WeblogsBy.Account:
                    where.Append(" order by c.`Account` ");
                    break;
                case WeblogsBy.DateUpdated:
                    where.Append(" order by p.`DateUpdated` ");
                    break;
                case WeblogsBy.FeedBackCount:
                    where.Append(" order by p.`FeedBackCount` ");
                    break;
                case WeblogsBy.ShowPostCount:
                    where.Append(" order by p.`WebCount` ");
                    break;
                case WeblogsBy.Title:
                    where.Append(" order by p.`Title` ");
                    break;
                case WeblogsBy.AggUpdated:
                    where.Append(" order by p.`AggLastUpdated` ");
                    break;
                case WeblogsBy.WebUpdated:
                    where.Append(" order by p.`WebLastUpdated` ");
                    break;
            }
            // Any Order value other than Ascending sorts descending.
            if (query.Order == SortOrder.Ascending)
            {
                where.Append(" asc ");
            }
            else
            {
                where.Append(" desc ");
            }
            return where.ToString();
        }

        /// <summary>
        /// Returns up to count tags of the given type that share an entity with the named tag,
        /// ranked by how many entities they share. The named tag itself is included if it is of
        /// that type.
        /// </summary>
        public List<TagItem> Tag_RelationsTo(string tag,TagType type,int count)
        {
            List<TagItem> list = new List<TagItem>();
            // In the self-join, t2 finds each entity carrying the named tag, and t1 lists every
            // tag on those entities. Grouping by t1's name and type then counts the shared entity
            // rows per tag.
            string sqlFormat = @"select   t1.Tagname,t1.TagType ,count(t1.Tagname) as RefCount from view_tags t1 , view_tags t2  
 where t1.EntityID=t2.entityID and t2.tagName=?TagName
and t1.tagType={0}
group by t1.Tagname ,t1.TagType order by RefCount desc limit 0,{1}";

            // type becomes its integer value, and count becomes the LIMIT length. Example: if the
            // named tag x sits on entities 1 and 2, entity 1 is also tagged y, and entity 2 is
            // tagged y and z, all of the same type, then x and y get RefCount 2 and z gets
            // RefCount 1.
            string sql = string.Format(sqlFormat, (int)type, count);

            using (MySqlConnection conn = GetMySqlConnection())
            {

                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.CommandType = CommandType.Text;
                // Only the tag name is bound; the type and the row limit are already in the text.
                cmd.Parameters.AddWithValue("?TagName", tag);
                conn.Open();
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        list.Add(DataHelp.LoadTagItem(reader));
                    }
                }
            }
            return list;
        }
        #endregion

        #region IWebsiteProvider Members


        /// <summary>
        /// Records the account's rank for the entity; rating again replaces the rank. Returns the
        /// affected row count (1 new, 2 replaced).
        /// </summary>
        public int Spaces_Rating(TagType type, int entityID, string account, int rank)
        {
            // Whether a row is a duplicate depends on the table's unique key. On a repeat, only
            // Rank and DateUpdated change, and DateAdded keeps its first value.
            string sql = @"INSERT INTO `tbl_rank` (`EntityID`,`Type`,`Account`,`Rank`,`DateAdded`,`DateUpdated`)
 VALUES (?EntityID,?Type,?Account,?Rank,now(),now())
 ON DUPLICATE KEY UPDATE `Rank`=VALUES(`Rank`), `DateUpdated`=now()";
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.Add("?EntityID", MySqlDbType.Int32).Value = entityID;
                cmd.Parameters.Add("?Type", MySqlDbType.Int32).Value = (int)type;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = account;
                cmd.Parameters.Add("?Rank", MySqlDbType.Int32).Value = rank;
                conn.Open();
                // n is MySQL's affected-row count for the upsert and is returned unchanged after
                // any cache eviction.
                int n = cmd.ExecuteNonQuery();
                // the blog list shows the cached post's MaxRankNum, which tbl_rank's triggers have changed
                if (type == TagType.BlogTopic)
                    CacheEntity<int, WeblogPost>.GetBlogEntityCache().Remove(entityID);
                return n;
            }
        }

        public List<User> GetUserInAlphabetical(UserQuery query)
        {
            List<User> list = new List<User>();
            using (MySqlConnection conn = GetMySqlConnection())
            {
                // Follows the same stored-procedure path as GetPageByTag, with ?Letter in place of
                // the account and tag.
                MySqlCommand cmd = new MySqlCommand("user_GetUserInAlphabetical", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?PageIndex", MySqlDbType.Int32).Value = query.PageIndex;
                cmd.Parameters.Add("?PageSize", MySqlDbType.Int32).Value = query.PageSize;
                cmd.Parameters.Add("?Letter", MySqlDbType.VarChar, 10).Value = query.Letter;
                // ?Count is read only after the reader below is disposed.
                cmd.Parameters.Add("?Count", MySqlDbType.Int32).Direction = ParameterDirection.Output;
                conn.Open();
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Each row of the first result set becomes a User.
                        list.Add(DataHelp.LoadUser(reader));
                    }
                    reader.NextResult();
                }
                // TotalRecords receives the procedure's full match count, not the number of users
                // on this page.
                query.TotalRecords = Convert.ToInt32(cmd.Parameters["?Count"].Value);
            }
            return list;
        }

        #endregion
    }
}
