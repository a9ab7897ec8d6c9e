/*
 * Gives the partial MySqlDataProvider its raw-SQL helpers, its forum (bbs) data access, and a set
 * of blog, user, link and net-disk calls. Every method that reaches the database opens its own
 * connection from GetMySqlConnection inside a using block. It then runs either inline SQL with
 * ?-named parameters or a named stored procedure, and maps reader rows through DataHelp loaders.
 * Forum writes put several statements into one command, so posting or deleting also updates the
 * counters and last-post fields on bbs_topics, bbs_forums and bbs_userconfig. The paged user
 * listings run a count query first, then reuse the same command for a LIMIT query on the same open
 * connection.
 */
using System;
using System.Data;
using Spaces.BBS;
using Spaces.Blog;
using System.Collections.Generic;
using MySql.Data;
using MySql.Data.MySqlClient;
using System.Web;
using System.IO;
using Spaces.Data;

namespace Spaces.Data
{
    public partial class MySqlDataProvider : ISpacesProvider,IRoleProvider,IPermissionProvider,IPhotoProvider,IClubProvider,IClubActivtity,IBankDataProvider
    {
        #region 基础方法
        /// <summary>
        /// 从数据库直接读取记录
        /// </summary>
        public DataSet GetDataSet(string sql)
        {
            // The whole result of sql is buffered into a new DataSet. Each result set the
            // statement returns becomes one table, in order, so Tables[0] is the first SELECT's
            // rows.
            DataSet rDataSet = null;

            using(MySqlConnection cnn=this.GetMySqlConnection())
            {
               using(MySqlCommand cmd=new MySqlCommand(sql,cnn))
               {
                   cnn.Open();
                   rDataSet = new DataSet();
                   // The adapter is disposed by hand. The command and connection are closed by
                   // their using blocks once the DataSet is filled.
                   MySqlDataAdapter apt = new MySqlDataAdapter(cmd);
                   apt.Fill(rDataSet);
                   apt.Dispose();
               }
            }

            // When no exception is thrown this is a filled DataSet, never null. Callers still test
            // for null before reading it.
            return rDataSet;
        }
        public DataTable GetTable(string sql)
        {
            DataSet ds =this.GetDataSet(sql);

            if (ds != null)
            {
                // Tables[0] needs sql to produce at least one result set; a statement with none,
                // such as a bare UPDATE, leaves Tables empty. GetDataRow below checks Tables.Count
                // for that case.
                return ds.Tables[0];
            }
            return null;
        }
        public DataView GetDataView(string sql)
        {
            DataSet ds = this.GetDataSet(sql);

            if (ds != null)
            {
                // Same precondition as GetTable. The returned view is the first table's
                // DefaultView, so sorting or filtering it applies to that table's shared default
                // view.
                return ds.Tables[0].DefaultView;
            }
            return null;
        }
        /// <summary>
        /// Returns only the first row of the first result set, or null when sql yields no result
        /// set or no rows.
        /// </summary>
        public DataRow GetDataRow(string sql)
        {

            DataSet ds = this.GetDataSet(sql);

            if (ds != null)
            {
                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    return ds.Tables[0].Rows[0];
                }
            }
            return null;
        }
        public int ExecuteNonQuery(string sql)
        {
            using (MySqlConnection cnn = this.GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(sql, cnn);
                cnn.Open();
                // The value is the affected-row count MySqlCommand reports for sql.
                return cmd.ExecuteNonQuery();

            }
        }
        public object ExecuteScalar(string sql)
        {
            using (MySqlConnection cnn = this.GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(sql, cnn);
                cnn.Open();
                // Returns the first column of the first row. The result is null when there are no
                // rows, and DBNull.Value when that cell is SQL NULL, so callers must handle both
                // before converting.
                return cmd.ExecuteScalar();

            }
        }

        #endregion

        #region BBS 相关
        /// <summary>
        /// Adds the account to the forum's managers, kept as "a;b;" in Manager.
        /// </summary>
        public void Bbs_AddManage(int forumID, string account)
        {
            using (MySqlConnection cnn = this.GetMySqlConnection())
            {
                // Prefixing ';' lets every name, the first included, be matched as ';name;'.
                // Example: Manager 'amy;bob;' is tested as ';amy;bob;', which is like '%;bob;%',
                // so adding bob changes nothing, while adding carl stores 'amy;bob;carl;'. A NULL
                // Manager counts as empty, so a first manager gives 'carl;'. An unknown forumID
                // updates no row.
                MySqlCommand cmd = new MySqlCommand(@"UPDATE `bbs_forums` SET `Manager`=CONCAT(IFNULL(`Manager`,''),?Account,';')
 WHERE `ID`=?ForumID and CONCAT(';',IFNULL(`Manager`,'')) not like CONCAT('%;',?Account,';%')", cnn);
                cmd.Parameters.Add("?ForumID", MySqlDbType.Int32).Value = forumID;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = account;
                cnn.Open();
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Adds a reply to p.TopicID and counts it on the topic, its forum and the poster.
        /// </summary>
        public void Bbs_AddReply(PostItem p)
        {
            // The four statements run in this order in one command. First the reply is inserted
            // with the next bbs_post_seq value. Then the topic's ReplyCount and last-reply fields
            // are bumped. Next the forum's NumPosts and last-post fields are updated, reached
            // through the topic's ForumID. Last, the poster's NumReply rises by 1, or a
            // bbs_userconfig row starting at 1 is created. The forum update joins through
            // bbs_topics, so it touches no forum when the topic row is missing. LastNickName
            // becomes NULL if the account has no users row.
            string sql = @"INSERT INTO `bbs_replies` (`ID`,`TopicID`,`Account`,`Subject`,`Content`,`ReplyDate`) VALUES (NEXTVAL(bbs_post_seq),?TopicID,?Account,?Subject,?Content,?ReplyDate);
UPDATE `bbs_topics` SET `ReplyCount`=`ReplyCount`+1,`LastReplyAccount`=?Account,`LastReplyDate`=?ReplyDate WHERE `ID`=?TopicID;
UPDATE `bbs_forums` f inner join `bbs_topics` t on (t.ForumID=f.ID) SET f.`NumPosts`=f.`NumPosts`+1,f.`LastPosted`=?ReplyDate,
 f.`LastAccount`=?Account,f.`LastNickName`=(SELECT u.`NickName` FROM `users` u where u.Account=?Account),f.`LastTopicID`=t.ID WHERE t.`ID`=?TopicID;
INSERT INTO `bbs_userconfig` (`Account`,`NumReply`) VALUES (?Account,1) ON DUPLICATE KEY UPDATE `NumReply`=`NumReply`+1;";
            using (MySqlConnection cnn = this.GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(sql, cnn);
                cmd.Parameters.Add("?TopicID", MySqlDbType.Int32).Value = p.TopicID;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = p.Account;
                // Null title and content are stored as empty strings; the post's Title goes to the
                // Subject column.
                cmd.Parameters.Add("?Subject", MySqlDbType.VarChar).Value = p.Title ?? string.Empty;
                cmd.Parameters.Add("?Content", MySqlDbType.Text).Value = p.Content ?? string.Empty;
                // DateTime.MinValue marks an unset date, so the current local time is used
                // instead. The same value becomes the topic's LastReplyDate and the forum's
                // LastPosted.
                cmd.Parameters.Add("?ReplyDate", MySqlDbType.DateTime).Value = p.PublishDate == DateTime.MinValue ? DateTime.Now : p.PublishDate;
                cnn.Open();
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Creates a topic with its tags, counts it on its forum and the poster, and returns its id.
        /// </summary>
        public int Bbs_CreateTopic(Topic t)
        {
            // Topics and replies share one sequence of IDs, so that a post ID names one post (the quote links).
            string sql = @"INSERT INTO `bbs_topics` (`ID`,`ForumID`,`Account`,`Subject`,`Content`,`Summary`,`Tags`,`Type`,`Status`,`PersonalForumID`,
 `LastReplyAccount`,`LastReplyDate`,`PublishDate`) VALUES (NEXTVAL(bbs_post_seq),?ForumID,?Account,?Subject,?Content,?Summary,?Tags,?Type,?Status,?PersonalForumID,
 ?Account,?PublishDate,?PublishDate);
SELECT LASTVAL(bbs_post_seq);";
            // LASTVAL in the same batch returns the value NEXTVAL just handed out in this session,
            // so the id read back belongs to this topic. The new topic starts as its own last
            // reply: LastReplyAccount is the poster and LastReplyDate is the publish date.
            using (MySqlConnection cnn = this.GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(sql, cnn);
                cmd.Parameters.Add("?ForumID", MySqlDbType.Int32).Value = t.ForumID;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = t.Account;
                cmd.Parameters.Add("?Subject", MySqlDbType.VarChar).Value = t.Subject ?? string.Empty;
                cmd.Parameters.Add("?Content", MySqlDbType.Text).Value = t.Content ?? string.Empty;
                cmd.Parameters.Add("?Summary", MySqlDbType.VarChar).Value = t.Summary;
                // Tags are kept twice: flattened into the topic's Tags column here, and linked one
                // by one through CreateTag after the insert.
                cmd.Parameters.Add("?Tags", MySqlDbType.VarChar).Value = Utils.TagsToString(t.Tags);
                cmd.Parameters.Add("?Type", MySqlDbType.Int32).Value = (int)t.PostType;
                cmd.Parameters.Add("?Status", MySqlDbType.Int32).Value = (int)t.PostStatus;
                cmd.Parameters.Add("?PersonalForumID", MySqlDbType.Int32).Value = t.PersonalForumID;
                // This one parameter supplies PublishDate and LastReplyDate in the insert, and the
                // forum's LastPosted in the second batch below.
                cmd.Parameters.Add("?PublishDate", MySqlDbType.DateTime).Value = t.PublishDate == DateTime.MinValue ? DateTime.Now : t.PublishDate;
                cnn.Open();
                // The INSERT returns no result set, so ExecuteScalar reads the SELECT LASTVAL
                // value that follows it.
                int topicID = Convert.ToInt32(cmd.ExecuteScalar());
                // The command is reused, so ?ForumID, ?Account and ?PublishDate stay bound from
                // the insert. Only ?TopicID is new, and it must be added before execution because
                // this text refers to it. The userconfig insert counts the topic for the poster,
                // creating the row with NumTopics 1 on a first post.
                cmd.CommandText = @"UPDATE `bbs_forums` SET `NumTopics`=`NumTopics`+1,`LastPosted`=?PublishDate,`LastAccount`=?Account,
 `LastNickName`=(SELECT u.`NickName` FROM `users` u where u.Account=?Account),`LastTopicID`=?TopicID WHERE `ID`=?ForumID;
INSERT INTO `bbs_userconfig` (`Account`,`NumTopics`) VALUES (?Account,1) ON DUPLICATE KEY UPDATE `NumTopics`=`NumTopics`+1;";
                cmd.Parameters.Add("?TopicID", MySqlDbType.Int32).Value = topicID;
                cmd.ExecuteNonQuery();
                // From here CreateTag receives this open command in stored-procedure mode, once
                // per tag, with the new topic id and the BbsTag type. The parameters added above
                // are still on it when CreateTag gets it.
                cmd.CommandType = CommandType.StoredProcedure;
                // A null t.Tags makes this loop throw, after the topic row and the counters have
                // already been written.
                foreach (string tag in t.Tags)
                {
                    CreateTag(cmd, tag, topicID, TagType.BbsTag);
                }
                return topicID;
            }
        }
        /// <summary>
        /// Removes one reply and rolls its topic's ReplyCount and last-reply fields back, leaving
        /// forum counters as they are.
        /// </summary>
        public void Bbs_DelReply(int id)
        {
            // The UPDATE has to run before the DELETE because it finds the topic through the reply
            // row; an unknown id therefore updates and deletes nothing. GREATEST keeps ReplyCount
            // at 0 or above. Example: for a topic with replies 10, 12 and 15, deleting 15 makes
            // reply 12's account and date the last reply. Deleting the only reply falls back to
            // the topic's own Account and PublishDate.
            using (MySqlConnection cnn = this.GetMySqlConnection())
            {
                // the topic's last reply becomes the latest other reply, or the topic itself
                MySqlCommand cmd = new MySqlCommand(@"UPDATE `bbs_topics` t inner join `bbs_replies` r on (r.TopicID=t.ID) SET t.`ReplyCount`=GREATEST(t.`ReplyCount`-1,0),
 t.`LastReplyAccount`=IFNULL((SELECT x.`Account` FROM `bbs_replies` x WHERE x.`TopicID`=t.`ID` AND x.`ID`<>?ID ORDER BY x.`ID` DESC LIMIT 1), t.`Account`),
 t.`LastReplyDate`=IFNULL((SELECT x.`ReplyDate` FROM `bbs_replies` x WHERE x.`TopicID`=t.`ID` AND x.`ID`<>?ID ORDER BY x.`ID` DESC LIMIT 1), t.`PublishDate`) WHERE r.`ID`=?ID;
DELETE FROM `bbs_replies` WHERE `ID`=?ID;", cnn);
                cmd.Parameters.Add("?ID", MySqlDbType.Int32).Value = id;
                cnn.Open();
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Deletes the topic, its replies and its tags.
        /// </summary>
        public void Bbs_DelTopic(int id)
        {
            using (MySqlConnection cnn = this.GetMySqlConnection())
            {
                // The forum counter update reaches the forum through the topic row, so it must run
                // before that row is deleted; GREATEST keeps NumTopics at 0 or above. Replies go
                // before the topic. Tag links are matched on both EntityID and TagType, so only
                // this topic's BbsTag links are removed.
                MySqlCommand cmd = new MySqlCommand(@"UPDATE `bbs_forums` f inner join `bbs_topics` t on (t.ForumID=f.ID) SET f.`NumTopics`=GREATEST(f.`NumTopics`-1,0) WHERE t.`ID`=?ID;
DELETE FROM `bbs_replies` WHERE `TopicID`=?ID;
DELETE FROM `bbs_topics` WHERE `ID`=?ID;
DELETE FROM `tbl_entitytotag` WHERE `EntityID`=?ID and `TagType`=?TagType;", cnn);
                cmd.Parameters.Add("?ID", MySqlDbType.Int32).Value = id;
                cmd.Parameters.Add("?TagType", MySqlDbType.Int32).Value = (int)TagType.BbsTag;
                cnn.Open();
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// A reply (isReply) or a topic by its id, as a post item; an empty item when none.
        /// </summary>
        public PostItem bbs_GetPostItem(int id, bool isReply)
        {
            // Both inner queries give the same column names, so one outer template can wrap
            // either. A topic reports its own ID as TopicID and IsReply 0; a reply reports its
            // ReplyDate as PublishDate and IsReply 1.
            string posts = isReply
                ? "SELECT `ID`,`TopicID`,`Account`,`Subject`,`Content`,`ReplyDate` as PublishDate,1 as IsReply FROM `bbs_replies` where `ID`=?ID"
                : "SELECT `ID`,`ID` as TopicID,`Account`,`Subject`,`Content`,`PublishDate`,0 as IsReply FROM `bbs_topics` where `ID`=?ID";
            // The item starts out empty, so an id with no row returns an item with default fields
            // rather than null.
            PostItem item = new PostItem();
            using (MySqlConnection cnn = this.GetMySqlConnection())
            {
                // BbsPostItemSelect is used as a format string with the inner query at {0}. The
                // Replace inserts p.`TopicID` right after the exact text "p.`IsReply`,". If the
                // template lacks that text, no TopicID column is selected and the dr["TopicID"]
                // read below fails.
                MySqlCommand cmd = new MySqlCommand(string.Format(BbsPostItemSelect.Replace("p.`IsReply`,", "p.`IsReply`, p.`TopicID`,"), posts), cnn);
                cmd.Parameters.Add("?ID", MySqlDbType.Int32).Value = id;
                cnn.Open();
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        item = DataHelp.LoadPostItem(dr);
                        // TopicID is set after LoadPostItem, from the column the Replace added
                        // above.
                        item.TopicID = Convert.ToInt32(dr["TopicID"]);
                    }
                }
            }
            return item;
        }
        public List<Topic> Bbs_GetPostPaged(ForumThreadQuery p, out int TotalRecords)
        {


            // Reports no topics and a total of 0 for every query.
            TotalRecords = 0;
            return new List<Topic>();
        }
        public List<PostItem> Bbs_GetPostViewPaged(ForumThreadQuery p, out int TotalRecords)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        /// <summary>
        /// A member's forum settings and counts (a member new to the forums gets the defaults);
        /// null for an unknown account.
        /// </summary>
        public UserForumConfig Bbs_GetUserForumConfig(string account)
        {
            UserForumConfig c = null;
            using (MySqlConnection cnn = this.GetMySqlConnection())
            {
                // INSERT IGNORE creates a default bbs_userconfig row only for an account present
                // in users, and leaves an existing row alone. The SELECT's inner join therefore
                // finds a row for every known account and none for an unknown one. AvatarImage
                // falls back to '' when there is no user_userconfig row. RankName and RankImage
                // are returned as empty strings.
                MySqlCommand cmd = new MySqlCommand(@"INSERT IGNORE INTO `bbs_userconfig` (`Account`) SELECT u.`Account` FROM `users` u where u.`Account`=?Account;
SELECT u.`Account`,u.`NickName`,IFNULL(uc.`AvatarImage`,'') as AvatarImage,b.`Approved`,b.`NumReply`,b.`NumTopics`,b.`RankID`,
 '' as RankName,'' as RankImage,b.`Signature`,b.`Theme`
 FROM `users` u inner join `bbs_userconfig` b on (b.Account=u.Account) left join `user_userconfig` uc on (uc.Account=u.Account)
 where u.`Account`=?Account", cnn);
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = account;
                cnn.Open();
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    if (dr.Read())
                        c = DataHelp.LoadUserForumConfig(dr);
                }
            }
            return c;
        }
        /// <summary>
        /// Stores the status enum's integer value on one topic; reply and forum counters stay as
        /// they are.
        /// </summary>
        public void Bbs_SetTopicStatus(int topicID, BbsPostStatus s)
        {
            using (MySqlConnection cnn = this.GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("UPDATE `bbs_topics` SET `Status`=?Status WHERE `ID`=?ID", cnn);
                cmd.Parameters.Add("?ID", MySqlDbType.Int32).Value = topicID;
                cmd.Parameters.Add("?Status", MySqlDbType.Int32).Value = (int)s;
                cnn.Open();
                cmd.ExecuteNonQuery();
            }
        }
        public void Bbs_UpdateUserForumConfig(UserForumConfig ufc)
        {
            using (MySqlConnection cnn = this.GetMySqlConnection())
            {
                // This is an upsert: a new account gets a row, and an existing row has all six
                // fields overwritten from ufc. That includes NumTopics and NumReply, so the counts
                // posting keeps are replaced by whatever ufc carries.
                MySqlCommand cmd = new MySqlCommand(@"INSERT INTO `bbs_userconfig` (`Account`,`RankID`,`Signature`,`Theme`,`NumTopics`,`NumReply`,`Approved`)
 VALUES (?Account,?RankID,?Signature,?Theme,?NumTopics,?NumReply,?Approved)
 ON DUPLICATE KEY UPDATE `RankID`=VALUES(`RankID`),`Signature`=VALUES(`Signature`),`Theme`=VALUES(`Theme`),`NumTopics`=VALUES(`NumTopics`),
 `NumReply`=VALUES(`NumReply`),`Approved`=VALUES(`Approved`)", cnn);
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = ufc.Account;
                cmd.Parameters.Add("?RankID", MySqlDbType.Int32).Value = ufc.RankID;
                // Null signature and theme are stored as empty strings.
                cmd.Parameters.Add("?Signature", MySqlDbType.VarChar).Value = ufc.Singnature ?? string.Empty;
                cmd.Parameters.Add("?Theme", MySqlDbType.VarChar).Value = ufc.Theme ?? string.Empty;
                cmd.Parameters.Add("?NumTopics", MySqlDbType.Int32).Value = ufc.NumTopics;
                cmd.Parameters.Add("?NumReply", MySqlDbType.Int32).Value = ufc.NumReply;
                // Approved is stored as 1 or 0.
                cmd.Parameters.Add("?Approved", MySqlDbType.Int16).Value = ufc.Approved ? 1 : 0;
                cnn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        #endregion


        public List<WeblogPost> Blog_GetAllPostsByMonth(int blogID, int Year, int Month)
        {
            List<WeblogPost> list = new List<WeblogPost>();
            using (MySqlConnection cnn = this.GetMySqlConnection())
            {
                // Each row the procedure returns is mapped by DataHelp.LoadWeblogPost; no rows
                // gives an empty list.
                MySqlCommand cmd = new MySqlCommand("blog_GetAllPostsByMonth", cnn);
                cmd.CommandType = CommandType.StoredProcedure;
                // Stored-procedure parameters are matched by name, so adding ?Month before ?Year
                // does not matter.
                cmd.Parameters.Add("?BlogID", MySqlDbType.Int32).Value = blogID;
                cmd.Parameters.Add("?Month", MySqlDbType.Int32).Value = Month;
                cmd.Parameters.Add("?Year", MySqlDbType.Int32).Value = Year;
                cnn.Open();
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadWeblogPost(dr));
                    }
                }
            }
            return list;
        }

        
        public bool CreateDomain(Domain d)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public int CreateLink(Link l)
        {
            using (MySqlConnection cnn = this.GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("Blog_CreateLink", cnn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?CategoryID", MySqlDbType.Int32).Value = l.CategoryID;
                cmd.Parameters.Add("?BlogID", MySqlDbType.Int32).Value = l.BlogID;
                cmd.Parameters.Add("?PostID", MySqlDbType.Int32).Value = l.PostID;
                // NewWindow and IsActive are sent as 1 or 0.
                cmd.Parameters.Add("?NewWindow", MySqlDbType.Int16).Value = l.NewWindow ? 1 : 0;
                cmd.Parameters.Add("?Active", MySqlDbType.Int16).Value = l.IsActive ? 1 : 0;
                cnn.Open();
                // Returns the row count ExecuteNonQuery reports for the procedure call, not the id
                // of a new link.
                return cmd.ExecuteNonQuery();
            }
        }

        public int CreateUserConfig(UserConfig uc)
        {
            // Shares SaveUserConfig, passing the create procedure's name, and returns its result.
            return SaveUserConfig("User_CreateUserConfig", uc);
        }

        public void DelUser(string account)
        {
            using (MySqlConnection cnn = this.GetMySqlConnection())
            {

                MySqlCommand cmd = new MySqlCommand("user_delUser", cnn);
                cmd.CommandType = CommandType.StoredProcedure;
                // All deletion for the account is left to the user_delUser procedure.
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar).Value = account;

                cnn.Open();
                cmd.ExecuteNonQuery();

            }
        }

        public DataView FileKeyToFilePath(string FileKey)
        {
            // The reader is copied into a table named FilePath by hand. Columns added by name only
            // get DataColumn's default string type, so values are held as strings. With no primary
            // key, each LoadDataRow call appends a row and marks it unchanged (acceptChanges
            // true).
            DataView dv = new DataView();
            dv.Table = new DataTable("FilePath");
            using (MySqlConnection cnn = this.GetMySqlConnection())
            {
                cnn.Open();
                MySqlCommand cmd = new MySqlCommand("NetDisk_GetFilePath", cnn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?FileKey", MySqlDbType.VarChar).Value = FileKey;
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    //初始化DataTable列
                    for (int i = 0; i < dr.FieldCount; i++)
                    {
                        dv.Table.Columns.Add(dr.GetName(i));
                    }

                    //导入记录
                    while (dr.Read())
                    {
                        object[] obj = new object[dr.FieldCount];
                        dr.GetValues(obj);
                        dv.Table.LoadDataRow(obj, true);

                    }
                }
            }

            return dv;


        }

        public Domain FillDomain(DataTable dt)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public Domain GetDomain(string account)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public List<WeblogPost> GetFeedBack(int parentID)
        {
            List<WeblogPost> list = new List<WeblogPost>();
            using (MySqlConnection cnn = this.GetMySqlConnection())
            {
                // Returns every row blog_GetFeedBack gives for parentID, in the procedure's order.
                MySqlCommand cmd = new MySqlCommand("blog_GetFeedBack", cnn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?ParentID", MySqlDbType.Int32).Value = parentID;
                cnn.Open();
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadWeblogPost(dr));
                    }
                }
            }
            return list;
        }

        public List<WeblogPost> GetNewPosts(int count)
        {
            // Picks the newest visible posts: postType 1, hidden not 1, and author not '系统',
            // newest DateAdded first, with the blog's Account joined in from blog_config. count
            // goes straight into LIMIT 0,count, so count 5 yields at most 5 posts. A NULL hidden
            // or Author also drops the row, because a <> comparison with NULL is not true.
            string sql = @" select  t.*,c.Account from blog_content t inner 
join blog_config c on(c.blogID=t.BlogID) where t.postType=1 and t.hidden<>1 and t.Author<>'系统' 
order by t.`DateAdded` desc limit 0,"+count;

            List<WeblogPost> list = new List<WeblogPost>();
            using (MySqlConnection cnn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(sql, cnn);
                cnn.Open();
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadWeblogPost(dr));
                    }
                }

                return list;
            }
        }

        public SiteStatus GetSiteStatus()
        {

            // A default SiteStatus is returned when the procedure gives no row; otherwise only the
            // first row is read.
            SiteStatus ss = new SiteStatus();
            using (MySqlConnection cnn = this.GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("spaces_getGetStatus", cnn);
                cmd.CommandType = CommandType.StoredProcedure;
                cnn.Open();
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        ss = DataHelp.LoadSiteStatus(dr);
                    }
                }
                return ss;

            }
        }

        public UserConfig GetUserConfigByBlogID(int blogID)
        {
            // Null when the procedure returns no row for blogID.
            UserConfig uc = null;
            using (MySqlConnection cnn = this.GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("NetDisk_GetUserConfigByBlogID", cnn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?BlogID", MySqlDbType.Int32).Value = blogID;
                cnn.Open();
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        uc = DataHelp.LoadUserConfig(dr);
                    }
                }
            }
            return uc;
        }

        public List<UserConfig> GetUserConfigPaged(PagedUser p, out int totalRecords)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public List<UserDirectory> GetUserDirectorys(string Account, int DirectoryID)
        {
            List<UserDirectory> list = new List<UserDirectory>();
            using (MySqlConnection cnn = this.GetMySqlConnection())
            {
                // Returns every directory row NetDisk_GetDirectorys gives for this account and
                // directory id, each mapped by LoadUserDirectory.
                MySqlCommand cmd = new MySqlCommand("NetDisk_GetDirectorys", cnn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar, 50).Value = Account;
                cmd.Parameters.Add("?DirectoryID", MySqlDbType.Int32).Value = DirectoryID;
                cnn.Open();
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadUserDirectory(dr));
                    }
                }
            }
            return list;
        }

        public List<User> GetUserInAlphabetical(PagedUser p, out int totalRecords)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public List<User> GetUserPaged(PagedUser p, out int totalRecords)
        {
            List<User> list = new List<User>();
            using (MySqlConnection cnn = this.GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("blog_GetUserPaged", cnn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?PageIndex", MySqlDbType.Int32).Value = p.PageIndex;
                cmd.Parameters.Add("?PageSize", MySqlDbType.Int32).Value = p.PageSize;
                cmd.Parameters.Add("?GroupID", MySqlDbType.Int32).Value = p.GroupID;
                // ?Count is an output parameter. Its value is read only after the reader's using
                // block has closed the reader.
                cmd.Parameters.Add("?Count", MySqlDbType.Int32).Direction = ParameterDirection.Output;
                cnn.Open();
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        list.Add(DataHelp.LoadUser(dr));
                    }
                    // Moves the reader past the user rows to any following result set before it
                    // closes.
                    dr.NextResult();
                }
                totalRecords = Convert.ToInt32(cmd.Parameters["?Count"].Value);
            }
            return list;
        }

        public bool UpdateDomain(Domain d)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        public List<UserConfig> GetUserConfigInAlphabetical(PagedUser p, out int totalRecords)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public DataView GetUsersByAlphabetical(PagedUser p, out int totalRecords)
        {
            DataView dv = new DataView();
            dv.Table = new DataTable("UsersinAlphabetical");
            using (MySqlConnection cnn = this.GetMySqlConnection())
            {
                cnn.Open();
                MySqlCommand cmd = new MySqlCommand("", cnn);
                string sql = "";

                cmd.CommandText = string.Format(@"SELECT count(*) FROM `users` u Inner Join `user_userconfig` uc 
on uc.Account=u.Account where  u.`Account` Like ?Letter");
                // A Letter of "A" matches accounts starting with "A". An empty Letter gives "%",
                // which matches every account.
                cmd.Parameters.Add("?Letter", MySqlDbType.VarChar).Value = p.Letter + "%";

                // The page is ordered by Created descending, newest accounts first.
                sql = @"SELECT u.Account,uc.Title,u.Created,u.Active,uc.Theme,u.DateLastLogin FROM `users` u Inner Join `user_userconfig` uc 
on uc.Account=u.Account where  u.`Account` Like ?Letter order by  u.Created desc";

                // The count runs before the paged query reuses this command, with the same join
                // and Letter filter as the paged query.
                totalRecords = Convert.ToInt32(cmd.ExecuteScalar());

                // The offset is PageSize × (PageIndex − 1), so PageIndex starts at 1: page 3 with
                // size 20 gives " limit 40,20".
                sql += string.Format(" limit {0},{1}", p.PageSize * (p.PageIndex - 1), p.PageSize);

                cmd.CommandText = sql;

                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    //初始化DataTable列
                    for (int i = 0; i < dr.FieldCount; i++)
                    {
                        dv.Table.Columns.Add(dr.GetName(i));
                    }

                    //导入记录
                    while (dr.Read())
                    {
                        object[] obj = new object[dr.FieldCount];
                        dr.GetValues(obj);
                        dv.Table.LoadDataRow(obj, true);

                    }
                }
            }

            return dv;

        }
        public DataView GetUsersPaged(PagedUser p, out int totalRecords)
        {

            DataView dv = new DataView();
            dv.Table = new DataTable("UsersPaged");
            using (MySqlConnection cnn = this.GetMySqlConnection())
            {
                cnn.Open();
                MySqlCommand cmd = new MySqlCommand("", cnn);
                string sql = "";
                // A positive GroupID filters both the count and the page by that group. For any
                // other value the count covers the whole users table, while page rows come from
                // the join with user_userconfig.
                if (p.GroupID > 0)
                {
                    cmd.CommandText = string.Format(@"SELECT count(*) FROM `users` u Inner Join `user_userconfig` uc 
on uc.Account=u.Account where uc.GroupID={0} order by  u.Created desc", p.GroupID);

                    sql = string.Format(@"SELECT u.Account,c.Title,u.Created,u.Active,c.Theme,u.DateLastLogin
FROM (Users AS u INNER JOIN user_userconfig AS c ON u.Account=c.Account) where c.GroupID={0} order by u.Created desc ", p.GroupID);
                }
                else
                {
                    cmd.CommandText = string.Format(@"SELECT 	count(*)	FROM  `users` ");

                    sql = @"SELECT u.Account,c.Title,u.Created,u.Active,c.Theme,u.DateLastLogin
FROM (Users AS u INNER JOIN user_userconfig AS c ON u.Account=c.Account) order by u.Created desc ";
                }

                totalRecords = Convert.ToInt32(cmd.ExecuteScalar());

                // Same 1-based paging as GetUsersByAlphabetical: page 1 with size 10 gives " limit
                // 0,10".
                sql += string.Format(" limit {0},{1}", p.PageSize * (p.PageIndex - 1), p.PageSize);

                cmd.CommandText = sql;

                using (MySqlDataReader dr =cmd.ExecuteReader())
                {
                    //初始化DataTable列
                    for (int i = 0; i < dr.FieldCount; i++)
                    {
                        dv.Table.Columns.Add(dr.GetName(i));
                    }

                    //导入记录
                    while (dr.Read())
                    {
                        object[] obj = new object[dr.FieldCount];
                        dr.GetValues(obj);
                        dv.Table.LoadDataRow(obj, true);

                    }
                }
            }

            return dv;


        }

        public int CreateUserLink(UserLink ul)
        {
            using (MySqlConnection cnn = this.GetMySqlConnection())
            {
                MySqlCommand com = new MySqlCommand();
                com.CommandText = "User_CreateLink";
                com.CommandType = CommandType.StoredProcedure;
                com.Parameters.Add("?Account", MySqlDbType.VarChar, 50).Value = ul.Account;
                com.Parameters.Add("?UrlAddress", MySqlDbType.VarChar).Value = ul.UrlAddress;
                // NewWindow is sent as 1 or 0 in a Bit parameter.
                com.Parameters.Add("?NewWindow", MySqlDbType.Bit).Value = ul.NewWindow == true ? 1 : 0;
                com.Parameters.Add("?LinkType", MySqlDbType.Int32,4).Value = ul.LinkType;
                com.Parameters.Add("?LinkName", MySqlDbType.VarChar).Value = ul.LinkName;
                com.Parameters.Add("?Description", MySqlDbType.String).Value = ul.Description;
                // The connection is attached after the parameters are added and before it is
                // opened.
                com.Connection = cnn;
                cnn.Open();
                return com.ExecuteNonQuery();


            }
        }

        public int UpdateUserLink(UserLink ul)
        {
            using (MySqlConnection cnn = this.GetMySqlConnection())
            {
                MySqlCommand com = new MySqlCommand();
                com.CommandText = "User_UpdateLink";
                com.CommandType = CommandType.StoredProcedure;
                com.Parameters.Add("?LinkID", MySqlDbType.Int32,4).Value = ul.LinkID ;
                com.Parameters.Add("?Account", MySqlDbType.VarChar,100).Value = ul.Account;
                com.Parameters.Add("?UrlAddress", MySqlDbType.VarChar).Value = ul.UrlAddress;
                // NewWindow is passed as the bool itself into an Int16 parameter, unlike
                // CreateUserLink's 1 or 0.
                com.Parameters.Add("?NewWindow", MySqlDbType.Int16).Value = ul.NewWindow;
                com.Parameters.Add("?LinkType", MySqlDbType.Int32,4).Value = ul.LinkType;
                com.Parameters.Add("?LinkName", MySqlDbType.VarChar).Value = ul.LinkName;
                com.Parameters.Add("?Description", MySqlDbType.String).Value = ul.Description;
                com.Connection = cnn;
                cnn.Open();
                return com.ExecuteNonQuery();


            }
        }

        public void DelUserLinks(List<int> IDs)
        {
            using (MySqlConnection cnn = this.GetMySqlConnection())
            {
                MySqlCommand com = new MySqlCommand();
                com.CommandText = "User_DelLink";
                com.CommandType = CommandType.StoredProcedure;

                // One command and one open connection serve every id. The parameter is added once
                // and only its value changes per call, and each delete runs as its own procedure
                // call. An empty list opens the connection and runs nothing.
                com.Parameters.Add("?LinkID", MySqlDbType.Int32,4);
                com.Connection = cnn;
                cnn.Open();
                foreach (int id in IDs)
                {
                    com.Parameters["?LinkID"].Value = id;
                    com.ExecuteNonQuery();
                }

            }


        }

        public List<UserLink> GetUserLinks(string account)
        {
            List<UserLink> list = new List<UserLink>();
            using (MySqlConnection cnn = this.GetMySqlConnection())
            {
                MySqlCommand com = new MySqlCommand();
                com.CommandText = "User_GetLink";
                com.CommandType = CommandType.StoredProcedure;
                com.Parameters.Add("?Account", MySqlDbType.VarChar).Value = account;

                com.Connection = cnn;
                cnn.Open();
                using (MySqlDataReader dr = com.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        // Every row for the account becomes one UserLink; no rows gives an empty
                        // list.
                        list.Add(DataHelp.LoadUserLink(dr));
                    }

                }
                cnn.Close();

                return list;

            }
        }

        public int UpdateDirectory(UserDirectory ud)
        {
            using (MySqlConnection cnn = this.GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("NetDisk_UpdateDirectory", cnn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar, 50).Value = ud.Account;
                cmd.Parameters.Add("?Directory", MySqlDbType.VarChar, 255).Value = ud.Directory;
                cmd.Parameters.Add("?DirectoryID", MySqlDbType.Int32).Value = ud.DirectoryID;
                cmd.Parameters.Add("?ParentID", MySqlDbType.Int32, 4).Value = ud.ParentID;
                cmd.Parameters.Add("?Attribute", MySqlDbType.Int32, 4).Value = ud.Attribute;
                cmd.Parameters.Add("?Password", MySqlDbType.VarChar, 255).Value = ud.Password;
                cmd.Parameters.Add("?Description", MySqlDbType.String).Value = ud.Description;
                cmd.Parameters.Add("?limits", MySqlDbType.VarChar).Value = ud.Limits;


                cnn.Open();
                // Sends all eight directory fields to the procedure and returns its reported row
                // count.
                return cmd.ExecuteNonQuery();




            }

        }


        public UserDirectory GetUserDirectory(string account, int DirectoryID)
        {
            // Stays null when no directory matches the id and account.
            UserDirectory ud = null;
            using (MySqlConnection cnn =this.GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("NetDisk_GetDirectory", cnn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?DirectoryID", MySqlDbType.Int32, 4).Value = DirectoryID;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar, 50).Value = account;
                cnn.Open();
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        ud = DataHelp.LoadUserDirectory(dr);
                    }

                }
                cnn.Close();


            }
            return ud;
        }

        public int DelFolder(int directoryID)
        {
            using (MySqlConnection cnn = this.GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("NetDisk_DelDirectory", cnn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?DirectoryID", MySqlDbType.Int32).Value = directoryID;
                cnn.Open();
                // Returns the row count NetDisk_DelDirectory reports.
                return cmd.ExecuteNonQuery();
            }
        }

        public UserDisk GetUserDiskByName(int parentID, string directory)
        {
            // Reads up to three result sets in order: the folder itself (first row only), its
            // subfolders, then its files. A new UserDisk is returned even when nothing matches,
            // and CurrentFolder is set only if the first set has a row.
            UserDisk ud = new UserDisk();
            using (MySqlConnection cnn = this.GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("NetDisk_GetUserDiskByName", cnn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?ParentID", MySqlDbType.Int32).Value = parentID;
                cmd.Parameters.Add("?Directory", MySqlDbType.VarChar).Value = directory;
                cnn.Open();
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        ud.CurrentFolder = DataHelp.LoadUserDirectory(dr);
                    }
                    // NextResult returns false when there are no more result sets, so a shorter
                    // response leaves Folders or Files as they were.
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
                cnn.Close();
            }
            return ud;
        }

        public void UpdateFile(UserFile uf)
        {
            using (MySqlConnection cnn = this.GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("NetDisk_UPDATEFile", cnn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?FileID", MySqlDbType.Int32, 4).Value = uf.FileID;
                cmd.Parameters.Add("?DirectoryID", MySqlDbType.Int32, 4).Value = uf.DirectoryID;
                cmd.Parameters.Add("?Attribute", MySqlDbType.Int32, 4).Value = uf.Attribute;
                cmd.Parameters.Add("?SourceName", MySqlDbType.VarChar, 255).Value = uf.SourceName;
                cmd.Parameters.Add("?Name", MySqlDbType.VarChar, 255).Value = uf.Name;
                cmd.Parameters.Add("?Description", MySqlDbType.String).Value = uf.Description;
                cmd.Parameters.Add("?FileSize", MySqlDbType.Int32).Value = uf.FileSize;
                cmd.Parameters.Add("?Hits", MySqlDbType.Int32).Value = uf.Hits;
                cmd.Parameters.Add("?Price", MySqlDbType.Int32).Value = uf.Price;
                cmd.Parameters.Add("?Created", MySqlDbType.DateTime).Value = uf.Created;
                cmd.Parameters.Add("?Updated", MySqlDbType.DateTime).Value = uf.Updated;
                // The flattened tags go in the file row's Tags column; the links below are rebuilt
                // from the same uf.Tags.
                cmd.Parameters.Add("?Tags", MySqlDbType.VarChar, 255).Value = Utils.TagsToString(uf.Tags);
                cnn.Open();
                cmd.ExecuteNonQuery();

                // After the procedure, DelTag runs once for this file id with the UserDisk type,
                // then CreateTag runs for each entry of uf.Tags. All of these calls get this same
                // open command, still in stored-procedure mode with the file's parameters added.
                DelTag(cmd, uf.FileID, TagType.UserDisk);
                for (int i = 0; i < uf.Tags.Count; i++)
                {
                    CreateTag(cmd, uf.Tags[i], uf.FileID, TagType.UserDisk);

                }
            }
        }

        public void DelFiles(List<int> IDs)
        {
            using (MySqlConnection cnn = this.GetMySqlConnection())
            {
                // Works like DelUserLinks: one parameter, reassigned per id, with each
                // NetDisk_DelFile call run separately on one open connection.
                MySqlCommand cmd = new MySqlCommand("NetDisk_DelFile", cnn);

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?FileID", MySqlDbType.Int32);
                cnn.Open();
                foreach (int fileID in IDs)
                {
                    cmd.Parameters["?FileID"].Value = fileID;
                    cmd.ExecuteNonQuery();
                }
                cnn.Close();
            }

        }

        public void DelFile(int fileID)
        {
            using (MySqlConnection cnn = this.GetMySqlConnection())
            {
                // Runs the same procedure as DelFiles for a single id.
                MySqlCommand cmd = new MySqlCommand("NetDisk_DelFile", cnn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?FileID", MySqlDbType.Int32);
                cnn.Open();

                cmd.Parameters["?FileID"].Value = fileID;
                cmd.ExecuteNonQuery();


                cnn.Close();
            }
        }




    }
}
