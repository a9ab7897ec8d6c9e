/*
 * Declares the data-access contract for the spaces site as one interface. Besides inheriting six
 * other provider interfaces, it covers external account bindings, comments, videos, tags, user
 * groups, blogs, files, directories, users, visitors, friends, messages, domains, favourite
 * layouts and payment orders. Callers reach storage only through ISpacesProvider, so an
 * implementation must supply every member, inherited ones included. Several members take raw SQL
 * text and return DataView, DataTable, DataRow, object or typed lists, which leaves building that
 * SQL to the caller. Paged members return a single page and report the full match count through an
 * out parameter.
 */
namespace Spaces.Data
{
	using System;
	using System.Data;
	using System.Collections.Generic;
	using Spaces.Blog;
	using Spaces.Payment;
	using Spaces.Video;

	/// <summary>
	/// Any class implementing this interface must also implement every member of the six inherited
	/// interfaces.
	/// </summary>
	public interface ISpacesProvider : IRoleProvider, IPermissionProvider, IPhotoProvider, IClubProvider, IClubActivtity, IBankDataProvider
	{
        #region Account_Ext
        /// <summary>
        /// Resolves an account from an external identifier together with its bind type;
        /// Ext_GetAccountByExt below takes the identifier alone.
        /// </summary>
        string Ext_GetAccount(string ext, AccountBindType type);

        List<AccountExt> Ext_GetExts(string account);

        void Ext_BindAccount(AccountExt ext);

        /// <summary>
        /// The two Ext_Delete overloads differ in key: this one uses the account plus bind type,
        /// the next one only the external identifier.
        /// </summary>
        void Ext_Delete(string account, AccountBindType type);

        void Ext_Delete(string ext);

        string Ext_GetAccountByExt(string ext);
        #endregion

        #region Comments
        Comment Comment_Get(int id);

        void Comment_Update(Comment cmt);

        int Comment_Create(Comment cmt);

        List<Comment> Comment_Search(CommentQuery query);

        void Comment_Delete(int id);

        /// <summary>
        /// Deletes every comment matching the query, unlike the overload above, which removes one
        /// comment by id.
        /// </summary>
        void Comment_Delete(CommentQuery query);
        #endregion

        #region Video
        /// <summary>
        /// The caller supplies the SQL text. This member returns a list, while GetVideoBySql below
        /// returns a single Video.
        /// </summary>
        List<Spaces.Video.Video> GetVideosBySql(string sql);

        Spaces.Video.Video GetVideoBySql(string sql);

        int Video_Create(Spaces.Video.Video v);

        void Video_Update(Spaces.Video.Video v);

        void Video_Delete(int videoID);

        Spaces.Video.Video Video_Get(int videoID);

        List<Spaces.Video.Video> Video_GetVideoByAccount(string account, int count);

        List<Spaces.Video.Video> Video_Search(VideoQuery query);
        #endregion

        #region ExecuteScalar
        /// <summary>
        /// Takes only the video id, so the caller never passes the new count.
        /// </summary>
        void Video_AddHits(int videoID);
        #endregion

        #region 标签相关
        List<Photo> GetPhotoPageByTag(PageQuery pq);

        List<UserFile> GetFilePageByTag(PageQuery pq);

        List<TagItem> GetTagPage(PageQuery pq);

        List<TagItem> SearchTags(PageQuery pq);
        #endregion

        #region 用户组
        List<UserGroup> GetUserGroups();

        void UpdateUserGroup(UserGroup group);
        #endregion

        #region SQL动态语句相关
        /// <summary>
        /// Returns an untyped object, so callers must cast the result to the type the SQL produces.
        /// </summary>
        object ExecuteScalar(string sql);

        DataView NewLoggedSpaces(int count);

        DataView UpdatedSpaces(int count);

        DataView GetNewFiles(int count);
        #endregion

        User GetUserByAccount(string account);

        bool AccountExists(string account);

        void AddFileKey(FileKey fk);

        int CreateBlogCategory(BlogCategory bc);

        void CreateDirectorys(List<UserDirectory> dirList);

        int CreateFile(UserFile uf);

        void CreateFiles(List<UserFile> list);

        int CreateLink(Link l);

        int CreatePost(WeblogPost blog);

        /// <summary>
        /// Takes the user and its config together, while CreateUserConfig accepts a config on its
        /// own.
        /// </summary>
        int CreateUser(User u, UserConfig uc);

        int CreateUserConfig(UserConfig uc);

        int CreateUserLink(UserLink ul);

        int CreateUserList(UserList ul);

        int DelBlogCategory(int categoryID);

        void DelFile(int fileID);

        /// <summary>
        /// Takes a List&lt;int&gt; of ids, whereas DeleteMessages further down takes an int array.
        /// </summary>
        void DelFiles(List<int> IDs);

        int DelFolder(int directoryID);

        int DelPost(int postID);

        void DelUser(string account);

        void DelUserLinks(List<int> IDs);

        int DelUserList(int ID);

        /// <summary>
        /// Runs caller-built SQL and returns an int, not rows.
        /// </summary>
        int ExecuteNonQuery(string sql);

        string FileKeyExists(string Account, int fileID);

        DataView FileKeyToFilePath(string FileKey);

        List<WeblogPost> FindPosts(string sql);

        /// <summary>
        /// Returns one page of comments, and TotalRecords receives the count across all pages for
        /// the paging controls.
        /// </summary>
        List<BlogComment> GetAllPagedFeedBack(PagedFeedBack p, out int TotalRecords);

        BlogCategory GetBlogCategory(int categoryID);

        List<BlogCategory> GetBlogCategoryByAccount(string account);

        List<BlogCategory> GetBlogCategoryByBlogID(int blogID);

        List<BlogCategory> GetBlogCategoryByPostID(int postID);

        /// <summary>
        /// GetDataRow, GetDataView and GetTable all run caller-built SQL and differ only in the
        /// ADO.NET shape they return.
        /// </summary>
        DataRow GetDataRow(string sql);

        DataView GetDataView(string sql);

        List<UserFile> GetDefaultRes(int parentID, string defaultCategory, int count);

        List<WeblogPost> GetFeedBack(int parentID);

        List<UserFile> SearchFiles(FileQuery query);

        UserFile GetFile(int fileID);

        List<UserFile> GetFiles(int directoryID);

        List<UserFile> GetFilesBySql(string sql);

        List<WeblogPost> GetNewPosts(int count);

        List<WeblogPost> GetPagedFeedBack(PagedFeedBack p, out int TotalRecords);

        List<WeblogPost> GetPagedPost(PagedPost p, out int TotalRecords);

        List<WeblogPost> GetPagedPostsByTag(PagedTag p, out int TotalRecords);

        List<WeblogPost> SearchWeblogs(WeblogQuery query);

        WeblogPost GetPost(int postID, int blogID);

        SiteStatus GetSiteStatus();

        DataTable GetTable(string sql);

        List<TagItem> GetTagTop(int blogID, int count);

        /// <summary>
        /// These three GetTagTop overloads narrow by blog id alone, by tag type plus blog id, or by
        /// account plus tag type, each with a count.
        /// </summary>
        List<TagItem> GetTagTop(TagType type, int blogID, int count);

        List<TagItem> GetTagTop(string Account, TagType type, int count);

        List<TagItem> Tag_RelationsTo(string tag, TagType type, int count);
       
        User GetUser(string account);

        UserConfig GetUserConfig(string account);

        UserConfig GetUserConfigByBlogID(int blogID);

        /// <summary>
        /// The rank is given per tag type, entity id and account, and the call returns an int.
        /// </summary>
        int Spaces_Rating(TagType type, int entityID, string account, int rank);

        UserDirectory GetUserDirectory(string account, int DirectoryID);

        List<UserDirectory> GetUserDirectorys(string Account, int DirectoryID);

        UserDisk GetUserDisk(int folderID);

        UserDisk GetUserDiskByName(int parentID, string directory);

        List<User> GetUserInAlphabetical(UserQuery query);

        DataView SearchUsers(UserQuery query);

        List<UserLink> GetUserLinks(string account);

        List<UserList> GetUserListByAccount(string account);

        List<User> GetUserPaged(PagedUser p, out int totalRecords);

        int UpdateBlogCategory(BlogCategory bc);

        int UpdateDirectory(UserDirectory ud);

        void UpdateFile(UserFile uf);

        /// <summary>
        /// Both UpdatePost and the CreatePost overload that takes a Link list receive the post
        /// together with its links in one call.
        /// </summary>
        int UpdatePost(WeblogPost blog, List<Spaces.Blog.Link> list);

        int UpdateUser(User u);

        int UpdateUserConfig(UserConfig uc);

        int UpdateUserLink(UserLink ul);

        int UpdateUserList(UserList ul);

        int TopicsToPutCategory(System.Collections.Generic.List<Spaces.Blog.Link> list); 

        int CreatePost(WeblogPost blog, System.Collections.Generic.List<Spaces.Blog.Link> list);

        BlogTopic GetBlogTopic(PagedFeedBack p, out int TotalRecords);

        /// <summary>
        /// Disallowed words are stored and read per CheckType, so the same word list can differ
        /// between checks.
        /// </summary>
        void CreateDisallowedWords(List<string> list, CheckType check);

        List<string> GetDisallowedWords(CheckType ct);
        
        List<WeblogPost> GetWeblogPosts(BlogThreadQuery query);

        DataView GetUsersByAlphabetical(UserQuery query);

        DataView GetUsers(UserQuery query);

        SiteSettings LoadSiteSettings();

        void SaveSiteSettings(SiteSettings siteSettings);

        /// <summary>
        /// Takes an IP address and returns an int count tied to that address.
        /// </summary>
        int GetDayRegIPCount(string ipAddress);

        DataView Visitor_GetList(string account, int count);

        /// <summary>
        /// The visit is recorded with both the visited and the visiting account, the visitor IP and
        /// the visit time.
        /// </summary>
        void Visitor_UpdateList(string account, string vaccount, string ip, DateTime vDate);

        void AddFriend(string account, string faccount, FriendType type);

        void RemoveFriend(string account, string faccount);

        List<Friend> GetFriends(string account);

        void CreateMessage(Message msg);

        List<Message> GetMessagesFromUser(string account);

        void DeleteMessage(int msgID);

        void DeleteMessages(int[] msgIDs);

        Message GetMessage(int msgID);

        int GetNewMsgCount(string account);

        void Domain_Create(Domain d);

        List<Domain> Domain_GetDomains(Domain d);

        void Domain_Remove(string domain);

        void Domain_RemoveUser(string account);

        int Fav_AddLayout(FavLayout fav);

        void Fav_DelLayout(int favID);

        List<FavLayout> Fav_GetLayouts(string account, FavoriteFlag flag);

        /// <summary>
        /// Orders are keyed by Guid: creation returns one, and Pay_GetOrder, Pay_UpdateOrderStatus
        /// and Pay_GetDomainOrderByOrderID take one.
        /// </summary>
        Guid Pay_CreateOrder(Order order);

        int Pay_UpdateOrder(Order o);

        /// <summary>
        /// OrderStatus, declared with the payment models, has WaitPayment = 1 and Finished = 8.
        /// </summary>
        int Pay_UpdateOrderStatus(Guid OrderID, OrderStatus status);

        /// <summary>
        /// Domain orders get their own create and update calls and a lookup by order Guid.
        /// </summary>
        Guid Pay_CreateDomainOrder(Spaces.Payment.DomainOrder order);

        int Pay_UpdateDomainOrder(Spaces.Payment.DomainOrder order);

        Spaces.Payment.Order Pay_GetOrder(Guid orderID);

        Spaces.Payment.DomainOrder Pay_GetDomainOrderByOrderID(Guid OrderID);

		RankDetail Spaces_GetRankDetail(RankQuery query);

        List<BlogCategory> GetGlobalCategories();

        int Spaces_VistorLogger(WebVisitor visitor);
    }
}
