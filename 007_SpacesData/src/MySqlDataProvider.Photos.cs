/*
 * Implements the MySQL side of a site data provider. It covers photo search and photo and category
 * create, read, update and delete over `photo_categories` and `photo_data`, bank records and
 * balances, forums, blog search, lists of recently active spaces, top tags, site settings and the
 * newest shared files. Each method opens its own connection from GetMySqlConnection inside a using
 * block. It runs either a text command or a stored procedure and maps the rows through DataHelp
 * loaders. Several methods reuse one open connection and command for two steps in a fixed order: a
 * count before a paged select, deleting tags before updating a photo, or inserting a photo before
 * creating its tags. Photo search is split between GetSearchPhotosSQL, which writes the
 * placeholders, and AddSearchPhotosParameters, which binds them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Data.Common;
using MySql.Data.MySqlClient;
namespace Spaces.Data
{

    /// <summary>
    /// 日志，记账系统数据访问提供类，MySql数据库
    /// </summary>
    public partial class MySqlDataProvider : ISpacesProvider, IRoleProvider, IPermissionProvider, IPhotoProvider, IClubProvider, IClubActivtity, IBankDataProvider
    {
        #region ISpacesProvider 成员


        /// <summary>
        /// Runs a count query and then a paged select over the same FROM/WHERE/ORDER BY text. It
        /// stores the match count in query.TotalRecords as a side effect and returns only the rows
        /// of the requested page.
        /// </summary>
        public List<Photo> SearchPhotos(PhotoQuery query)
        {
            string fromWhere = GetSearchPhotosSQL(query);

            // The count reuses fromWhere whole, so it also carries the trailing order by clause;
            // MySQL accepts that on an aggregate without GROUP BY.
            string sql = string.Format("SELECT count(d.PhotoID) {0}", fromWhere);

            // PageIndex is treated as 1-based. For example, PageIndex 3 and PageSize 20 give
            // "limit 40,20", and PageIndex 1 gives offset 0.
            string sql2 = string.Format("SELECT  d.*,c.Account,c.Name,c.Password,c.Limits,c.ID {0} limit {1},{2} ", fromWhere
                , (query.PageIndex - 1) * query.PageSize, query.PageSize);

            List<Photo> list = new List<Photo>();
            using (MySqlConnection Conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(sql, Conn);
                cmd.CommandType = CommandType.Text;
                // Parameters are bound once on this command and stay attached when CommandText is
                // swapped below, so both statements see the same values.
                AddSearchPhotosParameters(cmd, query);
                Conn.Open();
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        query.TotalRecords = Convert.ToInt32(reader[0]);
                    }
                    // With no matches the page query is skipped. Returning inside the using blocks
                    // still disposes the reader and the connection.
                    if (query.TotalRecords < 1)
                    {
                        return list;
                    }
                }
                // Both statements come from the same fromWhere, so their placeholders match the
                // parameters already bound.
                cmd.CommandText = sql2;
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        list.Add(DataHelp.LoadPhoto(reader));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Binds a value for each placeholder GetSearchPhotosSQL writes, under exactly the same
        /// conditions. If one condition is changed without the other, a placeholder is left unbound
        /// or a parameter goes unused.
        /// </summary>
        private void AddSearchPhotosParameters(MySqlCommand cmd, PhotoQuery query)
        {
            if (!String.IsNullOrEmpty(query.Name))
            {
                // The value is wrapped in % for a substring LIKE match, so Name "sea" becomes
                // "%sea%" and matches any title containing it.
                cmd.Parameters.Add("?Name", MySqlDbType.VarChar).Value = "%" + query.Name + "%";
            }
            if (!String.IsNullOrEmpty(query.Tag))
            {
                cmd.Parameters.Add("?TagName", MySqlDbType.VarChar).Value = "%" + query.Tag + "%";
            }
            if (!String.IsNullOrEmpty(query.Account))
            {
                // Account is bound as is because the SQL compares it with = rather than LIKE.
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = query.Account;
            }
            if (query.Tags != null && query.Tags.Count > 0)
            {
                // Numbering starts at 0 and follows list order, giving ?TagItem0, ?TagItem1, and
                // so on. This matches the names GetSearchPhotosSQL builds with the same index. A
                // null tag is bound as an empty string.
                int i = 0;
                foreach (String tag in query.Tags)
                {
                    cmd.Parameters.Add("?TagItem" + i, MySqlDbType.VarChar).Value = tag ?? string.Empty;
                    i++;
                }
            }
        }

        /// <summary>
        /// 获取相片搜索的SQL语句
        /// </summary>
        /// <param name="query">搜索条件</param>
        /// <returns></returns>
        private string GetSearchPhotosSQL(PhotoQuery query)
        {

            StringBuilder sb = new StringBuilder();
            // Starts with "WHERE 1=1" so every optional filter below can be appended with a
            // leading "and", whichever filters apply.
            sb.Append(
            " FROM `photo_categories` c inner join "
            + "`photo_data` \r\nd on (c.ID=d.CategoryID)  WHERE 1=1 ");
            if (query.SearchDateCreated)
            {
                // Both bounds are exclusive and are formatted with the invariant culture, so the
                // date separators do not depend on the current thread's culture.
                sb.AppendFormat(CultureInfo.InvariantCulture, " and d.`Created`>'{0:yyyy-MM-dd HH:mm:ss}' and d.`Created`<'{1:yyyy-MM-dd HH:mm:ss}' "
                    , query.StartDateCreated, query.EndDateCreated);
            }
            if (!String.IsNullOrEmpty(query.Name))
            {
                sb.Append(" and d.`title` like  ?Name ");
            }
            if (!String.IsNullOrEmpty(query.Tag))
            {

                sb.Append(" and d.`Tags` like  ?TagName ");
            }
            if (!String.IsNullOrEmpty(query.Account))
            {
                sb.Append(" and c.`Account`= ?Account ");
            }
            // A false IsCover adds no filter at all; it does not restrict the search to photos
            // that are not covers.
            if (query.IsCover)
            {
                sb.AppendFormat(" and d.`IsCover`= {0} ", 1);
            }

            if (query.Tags != null && query.Tags.Count > 0)
            {
                StringBuilder tags = new StringBuilder();
                // For three tags this builds "?TagItem0,?TagItem1,?TagItem2,". The outer check
                // guarantees at least one item, so there is always a trailing comma for the next
                // line to remove.
                for (int i = 0; i < query.Tags.Count; i++)
                {
                    tags.AppendFormat("?TagItem{0},", i);
                }
                tags.Remove(tags.Length - 1, 1);
                // Matches photos linked to any of the listed tags (IN, not all of them), limited
                // to photo-type tags. The fragment has no leading space and relies on every
                // earlier fragment ending with one.
                sb.AppendFormat("and d.PhotoID in(SELECT `EntityID` FROM  `view_tags` where TagType={0} and TagName in({1}))", (int)TagType.PhotoTags, tags.ToString());
            }
            // Picks the sort column; the direction is appended separately below.
            switch (query.SortBy)
            {
                case SortPhotosBy.Created:
                    sb.Append(" order by d.`Created` ");
                    break;
                case SortPhotosBy.Author:
                    sb.Append(" order by c.`Account` ");
                    break;
                case SortPhotosBy.Title:
                    sb.Append(" order by d.`title` ");
                    break;
            }
            // Any Order value other than Ascending sorts descending.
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

        /// <summary>
        /// Writes the record and adds its amount to the account's balance, opening the account on
        /// its first record.
        /// </summary>
        public void Bank_AddRecord(Bank.BankRecord r)
        {
            // Two statements run in one command. The first appends a history row. The second
            // creates the balance row on first use with Balance = Amount, or otherwise adds Amount
            // to the existing balance. For example, a balance of 100 and an Amount of -30 leave
            // 70, because VALUES(`Balance`) is the incoming ?Amount. The update branch depends on
            // Account being a unique key of `bank_account`.
            string sql = @"INSERT INTO `bank_record` (`Account`,`Amount`,`MoneyType`,`Action`,`Description`,`IPAddress`,`DateAdded`)
 VALUES (?Account,?Amount,?MoneyType,?Action,?Description,?IPAddress,?DateAdded);
INSERT INTO `bank_account` (`Account`,`Balance`,`DateCreated`,`LastConsumeTime`) VALUES (?Account,?Amount,?DateAdded,?DateAdded)
 ON DUPLICATE KEY UPDATE `Balance`=`Balance`+VALUES(`Balance`), `LastConsumeTime`=VALUES(`LastConsumeTime`);";
            using (MySqlConnection Conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(sql, Conn);
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = r.Account;
                cmd.Parameters.Add("?Amount", MySqlDbType.Int32).Value = r.Amount;
                cmd.Parameters.Add("?MoneyType", MySqlDbType.Int32).Value = (int)r.MoneyType;
                cmd.Parameters.Add("?Action", MySqlDbType.Int32).Value = (int)r.Action;
                // A null Description or IPAddress is stored as an empty string.
                cmd.Parameters.Add("?Description", MySqlDbType.VarChar).Value = r.Description ?? string.Empty;
                cmd.Parameters.Add("?IPAddress", MySqlDbType.VarChar).Value = r.IPAddress ?? string.Empty;
                // DateTime.MinValue is treated as unset and replaced by the current local time.
                // The one value fills DateAdded, and also DateCreated and LastConsumeTime when the
                // account row is first created.
                cmd.Parameters.Add("?DateAdded", MySqlDbType.DateTime).Value = r.DateAdded == DateTime.MinValue ? DateTime.Now : r.DateAdded;
                Conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns the account's records newest first by ID, or an empty list when there are none.
        /// </summary>
        public List<Bank.BankRecord> Bank_GetRecords(string account)
        {
            List<Bank.BankRecord> list = new List<Bank.BankRecord>();
            using (MySqlConnection Conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("SELECT * FROM `bank_record` WHERE `Account`=?Account order by `ID` desc", Conn);
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = account;
                Conn.Open();
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        list.Add(DataHelp.LoadBankRecord(reader));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Returns null for an account that has no bank account yet.
        /// </summary>
        public Bank.BankAccount GetAccount(string account)
        {
            using (MySqlConnection Conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("SELECT * FROM `bank_account` WHERE `Account`=?Account", Conn);
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = account;
                Conn.Open();
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    // Only the first row is mapped; if there is none, control falls through to the
                    // null return.
                    if (reader.Read())
                        return DataHelp.LoadBankAccount(reader);
                }
            }
            return null;
        }

        /// <summary>
        /// Lists the forums the stored procedure returns for parentID; the result is an empty list
        /// when there are none.
        /// </summary>
        public List<BBS.Forum> Bbs_GetForums(int parentID)
        {
            List<BBS.Forum> list = new List<BBS.Forum>();
            using (MySqlConnection Conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("bbs_GetForums", Conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?ID", MySqlDbType.Int32, 4).Value = parentID;
                Conn.Open();
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        list.Add(DataHelp.LoadForum(reader));
                    }

                }

            }
            return list;
        }

        /// <summary>
        /// Builds the page query and the count query side by side, appending every filter to both
        /// so that count agrees with the rows that can be paged. The count goes to the out
        /// parameter and the page comes back as the DefaultView of a filled DataTable.
        /// </summary>
        public System.Data.DataView Blog_SearchTopic(PagedBlogSearch p, out int count)
        {
            StringBuilder sbSql = new StringBuilder();
            StringBuilder sbCount = new StringBuilder();
            sbSql.Append(@"SELECT c.*,f.`Account` FROM  `blog_content` c 
inner join `blog_config` f on(c.BlogID=f.BlogID)
inner join `users` uc on(uc.Account=f.Account) where 1=1 ");
            sbCount.AppendFormat(@"SELECT count(*) FROM  `blog_content` c 
inner join `blog_config` f on(c.BlogID=f.BlogID)
inner join `users` uc on(uc.Account=f.Account) where 1=1 ");
            // The flag is inverted: p.Hidden true filters on c.Hidden=0, and false filters on
            // c.Hidden=1.
            sbSql.AppendFormat(" and c.Hidden={0} ", p.Hidden ? 0 : 1);
            sbCount.AppendFormat(" and c.Hidden={0} ", p.Hidden ? 0 : 1);
            // A BlogID of 0 or less searches every blog.
            if (p.BlogID > 0)
            {
                sbSql.AppendFormat(" and c.BlogID={0} ", p.BlogID);
                sbCount.AppendFormat(" and c.BlogID={0} ", p.BlogID);

            }
            // PostType.Undeclared means no filter on post type.
            if (p.PostType != PostType.Undeclared)
            {
                sbSql.AppendFormat(" and c.PostType={0} ", (int)p.PostType);
                sbCount.AppendFormat(" and c.PostType={0} ", (int)p.PostType);
            }
            // A null KeyWord becomes "%%", which matches any non-null column value. The value is
            // bound even when SearchType adds no LIKE clause, in which case the parameter goes
            // unused.
            string keyWord = "%" + (p.KeyWord ?? string.Empty) + "%";
            switch (p.SearchType)
            {
                case SearchType.Author:
                    sbSql.Append(" and c.`Author` like ?KeyWord ");
                    sbCount.Append(" and c.`Author` like ?KeyWord ");
                    break;
                case SearchType.Topic:
                    sbSql.Append(" and c.`Title` like ?KeyWord ");
                    sbCount.Append(" and c.`Title` like ?KeyWord ");
                    break;
                case SearchType.Content:
                    sbSql.Append(" and c.`Text` like ?KeyWord ");
                    sbCount.Append(" and c.`Text` like ?KeyWord ");
                    break;
            }
            // Has no leading space and relies on each earlier fragment ending with one. Only the
            // page query is ordered and limited.
            sbSql.Append("order by c.`ID` desc ");
            // Example: PageSize 10 and PageIndex 2 give "limit 10,10", the second page of ten.
            sbSql.AppendFormat(" limit {0},{1}", p.PageSize * (p.PageIndex - 1), p.PageSize);
            using (MySqlConnection Conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(sbCount.ToString(), Conn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.Add("?KeyWord", MySqlDbType.VarChar).Value = keyWord;
                Conn.Open();
                // The count runs first. The same command, still holding ?KeyWord, is then switched
                // to the page query.
                count = Convert.ToInt32(cmd.ExecuteScalar());
                cmd.CommandText = sbSql.ToString();
                DataTable dt = new DataTable();
                using (MySqlDataAdapter da = new MySqlDataAdapter(cmd))
                {
                    da.Fill(dt);
                }
                // The rows are already in the DataTable, so the view stays usable after the
                // connection is disposed on leaving the using block.
                return dt.DefaultView;
            }

        }

        /// <summary>
        /// Lists up to count spaces, most recent login first. The inner joins drop any account that
        /// lacks a users row, a user_userconfig row or a blog_config row. The count is formatted
        /// into the SQL as an integer.
        /// </summary>
        public DataView NewLoggedSpaces(int count)
        {
            string sql = "SELECT   bc.BlogID,uc.`Account`, uc.`Title` FROM `user_userconfig` uc inner join users on\r\n "
            + "(uc.Account=users.Account) join `blog_config` bc on (bc.Account=users.Account) order by   users.`DateLastLogin` desc limit 0,{0}";
            return GetDataView(string.Format(sql, count));
        }

        public System.Data.DataView UpdatedSpaces(int count)
        {
            // Ranks spaces by the date of their latest post with postType=1, leaving out posts
            // whose Author is '系统'. The grouping yields one row per account, title and blog.
            string sql = @"SELECT   bc.BlogID,uc.Account ,uc.title, uc.description ,max(post.DateAdded) FROM `blog_content` post  
     inner   join blog_config bc on (post.BlogID=bc.BlogID and post.postType=1 and post.Author<>'系统')
inner join user_userconfig uc on (uc.Account=bc.Account)
group by uc.Account,uc.Title ,bc.BlogID
order by max(post.DateAdded) desc limit 0 ,{0}";


            return GetDataView(string.Format(sql, count));
        }

        /// <summary>
        /// The most used tags of the type; a blogID above 0 limits them to that blog's owner.
        /// </summary>
        public List<TagItem> GetTagTop(TagType type, int blogID, int count)
        {
            List<TagItem> list = new List<TagItem>();
            using (MySqlConnection Conn = GetMySqlConnection())
            {
                // The stored procedure receives the blog filter, the tag type as an int and the
                // row limit; each row is mapped by LoadTagItem.
                MySqlCommand cmd = new MySqlCommand("spaces_getTagTop", Conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?BlogID", MySqlDbType.Int32).Value = blogID;
                cmd.Parameters.Add("?TagType", MySqlDbType.Int32).Value = (int)type;
                cmd.Parameters.Add("?Count", MySqlDbType.Int32).Value = count;
                Conn.Open();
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
        /// Creates a category and returns its new ID.
        /// </summary>
        public int Photo_CreateCategory(PhotoCategory p)
        {
            using (MySqlConnection Conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("Photo_CreateCategory", Conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?ID", MySqlDbType.Int32).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar, 50).Value = p.Account;
                cmd.Parameters.Add("?Name", MySqlDbType.VarChar, 255).Value = p.Name;

                cmd.Parameters.Add("?Password", MySqlDbType.VarChar, 50).Value = p.Password;
                cmd.Parameters.Add("?Limits", MySqlDbType.VarChar, 10).Value = p.Limits;
                cmd.Parameters.Add("?Description", MySqlDbType.String).Value = p.Description;

                Conn.Open();
                // The ID is taken from ExecuteScalar, the first column of the first row the
                // procedure returns, not from the ?ID output parameter's Value.
                return Convert.ToInt32(cmd.ExecuteScalar());

            }
        }

        /// <summary>
        /// Inserts the photo and then one tag link per tag; the links need the new ID, so they must
        /// come after the insert. p.Tags must not be null, since its Count is read.
        /// </summary>
        public int Photo_CreatePhoto(Photo p)
        {
            using (MySqlConnection Conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("Photo_CreatePhoto", Conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?ID", MySqlDbType.Int32).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("?CategoryID", MySqlDbType.Int32).Value = p.CategoryID;
                cmd.Parameters.Add("?image", MySqlDbType.VarChar, 255).Value = p.Image;
                cmd.Parameters.Add("?title", MySqlDbType.VarChar, 255).Value = p.Title;


                cmd.Parameters.Add("?SmallPic", MySqlDbType.VarChar, 255).Value = p.SmallPic;
                cmd.Parameters.Add("?PhotoSize", MySqlDbType.Int32).Value = p.Size;
                cmd.Parameters.Add("?Width", MySqlDbType.Int32).Value = p.Width;


                cmd.Parameters.Add("?height", MySqlDbType.Int32).Value = p.Height;
                cmd.Parameters.Add("?detail", MySqlDbType.String).Value = p.Detail;
                cmd.Parameters.Add("?IsCover", MySqlDbType.Int32).Value = p.IsCover;

                // New photos always get order 0.
                cmd.Parameters.Add("?PhotoOrder", MySqlDbType.Int32).Value = 0;
                // The tags are also kept denormalized as one string column on the photo row; this
                // is the column the ?TagName LIKE search scans.
                cmd.Parameters.Add("?Tags", MySqlDbType.VarChar, 255).Value = Utils.TagsToString(p.Tags);
                Conn.Open();
                int photoID = Convert.ToInt32(cmd.ExecuteScalar());
                // Clears the insert's parameters because CreateTag reuses this command for each
                // tag.
                cmd.Parameters.Clear();
                if (p.Tags.Count > 0)
                {
                    for (int i = 0; i < p.Tags.Count; i++)
                    {
                        CreateTag(cmd, p.Tags[i], photoID, TagType.PhotoTags);
                    }
                }
                return photoID;
            }
        }

        public void Photo_DelCategory(int id)
        {
            // Deletes only the category row with that ID; the ID is formatted in as an integer.
            string sql = "DELETE FROM `photo_categories` WHERE `photo_categories`.`ID`={0}";
            ExecuteNonQuery(String.Format(sql, id));
        }

        /// <summary>
        /// Deletes the photo through its procedure and then removes its photo-type tag links on the
        /// same connection.
        /// </summary>
        public void Photo_DelPhoto(int photoID)
        {
            using (MySqlConnection Conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("Photo_DelPhoto", Conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("PhotoID", MySqlDbType.Int32).Value = photoID;
                Conn.Open();
                cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                cmd.CommandText = "spaces_DelEntityTag";
                cmd.Parameters.Add("?EntityID", MySqlDbType.Int32).Value = photoID;
                cmd.Parameters.Add("?TagType", MySqlDbType.Int32).Value = TagType.PhotoTags;
                cmd.ExecuteNonQuery();

            }
        }

        public List<Photo> Photo_GetPhotos(string account, int categoryID)
        {
            List<Photo> list = new List<Photo>();
            string sql = "SELECT d.*,c.Account,c.Name,c.Password,c.Limits,c.ID \r\n" +
                         "as CategoryID FROM `photo_categories` c inner join `photo_data` d on (c.ID=d.CategoryID) where 1=1 ";
            // An empty account skips the owner filter. A null account is not treated as empty: it
            // adds the filter and binds an empty string.
            if (account != string.Empty)
            {
                sql = sql + " and c.Account=?Account ";
            }
            // A categoryID of 0 or less returns photos from all of the matching categories.
            if (categoryID > 0)
            {
                sql = sql + " and c.ID=" + categoryID + " ";
            }
            // Results come back in the photo's stored order, highest first.
            sql = sql + " order by d.`order` desc";
            using (MySqlConnection Conn = GetMySqlConnection())
            {
                Conn.Open();
                MySqlCommand cmd = new MySqlCommand(sql, Conn);
                if (account != string.Empty)
                {
                    cmd.Parameters.Add("?Account", MySqlDbType.VarChar, 50).Value = account ?? string.Empty;
                }
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        list.Add(DataHelp.LoadPhoto(reader));
                    }
                }

            }
            return list;
        }

        /// <summary>
        /// Returns the account's categories from the stored procedure, or an empty list.
        /// </summary>
        public List<PhotoCategory> Photo_GetCategories(string account)
        {
            List<PhotoCategory> list = new List<PhotoCategory>();
            using (MySqlConnection Conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("Photo_GetCategories", Conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar, 50).Value = account;
                Conn.Open();
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        list.Add(DataHelp.LoadPhotoCategory(reader));
                    }
                }
                Conn.Close();
                return list;
            }
        }

        /// <summary>
        /// Updated is taken from the caller rather than set here, so callers must supply the
        /// timestamp they want stored.
        /// </summary>
        public void Photo_UpdateCategory(PhotoCategory p)
        {
            using (MySqlConnection Conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("Photo_UpdateCategory", Conn);

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?ID", MySqlDbType.Int32).Value = p.ID;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar, 50).Value = p.Account;
                cmd.Parameters.Add("?Name", MySqlDbType.VarChar, 255).Value = p.Name;

                cmd.Parameters.Add("?Password", MySqlDbType.VarChar, 50).Value = p.Password;
                cmd.Parameters.Add("?Limits", MySqlDbType.VarChar, 10).Value = p.Limits;
                cmd.Parameters.Add("?MainPhotoID", MySqlDbType.Int32).Value = p.MainPhotoID;

                cmd.Parameters.Add("?Updated", MySqlDbType.DateTime).Value = p.Updated;
                cmd.Parameters.Add("?Description", MySqlDbType.String).Value = p.Description;

                Conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removes the photo's existing tag links first, then updates the row, then recreates links
        /// from p.Tags. Done in this order, a tag dropped from the list loses its link. All three
        /// steps share one connection and command, and p.Tags must not be null.
        /// </summary>
        public void Photo_UpdatePhoto(Photo p)
        {
            using (MySqlConnection Conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("spaces_DelEntityTag", Conn);
                cmd.CommandType = CommandType.StoredProcedure;
                Conn.Open();
                cmd.Parameters.Add("?EntityID", MySqlDbType.Int32).Value = p.PhotoID;
                cmd.Parameters.Add("?TagType", MySqlDbType.Int32).Value = TagType.PhotoTags;
                cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();


                // The same command object is switched from the tag-delete procedure to the update
                // procedure after its parameters are cleared.
                cmd.CommandText = "Photo_UpdatePhoto";
                cmd.Parameters.Add("?PhotoID", MySqlDbType.Int32).Value = p.PhotoID;
                cmd.Parameters.Add("?CategoryID", MySqlDbType.Int32).Value = p.CategoryID;
                cmd.Parameters.Add("?image", MySqlDbType.VarChar, 255).Value = p.Image;
                cmd.Parameters.Add("?title", MySqlDbType.VarChar, 255).Value = p.Title;


                cmd.Parameters.Add("?SmallPic", MySqlDbType.VarChar, 255).Value = p.SmallPic;
                cmd.Parameters.Add("?PhotoSize", MySqlDbType.Int32).Value = p.Size;
                cmd.Parameters.Add("?Width", MySqlDbType.Int32).Value = p.Width;


                cmd.Parameters.Add("?height", MySqlDbType.Int32).Value = p.Height;
                cmd.Parameters.Add("?detail", MySqlDbType.String).Value = p.Detail;
                cmd.Parameters.Add("?IsCover", MySqlDbType.Int32).Value = p.IsCover;

                // Updating resets the photo's order to 0, the same as on create.
                cmd.Parameters.Add("?PhotoOrder", MySqlDbType.Int32).Value = 0;
                cmd.Parameters.Add("?Tags", MySqlDbType.VarChar, 255).Value = Utils.TagsToString(p.Tags);
                cmd.ExecuteNonQuery();
                if (p.Tags.Count > 0)
                {
                    for (int i = 0; i < p.Tags.Count; i++)
                    {
                        CreateTag(cmd, p.Tags[i], p.PhotoID, TagType.PhotoTags);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when no photo has that ID; the category's ID is aliased as CategoryID
        /// alongside the photo columns.
        /// </summary>
        public Photo Photo_GetPhoto(int photoID)
        {
            Photo info = null;
            string sql = "SELECT d.*,c.Account,c.Name,c.Password,c.Limits,c.ID \r\n"
            + "as CategoryID FROM `photo_categories` c inner join `photo_data`\r\nd on (c.ID=d.CategoryID) where d.PhotoID= {0}";

            using (MySqlConnection Conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(string.Format(sql, photoID), Conn);
                Conn.Open();
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        info = DataHelp.LoadPhoto(reader);
                    }
                }
                return info;
            }

        }

        /// <summary>
        /// Returns a new empty PhotoCategory, not null, when no row matches. The left join keeps a
        /// category that has no main photo, with smallPic null.
        /// </summary>
        public PhotoCategory Photo_GetCategory(int id)
        {
            PhotoCategory info = new PhotoCategory();
            string sql = @" SELECT c.*,p.smallPic  FROM  `photo_categories` c
            left join `photo_data` p on (c.ID=p.CategoryID and c.MainPhotoID=p.PhotoID)
            where c.`ID`={0}";
            using (MySqlConnection Conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(string.Format(sql, id), Conn);
                Conn.Open();
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        info = DataHelp.LoadPhotoCategory(reader);
                    }
                }
                return info;
            }

        }

        /// <summary>
        /// Reads only the first settings row. If the table is empty, a default SiteSettings is
        /// returned.
        /// </summary>
        public SiteSettings LoadSiteSettings()
        {
            SiteSettings info = new SiteSettings();
            using (MySqlConnection Conn = GetMySqlConnection())
            {
                string sql = @"SELECT  * FROM tbl_sitesettings limit 0,1";
                MySqlCommand cmd = new MySqlCommand(sql, Conn);
                Conn.Open();
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        info = DataHelp.LoadSiteSettings(reader);
                    }
                }
                Conn.Close();
                return info;
            }
        }

        /// <summary>
        /// 保存站点配置信息 
        /// </summary>
        /// <param name="siteSettings"></param>
        public void SaveSiteSettings(SiteSettings siteSettings)
        {
            // Serializes siteSettings.Settings with BinaryFormatter into a byte array stored as a
            // LONGBLOB, so the stored value must be read back with BinaryFormatter.
            BinaryFormatter bf = new BinaryFormatter();
            MemoryStream ms = new MemoryStream();

            using (MySqlConnection Conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("spaces_SiteSettings_Save", Conn);
                cmd.CommandType = CommandType.StoredProcedure;


                bf.Serialize(ms, siteSettings.Settings);
                // Rewinds the stream after writing so the next read copies the whole serialized
                // payload, ms.Length bytes, into the array.
                ms.Position = 0;
                byte[] byteBLOBData = new Byte[ms.Length];
                ms.Read(byteBLOBData, 0, byteBLOBData.Length);
                ms.Close();

                // The boolean is sent as 1 or 0.
                cmd.Parameters.Add("?DisabledSpaces", MySqlDbType.Int16).Value = siteSettings.DisabledSpaces ? 1 : 0;
                cmd.Parameters.Add("?Settings", MySqlDbType.LongBlob).Value = byteBLOBData;

                Conn.Open();
                cmd.ExecuteNonQuery();
                Conn.Close();
            }
            bf = null;
            ms = null;


        }

        /// <summary>
        /// 获取最新添加的文件
        /// </summary>
        /// <param name="count">要获取的条数</param>
        /// <returns></returns>
        public DataView GetNewFiles(int count)
        {
            // Lists up to count newest files, by Created, and only from directories whose Password
            // is empty. The directory's Attribute column is aliased FolderAttribute to avoid
            // clashing with the file's columns from f.*.
            string sql = @"SELECT  u.Account,f.*,d.Directory,d.`Password`,d.Attribute as FolderAttribute,d.limits FROM `netdisk_resource` f join
`netdisk_directory` d on( f.DirectoryID=d.DirectoryID) inner join users u on u.Account =d.Account
where d.Password=''
order by f.Created desc limit 0,{0}";
            return GetDataView(string.Format(sql, count));
        }

        #endregion
    }
}
