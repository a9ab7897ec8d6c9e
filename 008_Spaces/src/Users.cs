/*
 * Static facade for user accounts that routes reads and writes to SpacesDataProvider.Instance()
 * and keeps visitor lists and user configs in IFCache. The cache keys come from IFCache.KeyWords,
 * so any code that writes a config must refresh or remove the same key that GetUserConfig reads.
 * Creating a user runs duplicate and disallowed-name checks before the database insert and
 * directory setup. Deleting a user removes the per-account folders, then the cache entry, then the
 * database row. SetTicket writes a forms-auth cookie whose user data carries the role names, and
 * GetRolesByCookies reads them back. The User entity loads its UserConfig lazily through the same
 * cached path.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Data;

namespace Spaces
{
	/// <summary>
	/// Holds no state. Every member is static except the constructor and GetDayRegIPCount.
	/// </summary>
	public class Users
	{
        /// <summary>
        /// 更新用户的访客列表 
        /// </summary>
        public static void UpdateVisitorList(string account,string vaccount,string ip,DateTime vDate)
        {
            SpacesDataProvider.Instance().Visitor_UpdateList(account, vaccount, ip,vDate);
        }

        /// <summary>
        /// Same as the three-argument overload with caching turned on.
        /// </summary>
        public static System.Data.DataView GetVisitorList(string account, int count)
        {
            return GetVisitorList(account, count, true);
        }
        /// <summary>
        /// Uses a cache-aside lookup keyed by both account and count, so lists of 10 and 20 for the
        /// same account are cached separately. With cacheable false, the cache is neither read nor
        /// written and the provider is always queried. The provider is only skipped when a DataView
        /// is actually found under the key.
        /// </summary>
        public static System.Data.DataView GetVisitorList(string account, int count,bool cacheable)
        {
            string key = IFCache.KeyWords.VisitorListKey(account, count);
            System.Data.DataView dv=null;
            if (cacheable)
            {
                dv = IFCache.Get(key) as System.Data.DataView;
            }
            if (dv == null)
            {
                dv= SpacesDataProvider.Instance().Visitor_GetList(account,count);
                if (cacheable)
                    IFCache.Insert(key , dv, IFCache.Priority.Low );
            }
            return dv;
        }

	    public static UserGroup GetGroup(int groupID)
        {
            // ToArray copies the group list before the scan. The first group whose GroupID matches
            // is returned, or null if none matches.
            UserGroup[] _groups = Globals.GetUserGroups().ToArray();
            foreach (UserGroup g in _groups)
            {
                if (g.GroupID == groupID) return g;                
            }
            return null;
        }

        public static void UpdateUserGroup(UserGroup group)
        {
            SpacesDataProvider.Instance().UpdateUserGroup(group);
        }
        /// <summary>
        /// Rescans all groups on every read and returns the first one flagged DefaultGroup, or null
        /// when none is flagged.
        /// </summary>
        public static UserGroup GetDefaultGroup
        {
            get
            {
                UserGroup[] _groups = Globals.GetUserGroups().ToArray();
                foreach (UserGroup g in _groups)
                {
                    if (g.DefaultGroup) return g;
                }
                return null;
            }
        }
        /// <summary>
        /// 根据Account 取得User
        /// </summary>
        /// <param name="account">account</param>
        public static User GetUserByAccount(string account)
        {
            return SpacesDataProvider.Instance().GetUserByAccount(account);
        }

        /// <summary>
        /// 获得搜索到的用户列表 
        /// </summary>
        public static DataView SearchUsers(UserQuery query)
        {
            return SpacesDataProvider.Instance().SearchUsers(query);
        }

        /// <summary>
        /// 根据username取得用户是否存在 
        /// </summary>
        public static bool UserExists(string username)
        {
            // Existence here means the provider lookup returned a non-null User; no other field is
            // checked.
            User u = GetUser(username);
            if (u == null) return false;
            return true;
        }
        
        /// <summary>
        /// 根据account 取得用户是否存在 
        /// </summary>
        public static bool AccountExists(string account)
        {
            User u = GetUserByAccount(account);
            if (u == null) return false;
            return true;
        }


        /// <summary>
        /// 删除指定account的用户
        /// </summary>
        public static void DelUser(string Account)
        {
            // Trim throws on a null account. An empty or all-space account returns before any
            // folder, cache entry or database row is touched.
            if (Account.Trim() == string.Empty) return;
            string path = string.Format("{0}\\{1}", Config.GetConfig().UploadFilesPath, Account);
            System.IO.DirectoryInfo folder=new System.IO.DirectoryInfo(path);

            if (folder.Exists && IsUnderFolder(Config.GetConfig().UploadFilesPath, path)) 
            {               
                folder.Delete(true);
            }

            string pPath = string.Format("{0}\\{1}", Config.GetConfig().PhotosPath, Account);
            System.IO.DirectoryInfo pFolder = new System.IO.DirectoryInfo(pPath);
            if (pFolder.Exists && IsUnderFolder(Config.GetConfig().PhotosPath, pPath))
            {
                pFolder.Delete(true);
            }

            string oPath = string.Format("{0}\\{1}", Config.GetConfig().BlogAlbumPath, Account);
            System.IO.DirectoryInfo oFolder = new System.IO.DirectoryInfo(oPath);
            if (oFolder.Exists && IsUnderFolder(Config.GetConfig().BlogAlbumPath, oPath))
            {
                oFolder.Delete(true);
            }
            // Drops the cached config so that a later GetUserConfig for this account cannot return
            // the deleted user's settings.
            IFCache.Remove(IFCache.KeyWords.UserConfigKey(Account));
            SpacesDataProvider.Instance().DelUser(Account);
        }


        /// <summary>
        /// 获得最新的用户列表 主要用于用户管理
        /// </summary>
        public static DataView GetUsers(UserQuery query)
        {
            return SpacesDataProvider.Instance().GetUsers(query);
        }

        public static DataView GetUsersByAlphabetical(UserQuery query)
        {
            return SpacesDataProvider.Instance().GetUsersByAlphabetical(query);
        }
        


        /// <summary>
        /// 根据账户获得用户的附属设置属性 
        /// </summary>
        public static UserConfig GetUserConfig(string account)
        {
            // Cache-aside lookup. On a miss, the provider result is stored with IFCache.Max even
            // when it is null, so repeated misses go back to the provider each time.
            string key = IFCache.KeyWords.UserConfigKey(account);
            UserConfig uc = IFCache.Get(key) as UserConfig;
            if (uc == null)
            {
                uc = SpacesDataProvider.Instance().GetUserConfig(account);
                IFCache.Max(key, uc);
            }
            return uc;
        }

        /// <summary>
        /// 创建新用户，返回创建状态 
        /// </summary>
        public static CreateUserStatus  CreateUser(User u,UserConfig uc)
        {
            //首先检查是否已经存在 
            User ur = GetUser(u.Username);
            // The checks run in a fixed order: duplicate username, then duplicate account, then
            // disallowed account, username or nickname. The first failure decides the returned
            // status and nothing is written.
            if (UserExists(u.Username))
            {
                return CreateUserStatus.DuplicateUsername;
            }
            if (AccountExists(u.Account))
            {
                return CreateUserStatus.DuplicateAccount;
            }

            if (SiteTools.IsRegisterDisallowed(u.Account) || SiteTools.IsRegisterDisallowed(u.Username) || SiteTools.IsNickNameDisallowed(u.NickName))
            {
                return CreateUserStatus.DisallowedUsername;
            }

            // The database insert comes before directory setup, so a failure in InitUserDirectorys
            // or CreateUserSpacesDir leaves the user row already created.
            SpacesDataProvider.Instance().CreateUser(u, uc);
            Directorys.InitUserDirectorys(u.Account);
            //文件存储类型如果是 MakeDirForUser类型 那么初始化创建用户目录
            if(Config.GetConfig().UrlRewriteType==UrlRewriteType.MakeDirForUser)  CreateUserSpacesDir(u.Account);
            return CreateUserStatus.Created ;
        }

        /// <summary>
        /// 创建相应的用户目录 以加速url 访问
        /// 如 /u/my  此时可以以 www.domain.com 或 domain.com/my两种方式访问用户空间
        /// 并且我的空间也包含了所有子空间 如 domain.com/my/blog ,domain.com/my/photos
        /// </summary>
        private static bool IsUnderFolder(string baseDir, string path)
        {
            string full = System.IO.Path.GetFullPath(path).TrimEnd('\\', '/');
            string root = System.IO.Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "\\" : baseDir).TrimEnd('\\', '/') + System.IO.Path.DirectorySeparatorChar;
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private static void CreateUserSpacesDir(string account)
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            root = System.IO.Path.Combine(root, "u");
            string baseDir = root;
            root = System.IO.Path.Combine(root, account);
            if (!IsUnderFolder(baseDir, root)) return;

            string[] spaceDirs = { "", "blog", "photos", "video" , "files", "music" };
            string pageDir = null, spaceDir;

            for (int i = 0; i < spaceDirs.Length; i++)
            {
                spaceDir = spaceDirs[i];
                pageDir = System.IO.Path.Combine(root, spaceDir);
                WebDirectory.Create(pageDir);
                
            }
        }

        public static UserConfig GetUserConfigBySession()
        {
            // Uses the authenticated identity name as the account key for the cached config
            // lookup.
            string name = SpacesContext.Current.Context.User.Identity.Name;
            return GetUserConfig(name);
        }

        /// <summary>
        /// 更新用户
        /// </summary>
        public static void UpdateUser(User u)
        {
            SpacesDataProvider.Instance().UpdateUser(u);
        }

        /// <summary>
        /// 插入用户附属信息 
        /// </summary>
        public static int CreateUserConfig(UserConfig uc)
        {

            // Cleans the title and description before the insert; the description is filtered for
            // bad words first and for script second.
            uc.Title = Formatter.FilterSpacesTitle( uc.Title);
            uc.Description = Formatter.FilterScript(Formatter.FilterBadWords(uc.Description));
            return SpacesDataProvider.Instance().CreateUserConfig(uc);

        }

        /// <summary>
        /// 更新用户的附属属性 
        /// </summary>
        /// <param name="favTheme">是否添加到收藏 </param>
        public static int UpdateUserConfig(UserConfig uc,bool favTheme)
        {
            string key = IFCache.KeyWords.UserConfigKey(uc.Account);

            // The title first goes through FilterSpacesTitle and then through StripHTML with 200
            // as its limit argument.
            uc.Title =Formatter.StripHTML (Formatter.FilterSpacesTitle(uc.Title),200);
            uc.Description = Formatter.FilterScript(Formatter.FilterBadWords(uc.Description));

            // The cache is refreshed only when an entry already exists; otherwise it stays empty
            // and the next GetUserConfig loads from the database. This refresh happens before the
            // database update, so if the update throws, the cache still holds the new values.
            UserConfig _uc = IFCache.Get(key) as UserConfig ;
            if (_uc != null) IFCache.Max(key, uc);
            //如果主题已修改则记录历史
            if (favTheme) 
            {                
                // The layout favorite is named with the current time's string form.
                Favorites.AddLayoutToFav(DateTime.Now.ToString(), uc, FavoriteFlag.Updated);
            }

            return SpacesDataProvider.Instance().UpdateUserConfig(uc);
        }
        /// <summary>
        /// 更新用户的附属属性 
        /// </summary>
        public static int UpdateUserConfig(UserConfig uc)
        {
            return UpdateUserConfig(uc, false);
        }

        /// <summary>
        /// 根据BlogID取得附属属性 
        /// </summary>
        public static UserConfig GetUserConfigByBlogID(int blogID)
        {
            return SpacesDataProvider.Instance().GetUserConfigByBlogID(blogID);
        }

        /// <summary>
        /// 根据用户名获得用户
        /// </summary>
        public static User GetUser(string username)
        {
            return SpacesDataProvider.Instance().GetUser(username);
        }

        /// <summary>
        /// 取得当前浏览空间的用户附属信息 
        /// </summary>
        public static UserConfig GetCurrentUserConfig()
        {
            // Returns null when SpacesContext gives an empty account.
            UserConfig uc = null;
            string account = SpacesContext.Current.Account;

            if (account != string.Empty)
            {
                uc = GetUserConfig(account);
            }
            return uc;
        }

        /// <summary>
        /// 取得当前用户 
        /// </summary>
        public static User GetCurrentUser()
        {
            // Same account source as GetCurrentUserConfig, but the user is read through Cacher
            // rather than GetUserByAccount.
            User u = null;
            //当前用户改为取account
            string account = SpacesContext.Current.Account;

            if (account != string.Empty)
            {
                u = Cacher.GetUser(account);
            }
            return u;
        }

        /// <summary>
        /// 取得某个IP当天注册的用户数 
        /// </summary>
        public int GetDayRegIPCount(string ipAddress)
        {
            return SpacesDataProvider.Instance().GetDayRegIPCount(ipAddress);
        }
               


		/// <summary>
		/// Returns null when the request is unauthenticated, when the forms cookie is missing or
		/// empty, when decryption yields no ticket, or when the user data is empty. Otherwise the
		/// URL-decoded user data is split on '|'. For example, "Admin%7cEditor" decodes to
		/// "Admin|Editor" and gives ["Admin", "Editor"]. This is the reverse of the encoding in
		/// SetTicket.
		/// </summary>
		public static string[] GetRolesByCookies(string account)
		{
			string [] roles = null;

			if(!SpacesContext.Current.Context.User.Identity.IsAuthenticated)
				return roles;

            HttpCookie cookie=SpacesContext.Current.Context.Request.Cookies[FormsAuthentication.FormsCookieName];
            if (cookie == null || String.IsNullOrEmpty(cookie.Value)) return roles;
            FormsAuthenticationTicket ticket = FormsAuthentication.Decrypt(cookie.Value);
            string cookieString = ticket == null ? null : HttpUtility.UrlDecode(ticket.UserData);
			if (String.IsNullOrEmpty(cookieString)) return roles;
			return cookieString.Split('|');
		}
		/// <summary>
		/// 设置Cookies
		/// </summary>
		public static void SetTicket(string name,bool isPersistent)
		{
            // Role names are joined with '|' and then URL-encoded, which is the format
            // GetRolesByCookies undoes.
            string[] roles = Roles.GetUserRoleNames(name);
                        
            string data=string.Join ("|",roles);

            FormsAuthentication.SetAuthCookie(name, isPersistent);

            string ticketData = HttpUtility.UrlEncode(data);
            
            // The ticket expires seven days after issue whatever isPersistent is. The HttpCookie
            // built below gets no Expires value, so the browser keeps it only for the session.
            FormsAuthenticationTicket ticket = new FormsAuthenticationTicket(1, name, DateTime.Now, DateTime.Now.AddDays(7.0), isPersistent,ticketData, FormsAuthentication.FormsCookiePath);

            string cookieString = FormsAuthentication.Encrypt(ticket);
            HttpCookie cookie=new HttpCookie(FormsAuthentication.FormsCookieName , cookieString);
            // The domain from Utils.GetCurrentDomain lets the cookie be sent to every host under
            // that domain.
            cookie.Domain = Utils.GetCurrentDomain();
            SpacesContext.Current.Context.Response.Cookies.Add(cookie);

            //如果是web环境 设置Context.User
            //取得配置对象 
            UserConfig cfg;
            // Context.User is replaced only in a web context. Because the assignment compiles,
            // UserConfig serves as the request principal.
            if (HttpContext.Current != null)
            {
                //根据Name取得 user userconfig
                cfg = Users.GetUserConfig(name);
                HttpContext.Current.User = cfg;
            }
		}

        public Users()
        {
            
        }
        


    }

	/// <summary>
	/// Serializable user record with plain properties. Two setters change the stored value:
	/// NickName and Question.
	/// </summary>
	[Serializable]
	public class User
	{
		#region private members


	    private string account;  
	    private int active;
	    private string urlAddress;
	    private string username;
	    private string recommend;
	    private string country;
        private string state; 
        private DateTime birthday;
	    private string nickName;
	    private Gender gender;
	    private string password;
	    private string question;
	    private string answer;
	    private string city;
	    private string address;
	    private string postcode;
	    private string idNumber;
	    private string phone;
	    private string email;
	    private string regIP;
	    private string lastIP;
	    private DateTime	dateLastLogin;
	    private DateTime created;

        /// <summary>
        /// 区/州/国家
        /// </summary>
        public string State
        {
            get { return state; }
            set { state = value; }
        }
        /// <summary>
        /// 登录名
        /// </summary>
        public String Username
        {
            get { return username; }
            set { username = value; }
        }
        /// <summary>
        /// 博客地址
        /// </summary>
        public String UrlAddress
        {
            get { return urlAddress; }
            set { urlAddress = value; }
        }
        /// <summary>
        /// 激活状态
        /// </summary>
        public int Active
        {
            get { return active; }
            set { active = value; }
        }

        
        /// <summary>
        /// 生日
        /// </summary>
        public DateTime Birthday
        {
            get { return birthday; }
            set { birthday = value; }
        }
        /// <summary>
        /// 空间ID
        /// </summary>
        public String Account
        {
            get { return account; }
            set { account = value; }
        }
        /// <summary>
        /// 昵称
        /// </summary>
        public String NickName
        {
            get { return nickName; }
            set
            {
                // The bad-word filter runs on every assignment, so the value read back can differ
                // from the one assigned.
                nickName = Formatter.FilterBadWords(value);
            }
        }
        /// <summary>
        /// 性别 
        /// </summary>
        public Gender Gender
        {
            get { return gender; }
            set { gender = value; }
        }
        /// <summary>
        /// 登录密码
        /// </summary>
        public String Password
        {
            get { return password; }
            set { password = value; }
        }
        /// <summary>
        /// 密码提示问题
        /// </summary>
        public String Question
        {
            get { return question; }
            // Question passes through Utils.SqlInput when set; Answer and the other fields are
            // stored as given.
            set { question = Utils.SqlInput(value); }
        }
        /// <summary>
        /// 密码问题答案
        /// </summary>
        public String Answer
        {
            get { return answer; }
            set { answer = value; }
        }
        /// <summary>
        /// 居住城市
        /// </summary>
        public String City
        {
            get { return city; }
            set { city = value; }
        }
        /// <summary>
        ///居住地址 
        /// </summary>
        public String Address
        {
            get { return address; }
            set { address = value; }
        }
        /// <summary>
        /// 邮编
        /// </summary>
        public String Postcode
        {
            get { return postcode; }
            set { postcode = value; }
        }
        /// <summary>
        /// 国家
        /// </summary>
        public string Country
        {
            get { return country; }
            set { country = value; }
        }
        /// <summary>
        /// 身份证ID
        /// </summary>
        public String IdNumber
        {
            get { return idNumber; }
            set { idNumber = value; }
        }
        /// <summary>
        /// 电话
        /// </summary>
        public String Phone
        {
            get { return phone; }
            set { phone = value; }
        }
        /// <summary>
        /// email
        /// </summary>
        public String Email
        {
            get { return email; }
            set { email = value; }
        }
        /// <summary>
        /// 注册IP
        /// </summary>
        public String RegIP
        {
            get { return regIP; }
            set { regIP = value; }
        }
        /// <summary>
        /// 最后登录IP
        /// </summary>
        public String LastIP
        {
            get { return lastIP; }
            set { lastIP = value; }
        }
        /// <summary>
        /// 最后登录时间
        /// </summary>
        public DateTime DateLastLogin
        {
            get { return dateLastLogin; }
            set { dateLastLogin = value; }
        }
        /// <summary>
        /// 注册时间
        /// </summary>
        public DateTime Created
        {
            get { return created; }
            set { created = value; }
        }
        /// <summary>
        /// 扩展属性
        /// </summary>
        public string Recommend
        {
            get { return recommend; }
            set { recommend = value; }
        }

        /// <summary>
        /// Belongs to the serialized state, since it is not marked NonSerialized.
        /// </summary>
        private UserConfig config = null;
        /// <summary>
        /// 用户空间属性配置――附属属性
        /// </summary>
        public UserConfig Config
        {
            get
            {
                // Loads through Users.GetUserConfig, and so through the cache, using the account
                // field. A null result is not remembered, so every later read queries again.
                // Assigning Config overrides the loaded value.
                if (config == null)
                    config = Users.GetUserConfig(this.account);
                return config;
            }
            set { config = value; }
		}
		#endregion
	}
}
