/*
 * Static mappers copy the current row of an IDataReader into entity objects for clubs, blogs,
 * permissions, comments, friends, messages, settings, files, links, photos, forums, bank data and
 * orders. Each Load method reads named columns and returns or fills one object; none of them
 * advances, rewinds or closes the reader, so the caller must have moved it onto a row first. Most
 * columns use direct casts that throw when a value is DBNull or of another type. Nullable columns
 * are checked against DBNull, flag columns are accepted as bool or number, and columns that only
 * some queries return sit in try/catch blocks. Link building reads SpacesContext.Current and
 * Globals, and site settings are rebuilt from a binary blob through a binder that limits which
 * types may load.
 */
using System;
using System.Collections;
using System.Text;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using Spaces;
using Spaces.Blog;
using Spaces.BBS;
using Spaces.Club;
using Spaces.Bank;
using Spaces.Group;
using Spaces.Payment;

namespace Spaces
{
    /// <summary>
    /// Every member is static and no field holds state, so calls may come in any order. The only
    /// outside inputs are SpacesContext.Current, the Globals URL builders and Config.GetConfig(),
    /// all read at call time.
    /// </summary>
    public class DataHelp
    {
        #region  俱乐部

         /// <summary>
         /// GroupId is read from the ClubID column, so a query that feeds this method must expose
         /// the club key under that name. Both casts throw InvalidCastException when the value is
         /// DBNull.
         /// </summary>
         public static GroupInfo LoadGroupInfo(IDataReader dr)
         {
             GroupInfo g = new GroupInfo();
             g.GroupId = (int)dr["ClubID"];
             g.Name =(string)dr["Name"];
             return g;
         }
        #endregion
        #region 博客

        /// <summary>
        /// Maps a blog comment and builds an anchor link to it. The link is the view page of the
        /// parent post with the comment's own ID as the fragment. For ParentID 10 and ID 42, it is
        /// whatever BlogView returns for post 10, followed by "#42". An empty Account gives "#".
        /// </summary>
        public static BlogComment LoadBlogComment(IDataReader dr)
        {
            BlogComment c = new BlogComment();
            c.Author =(string)dr["Author"];
            c.Content = (string)dr["Text"];
            c.DateAdded = (DateTime)dr["DateAdded"];
            c.ID = (int)dr["ID"];
            // The value is unboxed as int and then cast. An int with no matching PostType member
            // still converts without error.
            c.PostType = (PostType)(int)dr["PostType"];
            c.Title = (string)dr["Title"];
            c.TitleUrl = (string)dr["TitleUrl"];
            c.ParentID = (int)dr["ParentID"];

            // The direct cast throws for DBNull. Rows for comments without an account must
            // therefore carry an empty string, which is the case that yields the "#" link.
            string account = (string)dr["Account"];
            if (account != string.Empty)
            {
                // The WebSite and Wap checks are separate ifs that each pick their own URL
                // builder. If the current context is neither, Link is never assigned for a
                // non-empty account.
                if (SpacesContext.Current.ContextType == ContextType.WebSite)
                    c.Link = string.Format("{0}#{1}", Globals.GetSiteUrls().BlogView(account, c.ParentID), c.ID);
                if (SpacesContext.Current.ContextType == ContextType.Wap)
                {
                    c.Link = string.Format("{0}#{1}", Globals.GetWapSiteUrls().BlogView(account, c.ParentID), c.ID);
                }
            }
            else
                c.Link = "#";
            return c;
        }
      /// <summary>
      /// Fills a RankDetail that the caller already owns instead of creating one. A null target
      /// returns at once without touching the reader. Only these four fields are written; any other
      /// field of the object keeps its current value.
      /// </summary>
      public static void LoadRankDetail(RankDetail rd, IDataReader dr)
        {
            if (rd == null)
                return;
            rd.EntityID = (int)dr["EntityID"];
            rd.Owner = (string)dr["Owner"];
            rd.Title = (string)dr["Title"];
            rd.DateAdded = (DateTime)dr["DateAdded"];
        }
        /// <summary>
        /// Active is fixed at 1 rather than read from the row. EntityType comes from the Type
        /// column as a TagType. Every column uses a direct cast, so none of them may be DBNull.
        /// </summary>
        public static RankItem LoadRankItem(IDataReader dr)
        {
            RankItem ri = new RankItem();
            ri.Account = (string)dr["Account"];
            ri.Active = 1;
            ri.AvatarImage = (string)dr["AvatarImage"];
            ri.City =(string)dr["City"];
            ri.DateAdded =(DateTime) dr["DateAdded"];
            ri.DateUpdated =(DateTime) dr["DateUpdated"];
            ri.Email =(string)dr["Email"];
            ri.EntityType = (TagType)(int)dr["Type"];
            ri.Gender = (Gender)(int)dr["Gender"];
            ri.NickName = (string)dr["NickName"];
            ri.Rank = (int)dr["Rank"];
            ri.Username = (string)dr["Username"];
            return ri;
        }




        /// <summary>
        /// Active may arrive as a bool or as a number. For a number, only exactly 1 counts as
        /// active, so 0 or 2 give false. ParentID and Description keep their defaults when the
        /// column is null.
        /// </summary>
        public static BlogCategory LoadBlogCategory(IDataReader dr)
        {
            BlogCategory blogcategory = new BlogCategory();
            blogcategory.BlogID =(int) dr["BlogID"];
            blogcategory.CategoryID = (int)dr["CategoryID"];
            blogcategory.Title =(string)dr["Title"];
            if (dr["Active"] is bool)
                blogcategory.IsActive =(bool) dr["Active"];
            else
                blogcategory.IsActive =1==Convert.ToInt32(dr["Active"]);
            // The value is unboxed as byte before the enum cast, so the column must come back as a
            // byte, such as a tinyint. A boxed int here throws InvalidCastException.
            blogcategory.CategoryType=(BlogCategoryType)(byte)dr["CategoryType"];

            if (dr["ParentID"] != DBNull.Value)
            {
                blogcategory.ParentID = (int)dr["ParentID"];
            }
            if (dr["Description"] != DBNull.Value)
            {
                blogcategory.Description = (string)dr["Description"];
            }
            return blogcategory;
        }

        /// <summary>
        /// Required columns are read first, then nullable ones guarded by DBNull checks, then
        /// optional ones inside try blocks. Columns that only articles and blog posts carry come
        /// next, and SetUrlPattern runs last to derive Link from fields already set.
        /// </summary>
        public static WeblogPost LoadWeblogPost(IDataReader dr)
        {
            WeblogPost p = new WeblogPost();
            p.BlogID = (int)dr["BlogID"];
            p.Author = (string)dr["Author"];
            p.DateAdded = (DateTime)dr["DateAdded"];
            p.DateUpdated = (DateTime)dr["DateUpdated"];
            p.FeedBackCount = (int)dr["FeedBackCount"];
            p.ID = (int)dr["ID"];
            p.ParentID = (int)dr["ParentID"];
            p.PostType = (PostType)(int)dr["PostType"];
            // Null text becomes an empty string, so Text is never null after this method.
            // TitleUrl, SourceName, WebCount and AggCount instead keep their defaults when null.
            if (DBNull.Value != dr["Text"])
                p.Text = (string)dr["Text"];
            else
                p.Text = string.Empty;
            p.Title = (string)dr["Title"];

            if (dr["TitleUrl"] != DBNull.Value)
                p.TitleUrl = (string)dr["TitleUrl"];
            if (dr["SourceName"] != DBNull.Value)
                p.SourceName = (string)dr["SourceName"];
            if (dr["WebCount"] != DBNull.Value)
            {
                p.WebCount = (int)dr["WebCount"];
            }

            if (dr["AggCount"] != DBNull.Value)
            {
                p.AggCount = (int)dr["AggCount"];
            }
            // Unlike WebCount and AggCount, WebLastUpdated is cast directly, so the column must be
            // non-null.
            p.WebLastUpdated = (DateTime)dr["WebLastUpdated"];



            // Tags are parsed by Utils.GetTags only when the column is not null; otherwise Tags
            // keeps its default.
            if (dr["tags"] != DBNull.Value)
            {
                p.Tags = Utils.GetTags((string)dr["tags"]);
            }
            // The catch covers a result without a NickName column and also a DBNull value, because
            // casting DBNull to string throws. In either case the author name stands in as the
            // nickname.
            try
            {
                p.NickName = (string)dr["NickName"];
            }
            catch
            {
                p.NickName = p.Author;
            }
            // A missing or null AvatarImage is swallowed, and the property keeps its default.
            try
            {
                p.AvatarImage = (string)dr["AvatarImage"];
            }
            catch { }

            // Account, EnableComment, Hidden and Price are read only for Article and BlogPost
            // rows. Queries for other post types need not return these columns, and for those
            // types the fields keep their defaults.
            if (p.PostType == PostType.Article || p.PostType == PostType.BlogPost)
            {
                p.Account = (string)dr["Account"];
                // Both flags accept a bool or a number. With a number, 1 means true and any other
                // value means false.
                if (dr["EnableComment"] is bool)
                    p.EnableComment = (bool)dr["EnableComment"];
                else
                    p.EnableComment = 1 == Convert.ToInt32(dr["EnableComment"]);
                if (dr["Hidden"] is bool)
                    p.Hidden = (bool)dr["Hidden"];
                else
                    p.Hidden = 1 == Convert.ToInt32(dr["Hidden"]);
                p.Price = (int)dr["Price"];
            }
            // MaxRankNum and Point fall back to 0 when the column is absent or null. Point is
            // looked up under the lower-case name "point".
            try
            {
                p.MaxRankNum = (int)dr["MaxRankNum"];
            }
            catch
            {
                p.MaxRankNum = 0;
            }

            try
            {
                p.Point = (int)dr["point"];
            }
            catch
            {
                p.Point = 0;
            }
            // Must stay after every assignment above, because it reads PostType, Account, ID and
            // ParentID. For BlogPost rows it needs Account, which is only set inside the
            // Article/BlogPost branch.
            SetUrlPattern(p);
            return p;
        }





        /// <summary>
        /// Active and NewWindow are cast straight to bool rather than going through the
        /// bool-or-number handling used elsewhere, so these columns must come back as non-null
        /// bools. LinkID keeps its default when null.
        /// </summary>
        public static Link LoadLink(IDataReader dr)
        {
            Link l = new Link();
            l.BlogID = (int)dr["BlogID"];
            l.CategoryID = (int)dr["CategoryID"];
            l.IsActive = (bool)dr["Active"];
            if (dr["LinkID"] != DBNull.Value)
                l.LinkID = (int)dr["LinkID"];
            l.NewWindow = (bool)dr["NewWindow"];
            l.PostID = (int)dr["PostID"];
            l.Updated = (DateTime)dr["Updated"];
            return l;
        }


        /// <summary>
        /// RefCount goes through Convert.ToInt32, so any numeric column type is accepted; a long
        /// count of 7 becomes 7. TagName must be a non-null string.
        /// </summary>
        public static TagItem LoadTagItem(IDataReader dr)
        {
            TagItem tag = new TagItem();
            tag.TagName =(string) dr["TagName"];
            tag.RefCount = Convert.ToInt32(dr["RefCount"]);
            return tag;
        }

        /// <summary>
        /// Chooses Link by post type. A BlogPost links to its own page under the post's Account,
        /// using the site or WAP builder to match the current context. PingTrack and Comment
        /// entries link to the parent post under the account of the current context rather than one
        /// from the row. Any other type, Article included, gets no Link here.
        /// </summary>
        private static void SetUrlPattern(WeblogPost entry)
        {
            switch (entry.PostType)
            {
                case PostType.BlogPost:
                    if (SpacesContext.Current.ContextType == ContextType.WebSite)
                        entry.Link = Globals.GetSiteUrls().BlogView(entry.Account, entry.ID);
                    if (SpacesContext.Current.ContextType == ContextType.Wap)
                        entry.Link = Globals.GetWapSiteUrls().BlogView(entry.Account, entry.ID);
                    break;
                case PostType.PingTrack:
                case PostType.Comment:
                    // This branch always uses the site URL builder, whatever the current context
                    // type.
                    entry.Link = Globals.GetSiteUrls().BlogView(SpacesContext.Current.Account, entry.ParentID);
                    break;
            }
        }


        #endregion

        #region 权限

        /// <summary>
        /// AllowMask is unboxed as long, so the column must hold a 64-bit integer; an int-typed
        /// column throws. The value is then cast to the Permission type with all 64 bits kept.
        /// </summary>
        public static PermissionBase LoadPermission(IDataReader dr)
        {
            PermissionBase p = new PermissionBase();
            p.RoleID = (int)dr["RoleID"];
            p.RoleName =(string) dr["RoleName"];
            p.ApplicationType =(ApplicationType) (int)dr["ApplicationType"];
            p.AllowMask = (Permission)(long)dr["AllowMask"];
            return p;
        }

        /// <summary>
        /// Overload that fills a PermissionBase the caller supplies; p is dereferenced directly, so
        /// null throws NullReferenceException. ApplicationType here comes from the ApplicationPath
        /// column, so the feeding query differs from the one used by the overload above.
        /// </summary>
        public static void LoadPermission(PermissionBase p, IDataReader reader)
        {
            p.RoleName =(string) reader["RoleName"];
            p.RoleID = (int)reader["RoleID"];
            p.ApplicationType = (ApplicationType)(int)reader["ApplicationPath"];
            p.AllowMask = (Permission)(long)reader["AllowMask"];
        }




        #endregion

        #region 评论

        /// <summary>
        /// BindType is taken from the Type column. Account and Ext use direct casts, so they must
        /// be non-null strings.
        /// </summary>
        public static AccountExt LoadAccountExt(IDataReader dr)
        {
            AccountExt act = new AccountExt();
            act.Account = (string)dr["Account"];
            act.BindType = (AccountBindType)(int)dr["Type"];
            act.Ext = (string)dr["Ext"];
            return act;

        }

        /// <summary>
        /// AuthorAccount is read only when IdentityType is Member; for other identity types it
        /// keeps its default. The columns read with "as string" (AuthorAccount, AuthorLink and
        /// Title) turn DBNull into null instead of throwing, while the other string columns must be
        /// non-null.
        /// </summary>
        public static Comment LoadComment(IDataReader dr)
        {
            Comment c = new Comment();
            c.ID = (int)dr["ID"];
            c.IdentityType = (IdentityType)(int)dr["IdentityType"];
            if (c.IdentityType == IdentityType.Member)
            {
                c.AuthorAccount = dr["AuthorAccount"] as string;
            }
            c.Owner =(string)dr["Owner"];
            c.Author = (string)dr["Author"];
            c.AuthorLink =dr["AuthorLink"] as string;
            c.CommentType = (CommentType)(int)dr["CommentType"];
            c.Content = (string)dr["Content"];
            c.DateAdded = (DateTime)dr["DateAdded"];
            c.EntityID = (int)dr["EntityID"];
            c.IPAddress =(string) dr["IPAddress"];
            c.Title = dr["Title"] as string;
            c.CommentStatus = (CommentStatus)(int)dr["CommentStatus"];
           
            return c;
        }

        #endregion

        #region 朋友

        /// <summary>
        /// The friend's account comes from the FAccount column. HomePage uses the configured
        /// DefaultDomain as a String.Format pattern with that account as {0}: a pattern "{0}.host"
        /// and account "abc" give "abc.host". A pattern that uses {1} or higher throws
        /// FormatException.
        /// </summary>
        public static Friend LoadFriend(IDataReader dr)
        {
            Friend friend = new Friend();

            friend.Account = (string)dr["FAccount"];
            friend.AvatarImage = dr["AvatarImage"]as string;
            friend.FriendType = (FriendType)(int)dr["FriendType"];
            friend.NickName = (string)dr["NickName"];
            
            friend.HomePage = string.Format(Config.GetConfig().DefaultDomain, friend.Account);
            friend.Title = dr["Title"] as string;
            return friend;
        }

        #endregion

        #region 消息

        /// <summary>
        /// For System messages FromAccount is set to the fixed text "[S]" and the FromAccount
        /// column is never read, so it may be null for those rows. Every other message type needs a
        /// non-null FromAccount. FromNickName becomes null when NickName is DBNull.
        /// </summary>
        public static Message LoadMessage(IDataReader dr)
        {
            Message m = new Message();
            m.Account = (string)dr["Account"];
            m.Body = (string)dr["Body"];
            m.MsgType = (MsgType)(int)dr["MessageType"];
            if (m.MsgType == MsgType.System)
                m.FromAccount = "[S]";
            else
                m.FromAccount = (string)dr["FromAccount"];
            m.Subject = (string)dr["Subject"];

            // Readed accepts a bool or a number; with a number, only 1 means read.
            if (dr["Readed"] is bool)
            {
                m.Readed = (bool)dr["Readed"];
            }
            else
            {
                m.Readed = 1 == Convert.ToInt32(dr["Readed"]);
            }
            m.ID = (int)dr["ID"];
            m.ReceiveDated = (DateTime)dr["ReceiveDated"];
            m.FromNickName = dr["NickName"] as string;
            return m;
        }

        #endregion

        #region  配置

        /// <summary>
        /// Rebuilds SiteSettings from the Settings blob. The bytes are copied into a MemoryStream,
        /// and the stream is rewound, because Write leaves the position at the end and Deserialize
        /// would otherwise start at end of stream. The BinaryFormatter resolves every type name
        /// through SettingsBinder. The result must be a Hashtable or the cast throws
        /// InvalidCastException, and any SerializationException from the binder or the formatter
        /// reaches the caller.
        /// </summary>
        public static SiteSettings LoadSiteSettings(IDataReader dr)
        {
            BinaryFormatter b = new BinaryFormatter();
            // The binder has to be assigned before Deserialize runs; only then does every type
            // named in the stream pass through BindToType.
            b.Binder = new SettingsBinder();
            SiteSettings settings = new SiteSettings();
            MemoryStream ms = new MemoryStream();
            // A null Settings column throws InvalidCastException at this cast, before any
            // deserialization starts.
            byte[] data = (byte[])dr["Settings"];
            ms.Write(data, 0, data.Length);
            ms.Position = 0;
            settings.Settings = (Hashtable)b.Deserialize(ms);
            if (dr["DisabledSpaces"] is bool)
                settings.DisabledSpaces = (bool)dr["DisabledSpaces"];
            else
                settings.DisabledSpaces = 1 == Convert.ToInt32(dr["DisabledSpaces"]);

            return settings;
        }

        /// <summary>
        /// Decides which types the formatter may create. After resolving the name, it allows any
        /// type from the assembly that holds DataHelp, plus core-library types in the System or
        /// System.Collections namespaces that are neither delegates nor
        /// DelegateSerializationHolder. Hashtable, String and Int32[] pass, while a
        /// System.Collections.Generic type fails the namespace test.
        /// </summary>
        private sealed class SettingsBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Passing false makes Type.GetType return null instead of throwing. That null is
                // then turned into the same SerializationException used for rejected types.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null)
                    throw new SerializationException("Type not allowed: " + typeName);
                // An array is judged by its element type, so String[] is checked as String. Only
                // one array level is unwrapped.
                Type element = type.IsArray ? type.GetElementType() : type;
                bool allowed = element.Assembly == typeof(DataHelp).Assembly
                    || (element.Assembly == typeof(object).Assembly
                        && (element.Namespace == "System" || element.Namespace == "System.Collections")
                        && !typeof(Delegate).IsAssignableFrom(element)
                        && element.FullName != "System.DelegateSerializationHolder");
                if (!allowed)
                    throw new SerializationException("Type not allowed: " + typeName);
                return type;
            }
        }
        #endregion

        #region 文件

        /// <summary>
        /// Limits and Password become empty strings when null. Description and Directory use direct
        /// casts, so they must be non-null.
        /// </summary>
        public static UserDirectory LoadUserDirectory(IDataReader dr)
        {
            UserDirectory userdir = new UserDirectory();
            userdir.DirectoryID = (int)dr["DirectoryID"];
            userdir.Account = (string)dr["Account"];
            userdir.Attribute = (DirAttribute)(int)dr["Attribute"];
            userdir.Created = (DateTime)dr["Created"];
            userdir.Description = (string)dr["Description"];
            userdir.Directory = (string)dr["Directory"];
            if (dr["Limits"] != DBNull.Value)
                userdir.Limits = (string)dr["Limits"];
            else
                userdir.Limits = string.Empty;
            userdir.ParentID = (int)dr["ParentID"];
            if (dr["Password"] != DBNull.Value)
                userdir.Password = (string)dr["Password"];
            else
                userdir.Password = string.Empty;
            userdir.Updated = (DateTime)dr["Updated"];
            return userdir;
        }

        /// <summary>
        /// Maps a user's space configuration and supplies fallbacks for nullable columns.
        /// AvatarImage, Server, Title and Description become empty strings, Theme becomes
        /// "Default", Language becomes "zh-CN", RootDirID becomes -1, and NickName falls back to
        /// Account. Every other column is cast directly and must be present and non-null.
        /// </summary>
        public static UserConfig LoadUserConfig(IDataReader dr)
        {
            UserConfig us = new UserConfig();
            us.Account = (string)dr["Account"];
            try{
            us.AvatarImage = (string)dr["AvatarImage"];
            }catch{
                us.AvatarImage = string.Empty;
            }
            if (dr["AvatarImage"] != DBNull.Value)
            {
                us.AvatarImage = (string)dr["AvatarImage"];
            }
            else
            {
                us.AvatarImage = string.Empty;
            }

            // A null DisabledComment means false. Otherwise the value may be a bool or a number,
            // and a number counts as true only when it is 1.
            if (DBNull.Value != dr["DisabledComment"])
            {

                if (dr["DisabledComment"] is bool)
                    us.DisabledComment = (bool)dr["DisabledComment"];
                else
                    us.DisabledComment = 1 == Convert.ToInt32(dr["DisabledComment"]);
            }
            else
                us.DisabledComment = false;
            us.GuestLimits = (string)dr["GuestLimits"];
            us.TotalSize = (int)dr["TotalSize"];
            us.Created = (DateTime)dr["Created"];
            us.Encoding = (int)dr["Encoding"];//int
            us.GroupID = (int)dr["GroupID"];//int
            us.GroupName = (string)dr["GroupName"];//string
            if (dr["Server"] != DBNull.Value)
                us.Server = (string)dr["Server"];
            else
                us.Server = string.Empty;

            if (dr["Title"] != DBNull.Value)
                us.Title = (string)dr["Title"];
            else
                us.Title = ("");

            if (dr["Theme"] != DBNull.Value)
                us.Theme = (string)dr["Theme"];
            else
                us.Theme = "Default";

            if (dr["Language"] != DBNull.Value)
                us.Language = (string)dr["Language"];
            else
                us.Language = "zh-CN";

            us.BlogID = (int)dr["BlogID"];//int
            // A null root directory is stored as -1, which keeps it apart from a real id of 0.
            if (dr["RootDirID"] != DBNull.Value)
            {
                us.RootDirID =(int) dr["RootDirID"];
            }
            else
                us.RootDirID = -1;
            us.FriendSet =(FriendSet) (int)dr["FriendSet"];
            if (dr["NickName"] != DBNull.Value)
            {
                us.NickName = (string)dr["NickName"];
            }
            else
            {
                us.NickName = us.Account;
            }
            us.EnableBlog = true;
            us.EnableDisk = true;
            us.ShowCommentCount = (int)dr["ShowCommentCount"];
            us.ShowPostCount = (int)dr["ShowPostCount"];
            if (dr["Description"] != DBNull.Value)
            {
                us.Description = (string)dr["Description"];
            }
            else
            {
                us.Description = string.Empty;
            }
            // Layout is set only for a non-null column, by converting the raw bytes with the cast
            // to UserLayout.
            if (dr["Layout"] != DBNull.Value)
            {
                us.Layout = (UserLayout)(byte[])dr["Layout"];
            }
            // Convert.ToInt32 accepts any numeric column type. An absent column, a DBNull value or
            // a non-numeric value falls back to PostShowMode.All, while a number with no matching
            // enum member still passes through.
            try
            {
                us.PostShowMode = (PostShowMode)Convert.ToInt32(dr["PostShowMode"]);
            }
            catch
            {
                us.PostShowMode = PostShowMode.All;
            }

            // These five flags are cast straight to bool, so unlike DisabledComment they must come
            // back as non-null bools.
            us.EnableAlbum = (bool)dr["EnableAlbum"];
            us.EnableBlog = (bool)dr["EnableBlog"];
            us.EnableDisk = (bool)dr["EnableDisk"];
            us.EnableMusic = (bool)dr["EnableMusic"];
            us.EnableVideo = (bool)dr["EnableVideo"];
            us.Timezone = (int)dr["Timezone"];

            us.DateFormat = (string)dr["DateFormat"];
            us.TimeFormat = (string)dr["TimeFormat"];

            us.SpaceVisitPermission = (SpaceVisitPermission)(int)dr["Permission"];
            return us;
        }
     
        /// <summary>
        /// Maps a user row. Nullable text columns become empty strings, except that City becomes
        /// "-1" and Answer keeps its default when null. Username, Account, Email, Password,
        /// Created, DateLastLogin and Gender are cast directly and must be non-null.
        /// </summary>
        public static User LoadUser(IDataReader dr)
        {

            User user = new User();
            user.Username = (string)dr["Username"];//string
            user.Account = (string)dr["Account"];//string 
            if (dr["Address"] != DBNull.Value)
                user.Address = (string)dr["Address"];
            else
                user.Address = string.Empty;
            if (dr["Country"] != DBNull.Value)
                user.Country = (string)dr["Country"];
            else
                user.Country = ("");
            if (dr["City"] != DBNull.Value)
                user.City = (string)dr["City"];
            else
                user.City = ("-1");
            user.Created = (DateTime)dr["Created"];//DateTime
            user.Email = (string)dr["Email"];
            if (dr["IDNumber"] != DBNull.Value)
                user.IdNumber = (string)dr["IdNumber"];
            else
                user.IdNumber = string.Empty;
            user.DateLastLogin = (DateTime)dr["DateLastLogin"];//DateTime
            if (dr["LastIP"] != DBNull.Value)
                user.LastIP = (string)dr["LastIP"];
            else
                user.LastIP = ("");
            if (dr["State"] != DBNull.Value)
                user.State = (string)dr["State"];
            else
                user.State = ("");
            user.Password = (string)dr["Password"];//string
            if (dr["Phone"] != DBNull.Value)
                user.Phone = (string)dr["Phone"];
            else
                user.Phone = string.Empty;
            if (dr["Question"] != DBNull.Value)
                user.Question = (string)dr["Question"];
            else
                user.Question = string.Empty;
            if (dr["Answer"] != DBNull.Value)
                user.Answer = (string)dr["Answer"];
            if (dr["RegIP"] != DBNull.Value)
                user.RegIP = (string)dr["RegIP"];
            else
                user.RegIP = string.Empty;
            user.Gender = (Gender)(int)dr["Gender"];//int
            if (dr["NickName"] != DBNull.Value)
                user.NickName = (string)dr["NickName"];
            else
                user.NickName = ("");
            // Casting DBNull to DateTime throws InvalidCastException, as does an absent column.
            // Either case yields 1 January 1900.
            try
            {
                user.Birthday = (DateTime)dr["Birthday"];
            }
            catch
            {
                user.Birthday = new DateTime(1900, 1, 1);
            }
            if (dr["Recommend"] != DBNull.Value)
            {
                user.Recommend = (string)dr["Recommend"];
            }
            else
                user.Recommend = string.Empty;
            return user;
        }

        /// <summary>
        /// Maps a file row that also carries folder data: FolderAttribute and the Password and
        /// Limits columns belong to the folder. A null Description becomes an empty string, Account
        /// is optional, and Directory keeps its default when null.
        /// </summary>
        public static UserFile LoadUserFile(IDataReader dr)
        {
            UserFile userfile = new UserFile();
            userfile.Attribute = (FileAttribute)(int)dr["Attribute"];

            userfile.Created = (DateTime)dr["Created"];
            if (dr["Description"] != DBNull.Value)
            {
                userfile.Description = (string)dr["Description"];
            }
            else
            {
                userfile.Description = string.Empty;
            }
            try
            {
                userfile.Account = (string)dr["Account"];
            }
            catch
            {
            }
            userfile.DirectoryID = (int)dr["DirectoryID"];
            if (dr["Directory"] != DBNull.Value)
                userfile.Directory = (string)dr["Directory"];
            userfile.FileID = (int)dr["FileID"];
            userfile.FileSize = (int)dr["FileSize"];
            userfile.Hits = (int)dr["Hits"];
            userfile.Name = (string)dr["Name"];
            userfile.Price = (int)dr["Price"];
            userfile.SourceName = (string)dr["SourceName"];
            userfile.Updated = (DateTime)dr["Updated"];
            if (userfile.Description != null && userfile.Description.StartsWith("http://"))
            {

                userfile.DesLink = userfile.Description;
            }

            // FolderPassword and Limits are cast directly, so these joined folder columns must be
            // non-null.
            userfile.FolderAttribute = (DirAttribute)(int)dr["FolderAttribute"];
            userfile.FolderPassword = (string)dr["Password"];
            userfile.Limits = (string)dr["Limits"];

            if (dr["tags"] != DBNull.Value)
            {
                userfile.Tags = Utils.GetTags((string)dr["tags"]);
            }
            return userfile;
        }

        #endregion

        #region 超链接

        /// <summary>
        /// Account, UrlAddress and LinkName use direct casts and must be non-null. A null
        /// Description becomes an empty string.
        /// </summary>
        public static UserLink LoadUserLink(IDataReader dr)
        {
            UserLink link = new UserLink();
            link.Account = (string)dr["Account"];
            link.LinkID = (int)dr["LinkID"];
            link.LinkType = (LinkType)(int)dr["LinkType"];
            if (dr["LinkType"] is bool)
                link.NewWindow = (bool)dr["NewWindow"];
            else
                link.NewWindow = 1 == Convert.ToInt32(dr["NewWindow"]);
            link.UrlAddress = (string)dr["UrlAddress"];
            link.LinkName = (string)dr["LinkName"];
            if (dr["Description"] != DBNull.Value)
                link.Description = (string)dr["Description"];
            else
                link.Description = string.Empty;
            return link;
        }

        #endregion

        #region

        /// <summary>
        /// ListType is read as a UserListTyle. Parameter, SourceUrl and Title must be non-null,
        /// while Description keeps its default when null.
        /// </summary>
        public static UserList LoadUserList(IDataReader dr)
        {
            UserList list = new UserList();
            list.ID = (int)dr["ID"];
            list.Account = (string)dr["Account"];//string
            list.ListType = (UserListTyle)(int)dr["ListType"];
            list.Parameter = (string)dr["Parameter"];//string
            list.SourceUrl = (string)dr["SourceUrl"];//string
            list.Title = (string)dr["Title"];
            if (dr["Description"] != DBNull.Value)
                list.Description = (string)dr["Description"];
            return list;
        }

        #endregion

        #region

        /// <summary>
        /// Every count goes through Convert, so any numeric column type is accepted.
        /// BlogCategoryCount, CommentCount, FileSize and PostCount become 0 when null, and
        /// PostHitCount becomes 0 when null or absent. FileSize is 64-bit, so a total above
        /// 2,147,483,647 bytes still fits; the Int32 counts throw OverflowException past that
        /// limit.
        /// </summary>
        public static SiteStatus LoadSiteStatus(IDataReader dr)
        {
            SiteStatus info = new SiteStatus();
            if (dr["BlogCategoryCount"] != DBNull.Value)
                info.BlogCategoryCount = Convert.ToInt32(dr["BlogCategoryCount"]);
            else
                info.BlogCategoryCount = 0;
            if (dr["CommentCount"] != DBNull.Value)
                info.CommentCount = Convert.ToInt32(dr["CommentCount"]);
            else
                info.CommentCount = 0;
            info.DirectoryCount = Convert.ToInt32(dr["DirectoryCount"]);
            info.FileCount = Convert.ToInt32(dr["FileCount"]);
            info.FileKeyCount = Convert.ToInt32(dr["FileKeyCount"]);
            if (dr["FileSize"] != DBNull.Value)
                info.FileSize = Convert.ToInt64(dr["FileSize"]);
            else
                info.FileSize = 0;
            info.LinkCount = Convert.ToInt32(dr["LinkCount"]);
            info.ListCount = Convert.ToInt32(dr["ListCount"]);
            if (dr["PostCount"] != DBNull.Value)
                info.PostCount = Convert.ToInt32(dr["PostCount"]);
            else
                info.PostCount = 0;
            try
            {
                info.PostHitCount = Convert.ToInt32(dr["PostHitCount"]);
            }
            catch
            {
                info.PostHitCount = 0;
            }
            info.TagCount = Convert.ToInt32(dr["TagCount"]);
            info.TagRefCount = Convert.ToInt32(dr["TagRefCount"]);
            info.UserCount = Convert.ToInt32(dr["UserCount"]);
            return info;
        }

        #endregion

        #region 域名
        public static Domain LoadDomain(IDataReader dr)
        {
            // DomainFlag is unboxed straight to the enum, so the boxed value must have the enum's
            // underlying type. Enable must be a non-null bool.
            Domain d = new Domain((string)dr["Account"], (string)dr["Domain"], (DomainFlag)dr["DomainFlag"], (bool)dr["Enable"]);
            return d;
        }

        #endregion

        #region 我的最爱

        /// <summary>
        /// Sets the scalar fields first, then hands the Layout bytes to DeserializeLayout. A null
        /// Layout throws InvalidCastException at the byte[] cast before deserialization starts.
        /// </summary>
        public static FavLayout LoadFavLayout(IDataReader dr)
        {
            FavLayout fav = new FavLayout();

            fav.ID = (int)dr["ID"];
            fav.Account =(string) dr["Account"];
            fav.FavDated =(DateTime) dr["FavDated"];
            fav.FavoriteFlag = (FavoriteFlag)(int)dr["Flag"];
            fav.Name = (string)dr["Name"];
            fav.Theme = (string)dr["Theme"];
            fav.DeserializeLayout((byte[])dr["Layout"]);
            return fav;
        }

        #endregion

        #region 用户组
        /// <summary>
        /// DiskSize comes from the TotalSize column and Name from GroupName. DefaultGroup and
        /// DomainBind accept a bool or a number, with a number counting as true only when it is 1.
        /// </summary>
        public static UserGroup LoadUserGroup(IDataReader dr)
        {
            UserGroup group = new UserGroup();
            if (dr["DefaultGroup"]is bool)
                group.DefaultGroup = (bool)dr["DefaultGroup"];
            else
                group.DefaultGroup = 1 == Convert.ToInt32(dr["DefaultGroup"]);
            group.DiskSize = (int)dr["TotalSize"];//int
            group.DomainBind = false;
            if (dr["DomainBind"] is bool)
                group.DomainBind = (bool)dr["DomainBind"];
            else
                group.DomainBind = 1 == Convert.ToInt32(dr["DomainBind"]);

            group.GroupID = (int)dr["GroupID"];//int
            group.MonthPrice = (int)dr["MonthPrice"];//int
            group.Name = (string)dr["GroupName"];//string
            return group;
        }

        #endregion

        #region 帐户
        /// <summary>
        /// Every column is cast directly, so no column may be null. Balance and PieMoney are whole
        /// ints, and ConsumptionPassword is copied exactly as stored.
        /// </summary>
        public static BankAccount LoadBankAccount(IDataReader dr)
        {
            BankAccount account = new BankAccount();
            account.Account = (string)dr["Account"];
            account.Balance = (int)dr["Balance"];
            account.ConsumptionPassword = (string)dr["ConsumptionPassword"];
            account.DateCreated = (DateTime)dr["DateCreated"];
            account.Freeze = (bool)dr["Freeze"];
            account.LastConsumeTime = (DateTime)dr["LastConsumeTime"];
            account.PieMoney = (int)dr["PieMoney"];
            return account;
        }
        #endregion

        #region 日志

        /// <summary>
        /// Action and MoneyType are unboxed as int and then cast to their enums. Description and
        /// IPAddress must be non-null.
        /// </summary>
        public static BankRecord LoadBankRecord(IDataReader dr)
        {
            BankRecord record = new BankRecord();
            record.Account = (string)dr["Account"];
            record.Action = (AccountAction)(int)dr["Action"];
            record.Amount =(int) dr["Amount"];
            record.DateAdded = (DateTime)dr["DateAdded"];
            record.Description = (string)dr["Description"];
            record.IPAddress = (string)dr["IPAddress"];
            record.MoneyType = (MoneyType)(int)dr["MoneyType"];
            return record;
        }

        #endregion

        #region

        /// <summary>
        /// Description becomes null when the column is DBNull; RoleID and RoleName must be present.
        /// </summary>
        public static Role LoadRole(IDataReader dr)
        {
            Role role = new Role();
            role.RoleID = (int)dr["RoleID"];
            role.Name = (string)dr["RoleName"];
            role.Description = dr["Description"] as string;
            return role;
        }

        #endregion

        #region 俱乐部
        /// <summary>
        /// The joinDated column is read only when Status is Joined, so it may be null for any other
        /// status and JoinDated then keeps its default. FromAccount also keeps its default when
        /// null.
        /// </summary>
        public static ApplyJoin LoadApplyJoin(IDataReader dr)
        {
            ApplyJoin applyjoin = new ApplyJoin();
            applyjoin.Account = (string)dr["Account"];
            applyjoin.ApplyDated = (DateTime)dr["ApplyDated"];
            applyjoin.ClubID = (int)dr["ClubID"];
            applyjoin.Description = (string)dr["Description"];
            applyjoin.Status = (ClubApplyStatus)(int)dr["Status"];
            if (applyjoin.Status == ClubApplyStatus.Joined)
                applyjoin.JoinDated = (DateTime)dr["joinDated"];
            applyjoin.JoinMode = (JoinMode)(int)dr["JoinMode"];
            applyjoin.ClubName = (string)dr["ClubName"];
            applyjoin.NickName = (string)dr["NickName"];
            if (dr["FromAccount"] != DBNull.Value)
            {
                applyjoin.FromAccount = (string)dr["FromAccount"];
            }
            return applyjoin;
        }

        public static ClubPermission LoadClubPermission(IDataReader dr)
        {

            ClubPermission p = new ClubPermission();
            p.ClubID = (int)dr["ClubID"];
            // As in LoadPermission, the mask must be a 64-bit integer column, and the cast keeps
            // all of its bits.
            p.AllowMask =(Permission)((long)dr["AllowMask"]);
            p.MemberType = (ClubMemberType)(int)dr["MemberType"];
            return p;
        }

        /// <summary>
        /// Optional text such as Catchword, Description, Theme, Memo, LogoUrl, BannerUrl, Owner and
        /// City becomes null on DBNull. Locked, IsOpen and IsVip must be non-null bools. Layout and
        /// Language are set only when not null.
        /// </summary>
        public static ClubInfo LoadClubInfo(IDataReader dr)
        {
            ClubInfo club = new ClubInfo();
            club.ClubID = (int)dr["ClubID"];
            club.Name =(string) dr["Name"];
            club.Type =(ClubType) (int)dr["Type"];
            club.Catchword =dr["Catchword"] as string;
            if (dr["tags"] != DBNull.Value)
            {
                club.Tags = Utils.GetTags((string)dr["tags"]);
            }
            club.Description = dr["Description"] as string;
            club.Theme = dr["Theme"] as string;
            club.Memo = dr["Memo"] as string;
            club.Locked = (bool)dr["Locked"];
            club.IsOpen = (bool)dr["IsOpen"];
            club.VerifyType = (ClubVerifyType)(int)dr["VerifyType"];
            if (dr["Layout"] != DBNull.Value)
            {
                club.Layout = (UserLayout)(byte[])dr["Layout"];
            }
            club.IsVip = (bool)dr["IsVip"];
            club.Created = (DateTime)dr["Created"];
            club.LogoUrl = dr["LogoUrl"] as string;
            club.BannerUrl = dr["BannerUrl"] as string;
            club.Creator = (string)dr["Creator"];
            club.Owner = dr["Owner"] as string;
            if (dr["Language"] != DBNull.Value)
                club.Language = (string)dr["Language"];
            club.City = dr["City"] as string;
            club.MemberCount = (int)dr["MemberCount"];
            return club;

        }

        /// <summary>
        /// Builds the forum part by running LoadForum on the same row and then adds ClubID. The row
        /// must therefore carry every column LoadForum reads, plus ClubID.
        /// </summary>
        public static ClubForum LoadClubForum(IDataReader dr)
        {
            ClubForum f = new ClubForum(LoadForum(dr));
            f.ClubID = (int)dr["ClubID"];
            return f;
        }

        /// <summary>
        /// Active falls back to 1 when the column is absent or null. The Limits column is stored in
        /// Limlits, and it becomes null on DBNull.
        /// </summary>
        public static ClubMember LoadClubMember(IDataReader dr)
        {
            ClubMember cm = new ClubMember();
            cm.Account = (string)dr["Account"];
            try
            {
                cm.Active = (int)dr["Active"];
            }
            catch
            {
                cm.Active = 1;
            }
            cm.AddDated = (DateTime)dr["AddDated"];
            cm.City = dr["City"] as string;
            cm.ClubID = (int)dr["ClubID"];
            cm.Email = (string)dr["Email"];
            cm.Gender = (Gender)(int)dr["Gender"];
            cm.AvatarImage =dr["AvatarImage"] as string;
            cm.Limlits =dr["Limits"] as string;
            cm.MemberType = (ClubMemberType)(int)dr["MemberType"];
            cm.NickName = dr["NickName"] as string;
            cm.Status =(int) dr["Status"];
            cm.Username = (string)dr["Username"];
            return cm;
        }

        /// <summary>
        /// MemberStatus is read from the Status column, and a null Description becomes an empty
        /// string.
        /// </summary>
        public static ClubJoined LoadClubJoined(IDataReader dr)
        {
            ClubJoined cj = new ClubJoined();
            cj.Account =(string) dr["Account"];
            cj.AddDated = (DateTime)dr["AddDated"];
            cj.ClubID = (int)dr["ClubID"];

            if (dr["Description"] != DBNull.Value)
                cj.Description = (string)dr["Description"];
            else
                cj.Description = string.Empty;

            cj.MemberStatus = (ClubMemberStatus)(int)dr["Status"];
            cj.MemberType = (ClubMemberType)(int)dr["MemberType"];
            cj.Name = (string)dr["Name"];
            return cj;
        }

        /// <summary>
        /// Organiger takes its value from the NickName column. Every column is cast directly, so a
        /// null value in any of them throws.
        /// </summary>
        public static Activity LoadActivity(IDataReader dr)
        {
            Activity a = new Activity();
            a.ActionTime = (DateTime)dr["ActionTime"];
            a.ApplyTime = (DateTime)dr["ApplyTime"];
            a.Charge = (string)dr["Charge"];
            a.ClubID = (int)dr["ClubID"];
            a.Contact = (string)dr["Contact"];
            a.Content = (string)dr["Content"];
            a.DateCreated = (DateTime)dr["DateCreated"];
            a.ID = (int)dr["ID"];
            a.Image=(string)dr["Image"];
            a.Location = (string)dr["Location"];
            a.Account = (string)dr["Account"];
            a.Organiger = (string)dr["NickName"];
            a.Place = (string)dr["Place"];
            a.PlanAmount = (int)dr["PlanAmount"];
            a.Status =(ActivityStatus)(int) dr["Status"];
            a.Title = (string)dr["Title"];
            return a;
        }

        /// <summary>
        /// Every column is cast directly, so IDNumber, Phone, TrueName and AvatarImage must all be
        /// non-null.
        /// </summary>
        public static ActivityMember LoadActivityMember(IDataReader dr)
        {
            ActivityMember am = new ActivityMember();
            am.Account = (string)dr["Account"];
            am.ActivityID = (int)dr["ActivityID"];
            am.DateAdded = (DateTime)dr["DateAdded"];
            am.ID = (int)dr["ID"];
            am.IDNumber = (string)dr["IDNumber"];
            am.NickName = (string)dr["NickName"];
            am.Phone = (string)dr["Phone"];
            am.TrueName = (string)dr["TrueName"];
            am.AvatarImage = (string)dr["AvatarImage"];
            am.Status = (ActivityJoinStatus)(int)dr["Status"];
            return am;
        }
        #endregion

        #region

        /// <summary>
        /// Image is filled from the SmallPic column and becomes an empty string when null. BigImage
        /// is filled from the Image column and becomes empty when that column is absent or null. A
        /// null Password becomes an empty string.
        /// </summary>
        public static PhotoCategory LoadPhotoCategory(IDataReader dr)
        {
            PhotoCategory cate = new PhotoCategory();
            cate.Account = (string)dr["Account"];
            cate.Created = (DateTime)dr["Created"];
            cate.Description = (string)dr["Description"];
            cate.ID = (int)dr["ID"];
            cate.Limits = (string)dr["Limits"];
            cate.Name = (string)dr["Name"];
            if (dr["Password"] != DBNull.Value)
                cate.Password = (string)dr["Password"];
            else
                cate.Password = string.Empty;
            cate.Updated = (DateTime)dr["Updated"];
            cate.MainPhotoID =(int) dr["MainPhotoID"];//int
            cate.NumPhotos = (int)dr["NumPhotos"];//int
            if (dr["SmallPic"] != DBNull.Value)
                cate.Image = (string)dr["SmallPic"];
            else
                cate.Image = "";
            try
            {
                cate.BigImage = (string)dr["Image"];
            }
            catch { cate.BigImage = string.Empty; }
            return cate;
        }

        /// <summary>
        /// When SmallPic is null, it falls back to the full Image path. SortOrder comes from the
        /// Order column. IsCover accepts a bool or a number, with only 1 counting as true.
        /// </summary>
        public static Photo LoadPhoto(IDataReader dr)
        {
            Photo photo = new Photo();
            photo.CategoryID = (int)dr["CategoryID"];
            photo.Created = (DateTime)dr["Created"];
            if (dr["Detail"] != DBNull.Value)
                photo.Detail = (string)dr["Detail"];
            else
                photo.Detail = string.Empty;
            photo.Account = (string)dr["Account"];
            photo.Height = (int)dr["Height"];
            photo.Image = (string)dr["Image"];
            photo.Limits = (string)dr["Limits"];
            photo.Password = (string)dr["Password"];
            photo.PhotoID = (int)dr["PhotoID"];
            photo.Size = (int)dr["PhotoSize"];
            if (dr["SmallPic"] != DBNull.Value)
                photo.SmallPic = (string)dr["SmallPic"];
            else
                photo.SmallPic = photo.Image;
            photo.Title = (string)dr["Title"];
            photo.Width = (int)dr["Width"];
            if (dr["IsCover"] is bool)
                photo.IsCover = (bool)dr["IsCover"];
            else
                photo.IsCover = 1 == Convert.ToInt32(dr["IsCover"]);
            photo.SortOrder = (int)dr["Order"];
            if (dr["tags"] != DBNull.Value)
            {
                photo.Tags = Utils.GetTags((string)dr["tags"]);
            }
            return photo;
        }
        #endregion
      #region BBS

        public static PostItem LoadPostItem(IDataReader dr)
        {
            PostItem item = new PostItem();

            item.Account = (string)dr["Account"];
            item.Content = (string)dr["Content"];
            item.ID = (int)dr["ID"];
            // Any nonzero value means a reply, so 2 gives true, unlike the flag columns elsewhere
            // where only 1 counts.
            item.IsReply = (int)dr["IsReply"] == 0 ? false : true;
            // A null NickName becomes "guest" and a null AvatarImage an empty string. Gender goes
            // through Convert.ToInt32, so any numeric column type is accepted.
            if (dr["NickName"] != DBNull.Value)
                item.NickName = (string)dr["NickName"];
            else
                item.NickName = "guest";
            if (dr["AvatarImage"] != DBNull.Value)
                item.AvatarImage =(string) dr["AvatarImage"];
            else
                item.AvatarImage = string.Empty;
            item.PublishDate = (DateTime)dr["PublishDate"];
            item.Title = (string)dr["Subject"];
            item.PostCount = (int)dr["PostCount"];
            item.ReplyCount = (int)dr["ReplyCount"];
            item.RankImage =(string) dr["RankImage"];
            item.RankName =(string) dr["RankName"];
            item.Created = (DateTime)dr["Created"];
            item.Gender = (Gender)Convert.ToInt32(dr["Gender"]);
            if (dr["Signature"] != DBNull.Value)
            {
                item.Signature = (string)dr["Signature"];
            }
            else
            {
                item.Signature = string.Empty;
            }
            return item;
        }

        /// <summary>
        /// Maps a forum topic. A null LastReplyUser or NickName is replaced with a fixed
        /// placeholder string. City, ClubID and the rank fields sit in try blocks, so queries that
        /// leave those columns out still map.
        /// </summary>
        public static Topic LoadBbsPost(IDataReader dr)
        {
            Topic bp = new Topic();
            bp.Account =(string)dr["Account"];
            bp.Content = (string)dr["Content"];
            bp.ID = (int)dr["ID"];
            bp.LastReplyAccount = (string)dr["LastReplyAccount"];
            bp.LastReplyDate = (DateTime)dr["LastReplyDate"];
            if (dr["LastReplyUser"] != DBNull.Value)
                bp.LastReplyUser = (string)dr["LastReplyUser"];
            else
                bp.LastReplyUser = "不详";
            bp.ForumID = (int)dr["ForumID"];
            if (dr["NickName"] != DBNull.Value)
                bp.NickName = (string)dr["NickName"];
            else
                bp.NickName = "不详";
            bp.PersonalForumID = (int)dr["PersonalForumID"];
            bp.PostType = (BbsPostType)(int)dr["Type"];
            bp.PublishDate = (DateTime)dr["PublishDate"];
            bp.ReadCount = (int)dr["ReadCount"];
            bp.ReplyCount = (int)dr["ReplyCount"];
            bp.Subject = (string)dr["Subject"];
            bp.PostStatus = (BbsPostStatus)(int)dr["status"];
            if (dr["Tags"] != DBNull.Value)
            {
                bp.Tags = Utils.GetTags((string)dr["Tags"]);
            }
            if (dr["AvatarImage"] != DBNull.Value)
            {
                bp.AvatarImage = (string)dr["AvatarImage"];
            }
            if(dr["Summary"]!=DBNull.Value)
            {
                bp.Summary =(string)dr["Summary"] ;
            }
           
            try
            {
                bp.City =(string) dr["City"];
            }
            catch
            {
            }
            try
            {
                bp.ClubID =(int) dr["ClubID"];
            }
            catch
            { }
            // Both rank fields share one try. If RankImage succeeds and RankName fails, RankImage
            // stays set while RankName keeps its default.
            try
            {
                bp.RankImage= (string)dr["RankImage"];
                bp.RankName = (string)dr["RankName"];
            }
            catch { }
            return bp;
        }

        /// <summary>
        /// Hidden, IsPublic and Locked accept a bool or a number, with only 1 counting as true.
        /// Null text fields become empty strings, and a null LastPosted becomes 8 September 1900.
        /// LoadClubForum also runs this method.
        /// </summary>
        public static Forum LoadForum(IDataReader dr)
        {
            Forum bf = new Forum();
            if (dr["Description"] != DBNull.Value)
                bf.Description = (string)dr["Description"];
            else
                bf.Description = string.Empty;
            if (dr["Hidden"] is bool)
                bf.Hidden = (bool)dr["Hidden"];
            else
                bf.Hidden = 1 == Convert.ToInt32(dr["Hidden"]);
            bf.ID =(int) dr["ID"];
            if (dr["IsPublic"] is bool)
                bf.IsPublic = (bool)dr["IsPublic"];
            else
                bf.IsPublic = 1 == Convert.ToInt32(dr["IsPublic"]);
            if (dr["LastAccount"] != DBNull.Value)
                bf.LastAccount = (string)dr["LastAccount"];
            else
                bf.LastAccount = string.Empty;

            if (dr["LastNickName"] != DBNull.Value)
                bf.LastNickName = (string)dr["LastNickName"];
            else
                bf.LastNickName = string.Empty;

            if (dr["LastPosted"] != DBNull.Value)
                bf.LastPosted = (DateTime)dr["LastPosted"];
            else
                bf.LastPosted = new DateTime(1900, 9, 8);

            if (dr["Locked"] is bool)
                bf.Locked = (bool)dr["Locked"];
            else
                bf.Locked = 1 == Convert.ToInt32(dr["Locked"]);
            bf.Name = (string)dr["Name"];
            bf.NumPosts = (int)dr["NumPosts"];
            bf.NumTopics = (int)dr["NumTopics"];
            bf.ParentID = (int)dr["ParentID"];
            bf.SortOrder = (int)dr["SortOrder"];
            bf.Theme = (string)dr["Theme"];
            bf.LastTopicID =(int) dr["LastTopicID"];
            if (dr["Manager"] != DBNull.Value)
                bf.Manager = (string)dr["Manager"];
            else
                bf.Manager = string.Empty;
            return bf;
        }


        /// <summary>
        /// RandImage and RandName are filled from the RankImage and RankName columns, and
        /// Singnature from Signature. Every column is cast directly and must be non-null.
        /// </summary>
        public static UserForumConfig LoadUserForumConfig(IDataReader dr)
        {
            UserForumConfig item = new UserForumConfig();
            item.Account =(string) dr["Account"];
            item.Approved = (bool)dr["Approved"];
            item.AvatarImage = (string)dr["AvatarImage"];
            item.NickName = (string)dr["NickName"];
            item.NumReply = (int)dr["NumReply"];
            item.NumTopics = (int)dr["NumTopics"];
            item.RandImage = (string)dr["RankImage"];
            item.RandName = (string)dr["RankName"];
            item.RankID = (int)dr["RankID"];
            item.Singnature = (string)dr["Signature"];
            item.Theme = (string)dr["Theme"];
            return item;
        }

        #endregion

        #region 订单
        public static Order LoadOrder(IDataReader dr)
        {
            Order o = new Order();
            o.Account = dr["Account"] as string;
            o.IFOrderID = dr["IFOrderID"] as string;
            o.IP = dr["IP"] as string;
            o.OrderDated = (DateTime)dr["OrderDated"];
            o.OrderID = (Guid)dr["OrderID"];
            o.PayDated = (DateTime)dr["PayDated"];
            o.PaymentType = (PaymentType)(int)dr["PaymentType"];
            // Price is unboxed as float, so the column must be single precision, such as a SQL
            // real; a double or decimal throws InvalidCastException. Account, IFOrderID and IP
            // become null on DBNull.
            o.Price = (float)dr["price"];
            o.Service = (ServiceType)(int)dr["service"];
            o.Status = (OrderStatus)(int)dr["status"];
            return o;
        }

        /// <summary>
        /// BindDomainType comes from the BindType column. OrderID must be a Guid and Active a
        /// non-null bool.
        /// </summary>
        public static DomainOrder LoadDomainOrder(IDataReader dr)
        {
            DomainOrder order = new DomainOrder();
            order.ID = (int)dr["ID"];
            order.Account =(string) dr["Account"];
            order.Active = (bool)dr["Active"];
            order.BindDomainType = (BindDomainType)(int)dr["BindType"];
            order.Domain = (string)dr["Domain"];
            order.OrderID =(Guid) dr["OrderID"];
            return order;

        }

        #endregion
    }

}
