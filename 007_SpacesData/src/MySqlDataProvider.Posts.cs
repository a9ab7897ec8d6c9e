using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using MySql.Data.MySqlClient;
using System.Text;
using Spaces;
using Spaces.Blog;
using Spaces.Club;

namespace Spaces.Data
{
	public partial class MySqlDataProvider : ISpacesProvider,IRoleProvider,IPermissionProvider,IPhotoProvider, IClubProvider,IClubActivtity,IBankDataProvider
	{
        private string connection=string.Empty;

        /// <summary>
        /// 获取留言或者回复列表
        /// </summary>
        public BlogTopic GetBlogTopic(PagedFeedBack p, out int TotalRecords)
        {
            BlogTopic post = new BlogTopic();
            using (MySqlConnection con = GetMySqlConnection())
            {
                con.Open();
                MySqlCommand cmd = new MySqlCommand("", con);

                cmd.CommandText = string.Format(@"SELECT 	c.*,bc.Account	FROM  `blog_content` c inner join blog_config bc on (c.blogID=bc.blogID)
	WHERE 
		c.`ID`={0}", p.ParentID);
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        post.Topic = DataHelp.LoadWeblogPost(reader);
                    }
                }
                cmd.CommandText = "SELECT `Rank`,count(*) as NumOfPeople FROM `tbl_rank` where `EntityID`=?EntityID and `Type`=?Type group by `Rank` order by `Rank`";
                cmd.Parameters.Add("?EntityID", MySqlDbType.Int32).Value = p.ParentID;
                cmd.Parameters.Add("?Type", MySqlDbType.Int32).Value = (int)TagType.BlogTopic;
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        post.Ranks.Add(new RankInfo(Convert.ToInt32(reader["Rank"]), Convert.ToInt32(reader["NumOfPeople"])));
                    }
                }
                cmd.Parameters.Clear();
                if (p.PageIndex == 1)
                {
                    cmd.CommandText = string.Format(
@"UPDATE blog_content
SET    blog_content.WebCount=blog_content.WebCount+1   , blog_content.WebLastUpdated=now()
WHERE blog_content.ID={0}", p.ParentID);
                    cmd.ExecuteNonQuery();
                }


                cmd.CommandText = string.Format(
                    @"SELECT 	count(*)	FROM  `blog_content` where `parentID`={0}", p.ParentID);
                TotalRecords = Convert.ToInt32(cmd.ExecuteScalar());

                string sql = string.Format(
@"SELECT `ID`,`Author`,`Title`,`Text` as Content,`PostType`,`ParentID`,`Title`,`Text`,`TitleUrl`,`DateAdded`,'' as Account 	FROM  `blog_content` where `parentID`={0} order by `ID` desc", p.ParentID);
                sql += string.Format(" limit {0},{1}",  p.PageSize * (p.PageIndex - 1), p.PageSize);
                cmd.CommandText = sql;
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        post.Comments.Add(DataHelp.LoadBlogComment(reader));
                    }
                }
            }

            return post;
        }

       
        public WeblogPost GetPost(int postID,int blogID)
        {
            WeblogPost wl = null;           
            using (MySqlConnection cn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("blog_GetPostByID", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?PostID", MySqlDbType.Int32).Value = postID;
                cn.Open();
                using (MySqlDataReader r = cmd.ExecuteReader())
                    if (r.Read())
                    {
                        wl = DataHelp.LoadWeblogPost(r);
                    }
                return wl;
            }

        }

        public List<WeblogPost> GetPagedPost(PagedPost p, out int TotalRecords)
        {
            List<WeblogPost> list = new List<WeblogPost>();
            StringBuilder sb = new StringBuilder();
            sb.Append(@"select count(*) from view_content v  where 1=1 ");
            if (p.PostType != 0)
            {
                sb.AppendFormat(" and v.PostType={0} ", (int)p.PostType);
            }
            if (p.CategoryID > 0)
            {
                sb.AppendFormat(" and v.CategoryID={0}", p.CategoryID);
            }
            if (p.Hidden)
            {
                sb.Append(" and v.Hidden=0");
            }
            if (p.BlogID > 0)
            {
                sb.AppendFormat(" and v.blogID={0}", p.BlogID);
            }

            using (MySqlConnection cn = GetMySqlConnection())
            {
                cn.Open();
                MySqlCommand cmd = new MySqlCommand(sb.ToString(), cn);
                cmd.CommandType = CommandType.Text;
                TotalRecords =Convert.ToInt32(cmd.ExecuteScalar());
                sb.Remove(0, sb.Length);
                sb.Append(@"select * from view_content v where 1=1 ");
                if (p.PostType != 0)
                {
                    sb.AppendFormat(" and v.PostType={0} ", (int)p.PostType);
                }
                if (p.CategoryID > 0)
                {
                    sb.AppendFormat(" and v.CategoryID={0}", p.CategoryID);
                }
                if (p.Hidden)
                {
                    sb.Append(" and v.Hidden=0  ");
                }
                if (p.BlogID > 0)
                {
                    sb.AppendFormat(" and v.blogID={0}", p.BlogID);
                }

                sb.AppendFormat(" order by v.id desc limit {0},{1}", p.PageSize * (p.PageIndex - 1), p.PageSize);
                cmd.CommandText = sb.ToString();
                using (MySqlDataReader r = cmd.ExecuteReader())
                {
                    while (r.Read())
                    {
                        list.Add(DataHelp.LoadWeblogPost(r));
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// 保存文章
        /// </summary>
        public int CreatePost(WeblogPost blog)
        {
            using (MySqlConnection cn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("Blog_Insert_Content", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?ID", MySqlDbType.Int32).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("?BlogID", MySqlDbType.Int32).Value = blog.BlogID;
                cmd.Parameters.Add("?Title", MySqlDbType.VarChar,255).Value = blog.Title;
                cmd.Parameters.Add("?TitleUrl", MySqlDbType.VarChar, 255).Value = blog.TitleUrl;
                cmd.Parameters.Add("?SourceName", MySqlDbType.VarChar, 255).Value = blog.SourceName;
                cmd.Parameters.Add("?Text", MySqlDbType.String).Value = blog.Text;
                cmd.Parameters.Add("?PostType", MySqlDbType.Int32).Value = (int)blog.PostType;
                cmd.Parameters.Add("?EnableComment", MySqlDbType.Int16).Value = blog.EnableComment ? 1 : 0;
                cmd.Parameters.Add("?Hidden", MySqlDbType.Int16).Value = blog.Hidden ? 1 : 0;
                cmd.Parameters.Add("?Price", MySqlDbType.Int32).Value = blog.Price;
                cmd.Parameters.Add("?Author", MySqlDbType.VarChar, 50).Value = blog.Author;
                cmd.Parameters.Add("?Tags", MySqlDbType.VarChar, 255).Value = Utils.TagsToString(blog.Tags);
                cmd.Parameters.Add("?DateAdded", MySqlDbType.DateTime).Value = blog.DateAdded;
                cmd.Parameters.Add("?ParentID", MySqlDbType.Int32).Value = blog.ParentID;
                cn.Open();
                int id = 0;
                using (MySqlDataReader r = cmd.ExecuteReader())
                {
                    if (r.Read())
                    {
                        id = r.GetInt32(0);
                    }
                    else
                    {
                        return -1;
                    }
                }
                cmd.Parameters.Clear();
                if (blog.Tags.Count > 0)
                {
                    for (int i = 0; i < blog.Tags.Count; i++)
                    {
                        CreateTag(cmd, blog.Tags[i], id, TagType.Topic);
                    }
                }
                return id;
            }
        }

        private void DelTag(MySqlCommand cmd, int entityID, TagType tagType)
        {
            cmd.CommandText = "spaces_DelEntityTag";
            cmd.Parameters.Clear();
            cmd.Parameters.Add("?EntityID", MySqlDbType.Int32);
            cmd.Parameters.Add("?TagType", MySqlDbType.Int32);

            cmd.Parameters["?EntityID"].Value = entityID;
            cmd.Parameters["?TagType"].Value = tagType;
            cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// 创建标签
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="tag"></param>
        /// <param name="entityID"></param>
        /// <param name="tagType"></param>
        private void CreateTag(MySqlCommand cmd, string tag, int entityID, TagType tagType)
        {
            cmd.CommandText = "Spaces_CreateTag";
            cmd.Parameters.Clear();
            cmd.Parameters.Add("?Tag", MySqlDbType.VarChar);
            cmd.Parameters.Add("?EntityID", MySqlDbType.Int32);
            cmd.Parameters.Add("?TagType", MySqlDbType.Int32);

            cmd.Parameters["?Tag"].Value = tag;
            cmd.Parameters["?EntityID"].Value = entityID;
            cmd.Parameters["?TagType"].Value = tagType;
            cmd.ExecuteNonQuery();

        }

        /// <summary>
        /// 保存文章和分类
        /// </summary>
        public int CreatePost(WeblogPost blog, List<Link> list)
        {
            using (MySqlConnection cn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("Blog_Insert_Content", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?ID", MySqlDbType.Int32).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("?BlogID", MySqlDbType.Int32).Value = blog.BlogID;
                cmd.Parameters.Add("?Title", MySqlDbType.VarChar, 255).Value = blog.Title;
                cmd.Parameters.Add("?TitleUrl", MySqlDbType.VarChar, 255).Value = blog.TitleUrl;
                cmd.Parameters.Add("?SourceName", MySqlDbType.VarChar, 255).Value = blog.SourceName;
                cmd.Parameters.Add("?Text", MySqlDbType.String).Value = blog.Text;
                cmd.Parameters.Add("?PostType", MySqlDbType.Int32).Value = (int)blog.PostType;
                cmd.Parameters.Add("?EnableComment", MySqlDbType.Int16).Value = blog.EnableComment ? 1 : 0;
                cmd.Parameters.Add("?Hidden", MySqlDbType.Int16).Value = blog.Hidden ? 1 : 0;
                cmd.Parameters.Add("?Price", MySqlDbType.Int32).Value = blog.Price;
                cmd.Parameters.Add("?Author", MySqlDbType.VarChar, 50).Value = blog.Author;
                cmd.Parameters.Add("?Tags", MySqlDbType.VarChar, 255).Value = Utils.TagsToString(blog.Tags);
                cmd.Parameters.Add("?DateAdded", MySqlDbType.DateTime).Value = blog.DateAdded;
                cmd.Parameters.Add("?ParentID", MySqlDbType.Int32).Value = blog.ParentID;
                cn.Open();
                int id = 0;
                using (MySqlDataReader r = cmd.ExecuteReader())
                {
                    if (r.Read())
                    {
                        id = r.GetInt32(0);
                    }
                    else
                    {
                        return -1;
                    }
                }
                cmd.Parameters.Clear();
                if (blog.Tags.Count > 0)
                {
                    for (int i = 0; i < blog.Tags.Count; i++)
                    {
                        CreateTag(cmd, blog.Tags[i], id, TagType.Topic);
                    }
                }
                foreach (Link l in list)
                {
                    l.PostID = id;
                    TopicToPutCategory(cmd, l);
                }

                return id;
            }
        }

        public int TopicsToPutCategory(List<Link> list)
        {
            using (MySqlConnection cn = GetMySqlConnection())
            {

                MySqlCommand cmd = new MySqlCommand("Blog_TopicToPutCategory", cn);
                cn.Open();
                foreach (Link l in list)
                {
                     TopicToPutCategory(cmd, l);
                }
                
            }
            return 1;
        }
        private void TopicToPutCategory(MySqlCommand cmd, Link l)
        {
            
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText="Blog_TopicToPutCategory";
            if(!cmd.Parameters.Contains("?CategoryID"))
                cmd.Parameters.Add("?CategoryID", MySqlDbType.Int32);
            if (!cmd.Parameters.Contains("?BlogID"))
                cmd.Parameters.Add("?BlogID", MySqlDbType.Int32);
            if (!cmd.Parameters.Contains("?PostID"))
                cmd.Parameters.Add("?PostID", MySqlDbType.Int32);
            
            cmd.Parameters["?CategoryID"].Value = l.CategoryID;
            cmd.Parameters["?BlogID"].Value = l.BlogID;
            cmd.Parameters["?PostID"].Value = l.PostID;
            cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// 更新文章分类
        /// </summary>
        public int UpdateBlogCategory(BlogCategory bc)
        {
            using (MySqlConnection cn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("blog_UpdateCategory", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?CategoryID", MySqlDbType.Int32).Value = bc.CategoryID;
                cmd.Parameters.Add("?BlogID", MySqlDbType.Int32).Value = bc.BlogID;
                cmd.Parameters.Add("?Title", MySqlDbType.VarChar,255).Value = bc.Title;
                cmd.Parameters.Add("?Active",MySqlDbType.Bit).Value = bc.IsActive;
                cmd.Parameters.Add("?CategoryType",MySqlDbType.Int16).Value = bc.CategoryType;
                cmd.Parameters.Add("?Description", MySqlDbType.String).Value = bc.Description;
                cmd.Parameters.Add("?ParentID", MySqlDbType.Int32).Value = bc.ParentID;
                cn.Open();

                return cmd.ExecuteNonQuery();
            }
        }

        public BlogCategory GetBlogCategory(int categoryID)
        {
            BlogCategory bc = null;
            using (MySqlConnection cn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("blog_GetBlogCategory", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?CategoryID", MySqlDbType.Int32).Value = categoryID;
                cn.Open();
                using (MySqlDataReader r = cmd.ExecuteReader())
                    if (r.Read())
                        bc = DataHelp.LoadBlogCategory(r);
                return bc;
            }
        }

        public int DelBlogCategory(int categoryID)
        {
            using (MySqlConnection cn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("blog_DelCategory", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?CategoryID", MySqlDbType.Int32).Value = categoryID;
                cn.Open();

                return cmd.ExecuteNonQuery();
            }
        }

        public List<BlogCategory> GetBlogCategoryByAccount(string account)
        {
            List<BlogCategory> list = new List<BlogCategory>();
            using (MySqlConnection cn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("blog_GetBlogCategoryByAccout", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?Account", MySqlDbType.VarChar,50).Value = account;
                cn.Open();               
                using (MySqlDataReader r = cmd.ExecuteReader())
                    while (r.Read())
                        list.Add(DataHelp.LoadBlogCategory(r));
                return list;
            }
        }

        public List<BlogComment> GetAllPagedFeedBack(PagedFeedBack p, out int TotalRecords)
        {
            List<BlogComment> comments = new List<BlogComment>();
            using (MySqlConnection con = GetMySqlConnection())
            {
                con.Open();
                MySqlCommand cmd = new MySqlCommand("", con);

                cmd.CommandText = string.Format(
                    @"SELECT 	count(*)	FROM  `blog_content` where `PostType`=8 and `BlogID`={0}", p.BlogID);
                TotalRecords = Convert.ToInt32(cmd.ExecuteScalar());

                string sql = string.Format(
@"SELECT c.`ID`,c.`Author`,c.`Title`,c.`Text` as Content,c.`PostType`,c.`ParentID`,c.`Title`,c.`Text`,c.`TitleUrl`,c.`DateAdded`,bc.Account 	FROM  `blog_content`
c inner join `blog_config` bc on (bc.BlogID=c.BlogID)
 where c.`PostType`=8 and c.`BlogID`={0} order by `ID` desc", p.BlogID);
                sql += string.Format(" limit {0},{1}",  p.PageSize * (p.PageIndex - 1), p.PageSize);
                cmd.CommandText = sql;
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        comments.Add(DataHelp.LoadBlogComment(reader));
                    }
                }
            }

            return comments;
        }

        public List<WeblogPost> GetPagedFeedBack(PagedFeedBack p, out int TotalRecords)
        {
            List<WeblogPost> wl = new List<WeblogPost>();
            using (MySqlConnection cn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("blog_GetPagedFeedBack", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?PageIndex", MySqlDbType.Int32).Value = p.PageIndex;
                cmd.Parameters.Add("?PageSize",MySqlDbType.Int32).Value = p.PageSize;
                cmd.Parameters.Add("?ParentID", MySqlDbType.Int32).Value = p.ParentID;
                cmd.Parameters.Add("?Count", MySqlDbType.Int32).Direction = ParameterDirection.Output;
                cn.Open();
                using (MySqlDataReader r = cmd.ExecuteReader())
                {
                    while (r.Read())
                    {
                        wl.Add(DataHelp.LoadWeblogPost(r));
                    }
                    r.NextResult();
                    TotalRecords = (int)cmd.Parameters["?Count"].Value;
                }
                return wl;
            }
        }
        /// <summary>
        /// 根据条件查询文章
        /// </summary>
        public List<WeblogPost> FindPosts(string sql )
        {
            List<WeblogPost> list = new List<WeblogPost>();
            using (MySqlConnection cn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand(sql, cn);
                cmd.CommandType = CommandType.Text;
                cn.Open();
                using (MySqlDataReader r = cmd.ExecuteReader())
                    while (r.Read())
                        list.Add(DataHelp.LoadWeblogPost(r));
                return list;
            }
        }
        /// <summary>
        /// 创建文章分类
        /// </summary>
        public int CreateBlogCategory(BlogCategory bc)
        {
            using (MySqlConnection cn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("blog_InsertCategory", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?CategoryID", MySqlDbType.Int32).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("?BlogID", MySqlDbType.Int32).Value = bc.BlogID;
                cmd.Parameters.Add("?Title", MySqlDbType.VarChar, 255).Value = bc.Title;
                cmd.Parameters.Add("?Active", MySqlDbType.Int16).Value = bc.IsActive ? 1 : 0;
                cmd.Parameters.Add("?CategoryType", MySqlDbType.Int16).Value = bc.CategoryType;
                cmd.Parameters.Add("?Description", MySqlDbType.String).Value = bc.Description;
                cmd.Parameters.Add("?ParentID", MySqlDbType.Int32).Value = bc.ParentID;

                cn.Open();

                return Convert.ToInt32(cmd.ExecuteScalar());
            }
        }
        public List<BlogCategory> GetBlogCategoryByBlogID(int blogID)
        {
            List<BlogCategory> list = new List<BlogCategory>();
            using (MySqlConnection cn = GetMySqlConnection())
            {
                MySqlCommand cmd = new MySqlCommand("blog_GetBlogCategoryByBlogID", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("?BlogID", MySqlDbType.Int32).Value = blogID;
                cn.Open();
                using (MySqlDataReader r = cmd.ExecuteReader())
                    while (r.Read())
                        list.Add(DataHelp.LoadBlogCategory(r));
                return list;
            }

        }


        /// <summary>
        /// 公共的MySQL连接
        /// </summary>
        private MySqlConnection GetMySqlConnection()
        {
            try
            {
                SpacesContext.Current.AddQuery();
#if DEBUG
                if (SpacesContext.Current.Context.Request.QueryString["DebugA"] != null)
                {
                    StackFrame stackFrame = new StackFrame(1, true);
                    stackFrame.GetMethod();
                    string path = string.Format("文件:{0}<br/>行:{1}列:{2}<br/>", stackFrame.GetFileName(), stackFrame.GetFileLineNumber(),stackFrame.GetFileColumnNumber());
                    SpacesContext.Current.Context.Response.Write(path);
                    SpacesContext.Current.Context.Response.Write(string.Format("调用者:{0}　,执行时间:{1}豪秒<BR/><BR/>,", stackFrame.GetMethod().Name, SpacesContext.Current.Stopwatch.ElapsedMilliseconds));
                }
#endif
                return new MySqlConnection(this.connection);
            }
            catch
            {
                throw new Exception("MYSQL Connection String is invalid.");
            }
        }

        public MySqlDataProvider(string databaseOwner, string connectionString)
		{
            this.connection = connectionString;
		}
	}
}
