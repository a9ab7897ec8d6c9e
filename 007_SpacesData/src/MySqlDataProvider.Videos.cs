/*
 * Stores, changes, deletes, loads and searches video records in MySQL for the Spaces data
 * provider, and is one part of the partial MySqlDataProvider class. Writes go through a stored
 * procedure, a parameterised UPDATE or plain SQL statements. Reads turn each row into a Video
 * through Video.DataHelp.LoadVideo or GetVideoBySql. Video_Search gets its FROM, WHERE and ORDER
 * BY text from GetSearchVideosSQL and binds the parameters that this text refers to.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using MySql.Data.MySqlClient;
namespace Spaces.Data
{
    public partial class MySqlDataProvider:ISpacesProvider
    {
        /// <summary>
        /// Inserts a video through the Video_Create stored procedure and returns the first column
        /// of the first row the procedure yields, or -1 if it yields no row. The ?VideoID output
        /// parameter is declared, but its value is never read back.
        /// </summary>
        public int Video_Create(Video.Video v)
        {
            using (MySqlConnection conn = GetMySqlConnection())
            {
                
                            MySqlCommand command = new MySqlCommand("Video_Create", conn);
                command.CommandType = CommandType.StoredProcedure;
        
                MySqlParameter parmVideoID = command.Parameters.Add("?VideoID", MySqlDbType.Int32);
                parmVideoID.Direction = ParameterDirection.Output;
                
                MySqlParameter parmServerID = command.Parameters.Add("?ServerID", MySqlDbType.Int32,4);
                parmServerID.Value = v.ServerID;
   
                MySqlParameter parmAccount = command.Parameters.Add("?Account",  MySqlDbType.VarChar,50);
                parmAccount.Value = v.Account;
              
                MySqlParameter parmTitle = command.Parameters.Add("?Title",  MySqlDbType.VarChar,255);
                parmTitle.Value =v.Title;
                
                MySqlParameter parmContent = command.Parameters.Add("?Content",  MySqlDbType.Text);
                parmContent.Value =v.Content;
                
                MySqlParameter parmFileName = command.Parameters.Add("?FileName",  MySqlDbType.VarChar);
                parmFileName.Value =v.FileName;
                
                MySqlParameter parmExtension= command.Parameters.Add("?Extension",  MySqlDbType.VarChar);
                parmExtension.Value = v.Extension;

                MySqlParameter parmImage = command.Parameters.Add("?Image",  MySqlDbType.VarChar);
                parmImage.Value = v.Image;

                MySqlParameter parmVideoTags = command.Parameters.Add("?Tags",  MySqlDbType.VarChar,255);
                // Tags go to the database as the single string that Utils.TagsToString builds, and
                // the parameter is limited to 255 characters.
                parmVideoTags.Value =Utils.TagsToString(v.Tags);
                
                MySqlParameter parmStatus = command.Parameters.Add("?Status",  MySqlDbType.Int32);
                parmStatus.Value = v.Status;
                
                MySqlParameter parmReplyCount = command.Parameters.Add("?ReplyCount",  MySqlDbType.Int32);
                parmReplyCount.Value = v.ReplyCount;
                
                MySqlParameter parmHits = command.Parameters.Add("?Hits",  MySqlDbType.Int32);
                parmHits.Value = v.Hits;

                MySqlParameter parmSourceType = command.Parameters.Add("?SourceType",  MySqlDbType.Int32);
                parmSourceType.Value = v.SourceType;
                MySqlParameter parmDateAdded = command.Parameters.Add("?DateAdded",  MySqlDbType.DateTime);
                parmDateAdded.Value = v.DateAdded;
                
                conn.Open();
                // ExecuteReader is used instead of ExecuteNonQuery because the new ID is taken
                // from a result row.
                using (MySqlDataReader reader=command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        return reader.GetInt32(0);
                    }
                }
                return -1;      
            }            
        }

        /// <summary>
        /// Overwrites the stored columns of the row whose VideoID matches v.VideoID. Status and
        /// DateAdded are not in the SET list, so they keep their stored values.
        /// </summary>
        public void Video_Update(Video.Video v)
        {
            string sql = @"UPDATE  video_items
   SET ServerID = ?ServerID
      ,Account = ?Account
      ,Title = ?Title
      ,Content = ?Content
      ,FileName = ?FileName
      ,Extension =?Extension
      ,Image = ?Image
      ,Tags = ?Tags
      ,ReplyCount =?ReplyCount
      ,Hits = ?Hits
      ,SourceType = ?SourceType
     
 WHERE VideoID=?VideoID";

            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("?ServerID", v.ServerID);
                cmd.Parameters.AddWithValue("?Account", v.Account);
                cmd.Parameters.AddWithValue("?Title", v.Title);
                cmd.Parameters.AddWithValue("?Content", v.Content);
                cmd.Parameters.AddWithValue("?FileName", v.FileName);
                cmd.Parameters.AddWithValue("?Extension", v.Extension);
                cmd.Parameters.AddWithValue("?Image", v.Image);
                cmd.Parameters.AddWithValue("?Tags", Utils.TagsToString(v.Tags));
                cmd.Parameters.AddWithValue("?ReplyCount", v.ReplyCount);
                cmd.Parameters.AddWithValue("?Hits", v.Hits);
                // The SourceType enum is cast to int so that its number is stored, as the INSERT's
                // Int32 parameter expects.
                cmd.Parameters.AddWithValue("?SourceType", (int)v.SourceType);
                cmd.Parameters.AddWithValue("?VideoID", v.VideoID);
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes the video row and then, in a second statement, the comments whose EntityID is
        /// that video and whose CommentType is Video. If the video row does not exist, both deletes
        /// simply affect no rows.
        /// </summary>
        public void Video_Delete(int videoID)
        {
            string sql = string.Format("DELETE FROM  video_items WHERE videoID={0}", videoID);
            this.ExecuteNonQuery(sql);

            sql = string.Format("DELETE FROM  tbl_comments WHERE EntityID={0} and CommentType={1}", videoID, (int)CommentType.Video);
            this.ExecuteNonQuery(sql);
        }

        public Video.Video Video_Get(int videoID)
        {
            // The integer ID is formatted straight into the SQL text. GetVideoBySql runs the query
            // and builds the Video from the result.
            string sql = "SELECT *  FROM  video_items  where  VideoID =" + videoID;

            return this.GetVideoBySql(sql);
        }

        /// <summary>
        /// Returns up to count videos for one account, newest DateAdded first. For example, count 5
        /// gives "limit 0,5", which starts at row 0 and returns at most 5 rows.
        /// </summary>
        public List<Video.Video> Video_GetVideoByAccount(string account, int count)
        {
            string sql = string.Format("SELECT   *  FROM video_items where Account=?Account order by DateAdded desc limit 0,{0}", count);
            List<Video.Video> list = new List<Video.Video>();
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("?Account", account);
                conn.Open();
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        list.Add(Video.DataHelp.LoadVideo(reader));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Runs two queries on the same command and connection. The first counts matches and stores
        /// the total in query.TotalRecords. The second fetches the requested page. If the count is
        /// below 1, an empty list is returned and the page query is skipped.
        /// </summary>
        public List<Video.Video> Video_Search(Video.VideoQuery query)
        {
            string sqlSearch = this.GetSearchVideosSQL(query);
            string sqlCount = string.Format("SELECT count(VideoID) {0}",sqlSearch);

            // The page offset is (PageIndex - 1) * PageSize, so PageIndex 3 with PageSize 10 gives
            // "limit 20,10". PageIndex is treated as starting at 1.
            string sql = string.Format("SELECT  * {0} limit {1},{2} ",sqlSearch
                 , (query.PageIndex - 1) * query.PageSize, query.PageSize);
            List<Video.Video> list = new List<Video.Video>();
            using (MySqlConnection conn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(sqlCount, conn);
                cmd.CommandType = CommandType.Text;
                // Name and Tag are wrapped in % so that the LIKE tests in GetSearchVideosSQL match
                // substrings, e.g. Name "cat" becomes "%cat%".
                cmd.Parameters.AddWithValue("?Name", "%" + query.Name + "%");
                cmd.Parameters.AddWithValue("?Tag", "%" + query.Tag + "%");
                cmd.Parameters.AddWithValue("?Account", query.Account);
                if (query.Tags != null)
                {
                    int i = 0;
                    foreach (string tag in query.Tags)
                    {
                        // Parameter names run ?TagName0, ?TagName1 and so on, in the same order as
                        // the placeholders GetSearchVideosSQL writes, so the two loops must stay
                        // in step.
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
                    if (query.TotalRecords<1)
                    {
                        return list;
                    }
                }
                // The parameters added for the count query are kept and reused, because the page
                // query is built from the same fragment.
                cmd.CommandText = sql;
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        list.Add(Video.DataHelp.LoadVideo(reader));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Builds the shared " FROM ... WHERE ... ORDER BY" fragment used by both search queries.
        /// It starts with "WHERE 1=1" so that every filter can be appended as " and ...", whichever
        /// filters are present.
        /// </summary>
        private string GetSearchVideosSQL(Video.VideoQuery query)
        {
            StringBuilder where = new StringBuilder();
            where.Append(" FROM `video_items`    WHERE 1=1 ");

            // The date range is formatted into the SQL with the invariant culture and is exclusive
            // at both ends.
            if (query.SearchDateCreated)
            {
                where.AppendFormat(CultureInfo.InvariantCulture, " and  `DateAdded`>'{0:yyyy-MM-dd HH:mm:ss}' and  `DateAdded`<'{1:yyyy-MM-dd HH:mm:ss}' ", query.StartDateCreated, query.EndDateCreated);
            }
            if (!string.IsNullOrEmpty(query.Name))
            {
                where.Append(" and `title` like  ?Name ");
            }

            if (!string.IsNullOrEmpty(query.Tag))
            {
                where.Append(" and `Tags` like  ?Tag ");
            }
            if (!string.IsNullOrEmpty(query.Account))
            {
                where.Append(" and `Account`= ?Account ");
            }

            // Builds a list of placeholders such as "?TagName0,?TagName1" and then removes the
            // trailing comma. The Count > 0 check makes sure there is a comma to remove.
            if (query.Tags != null && query.Tags.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                int i = 0;
                foreach (string tag in query.Tags)
                {
                    sb.AppendFormat("?TagName{0},", i++);
                }
                sb.Remove(sb.Length - 1, 1);
                where.AppendFormat("and VideoID in(SELECT `EntityID` FROM  `view_tags` where TagType=16 and TagName in({0}))",  sb.ToString());
            }

            // If SortBy matches none of these cases, no ORDER BY clause is written, but the asc or
            // desc below is still appended.
            switch (query.SortBy)
            {
                case Video.SortVideosBy.DateCreated:
                    where.Append(" order by  `DateAdded` ");
                    break;
                case Video.SortVideosBy.Account:
                    where.Append(" order by  `Account` ");
                    break;
                case Video.SortVideosBy.Name:
                    where.Append(" order by  `Title` ");
                    break;
                case Video.SortVideosBy.ReplyCount:
                    where.Append(" order by `ReplyCount`");
                    break;
                case Video.SortVideosBy.Hits:
                    where.Append(" order by `Hits`");
                    break;
            }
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
        /// The increment happens in SQL, so the database adds one to the stored count in a single
        /// statement instead of reading the value and writing it back.
        /// </summary>
        public void Video_AddHits(int videoID)
        {
            string sql = string.Format("UPDATE  video_items SET  Hits = Hits+1 WHERE VideoID={0}", videoID);
            this.ExecuteNonQuery(sql);
        }
    }

}
