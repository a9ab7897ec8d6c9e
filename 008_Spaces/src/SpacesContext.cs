/*
 * Gathers per-request state for pages. The constructor reads the current HttpContext and parses
 * the query string into IDs, names and flags, then ends the response when the caller's IP or the
 * requested account is blocked. Current returns the instance stored under 'SpacesContext' in
 * HttpContext.Items, or a new request-less one outside a request. UserConfig, Domain and ClubInfo
 * are filled on first read and reused for the life of the instance. Static helpers read integers
 * from the query string, join posted form values and redirect to login or message pages.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Diagnostics;

namespace Spaces
{
    /// <summary>
	/// SpacesContext module.
	/// </summary>
    public class SpacesContext
    {
        #region private property

        private int userID; // 当前用户编号（未登陆用户，编号为-1）
        private HttpContext context; // Http 当前上下文
        /// <summary>
        /// Started in the constructor only when a request exists.
        /// </summary>
        private Stopwatch stopwatch = new Stopwatch();
        /// <summary>
        /// Set when the instance is created, even when there is no HttpContext.
        /// </summary>
        private DateTime requestStartTime = DateTime.Now;
        private string currentDirectory; // 当前目录
        private string account; // 当前空间账号
        private string fileName; // 文件名
        private string domain;   // 当前域名
        private int postID; // 日志编号
        private int blogID; // 当前空间编号（日志编号）
        private int directoryID; // 目录 编号
        private int page; // 当前页码
        private int categoryID; //相册分类
        private int fileID; // 文件编号
        private int messageID;// 留言ID
        private string language;						// 语言
        private int clubID;
        private int videoID;
        private int activityID;
        private bool editMode = false;
        /// <summary>
        /// Raised by AddQuery and starts at 0 for each instance.
        /// </summary>
        private int queries = 0;
        private int clubIDByDomain = -1;	// 这里设为-1且无效的ClubID
        private Club.ClubInfo clubInfo;
        private int forumID;

        private ContextType contextType = ContextType.WebSite;
        private bool isBoundDomain = false;
        private string userByDomain = String.Empty;
        private UserConfig userConfig;
        private string userIpAddress;     // 当前用户的IP地址
        private string tag;
        #endregion

        #region constructor

        /// <summary>
        /// 构造 SpacesContext 类型的实例（仅供 Current 属性函数调用）。
        /// </summary>
        public SpacesContext(ContextType type)
        {
            context = HttpContext.Current;
            // With no request the constructor stops here. The stopwatch stays stopped, contextType
            // stays WebSite whatever type was passed, strings stay null, and the IDs stay 0 rather
            // than the -1 a failed parse would give.
            if (context == null)
                return;

            stopwatch.Start();

            contextType = type;

            // [重要] 获取操作硬盘文件时使用的编号。
            fileID = Utils.DecryptID(context.Request.QueryString["FileID"]);

            // 获得通用查询串（访客编号、空间拥有者用户名（账号）、当前文件夹编号、日志编号、文件夹编号、文件编号）
            userID = GetIntFromQueryString(context, "UserID");
            // Missing string parameters become empty strings, so Account, which calls ToLower,
            // never meets null from this path.
            currentDirectory = context.Request.QueryString["CurrentDirectory"];
            if (currentDirectory == null)
                currentDirectory = string.Empty;
            account = context.Request.QueryString["Account"];
            if (account == null)
                account = string.Empty;
            fileName = context.Request.QueryString["FileName"];
            if (fileName == null)
                fileName = string.Empty;
            // Each of these is -1 when the key is missing or its value is not a whole number; see
            // GetIntFromQueryString.
            blogID = GetIntFromQueryString(context, "BlogID");
            postID = GetIntFromQueryString(context, "PostID");
            clubID = GetIntFromQueryString(context, "ClubID");
            page = GetIntFromQueryString(context, "Page");
            messageID = GetIntFromQueryString(context, "messageID");
            directoryID = Utils.DecryptID(context.Request.QueryString["DirectoryID"]);
            categoryID = GetIntFromQueryString(context, "CategoryID");
            videoID = GetIntFromQueryString(context, "VideoID");

            // Only -1 is mapped to 0; every other decrypted value passes through.
            if (directoryID == -1)
                directoryID = 0;

            activityID = GetIntFromQueryString(context, "ActivityID");

            // REMOTE_ADDR is the address of the peer that opened the connection.
            userIpAddress = context.Request.ServerVariables["REMOTE_ADDR"];

            // 是否进入编辑状态？
            if (context.Request.QueryString["owner"] == null)
                editMode = false;
            else
                editMode = true;

            tag = context.Request.QueryString["tag"];
            forumID = GetIntFromQueryString(context, "ForumID");

            // The IP check runs before the account check. Response.End stops the request by
            // throwing ThreadAbortException, so a blocked request never leaves this constructor.
            if (SiteTools.IsIPDisallowed(userIpAddress))
            {
                context.Response.Write("您的IP被禁止访问！");
                context.Response.End();
            }

            // Uses the Account property, which at this point is the lowercased Account query
            // value, because UserByDomain can only be set after construction.
            if (SiteTools.AccountDisallowed(Account))
            {
                context.Response.Write("该帐号已被管理员禁用！");
                context.Response.End();
            }
        }
        #endregion

        /// <summary>
        /// 跳转到 Message 页面。
        /// </summary>
        public static void RedirectToMessage(MessageType msgType)
        {
            // Requires a SpacesContext already stored in HttpContext.Items; otherwise Current is
            // null and this throws NullReferenceException.
            Current.Context.Response.Redirect(Globals.GetSiteUrls().Message(msgType));
        }
        /// <summary>
        /// 跳转到登陆页面
        /// </summary>
        public static void GoToLogin()
        {
            // The raw URL, path plus query, is the page to come back to.
            string backUrl = Current.Context.Request.RawUrl;
            GoToLogin(backUrl);
        }

        public static void GoToLogin(string backUrl)
        {
            // backUrl is URL-encoded, so '/a?b=1' arrives as 'backUrl=%2fa%3fb%3d1' and its own
            // '?' and '=' don't break up the login URL's query.
            Current.Context.Response.Redirect(string.Format("{0}?backUrl={1}", Globals.GetSiteUrls().Login(), HttpUtility.UrlEncode(backUrl)));
        }

        /// <summary>
        /// 获取当前 SpacesContext 对象实例
        /// </summary>
        public static SpacesContext Current
        {
            get
            {
                // Outside a request, every call builds a new empty instance, so nothing set on it
                // persists. Inside a request, the stored instance is returned, or null if none was
                // stored.
                if (HttpContext.Current == null)
                    return new SpacesContext(ContextType.WebSite);
                return (SpacesContext)HttpContext.Current.Items["SpacesContext"];
            }
        }

        /// <summary>
        /// Joins, with commas, the values of the form fields whose names start with fix. With fix
        /// 'id_' and fields id_1=5, id_2=7 and name=x, the result is '5,7'.
        /// </summary>
        public static string GetParamList(string fix)
        {
            HttpContext context = HttpContext.Current;
            if (context == null)
                return string.Empty;

            System.Collections.Specialized.NameValueCollection forms = context.Request.Form;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            for (int i = 0; i < forms.Count; i++)
            {
                if (forms.GetKey(i).StartsWith(fix))
                {
                    sb.AppendFormat("{0},", forms[i]);
                }
            }

            // Drops the trailing comma. With no matching field the builder is empty and the result
            // is an empty string.
            if (sb.Length > 0)
                sb.Remove(sb.Length - 1, 1);

            return sb.ToString();
        }

        /// <summary>
        /// 从 QueryString 中获得整型
        /// </summary>
        /// <returns>返回 int 类型。</returns>
        public static int GetIntFromQueryString(HttpContext context, string key)
        {
            // -1 means missing or unusable, so a literal '-1' in the query can't be told apart
            // from an absent key.
            int value = -1;

            string s = context.Request.QueryString[key];

            if (s == null)
                return value;

            try
            {
                // Cuts a '#' suffix, so '12#top' gives 12. A '#' at index 0 is not cut, so '#5'
                // fails to convert and gives -1.
                if (s.IndexOf("#") > 0)
                    s = s.Substring(0, s.IndexOf("#"));

                // Empty text, letters or values beyond Int32 range throw here, and the catch
                // leaves value at -1. Surrounding whitespace and a leading sign are accepted, so '
                // -3' gives -3.
                value = Convert.ToInt32(s);
            }
            catch	// 转型失败
            {
            }

            return value;
        }

        public static string GetApplicationName()
        {
            return GetApplicationName(HttpContext.Current);
        }

        public static string GetApplicationName(HttpContext context)
        {
            if (context == null)
                return "";
            string host = context.Request.Url.Host;
            string appPath = context.Request.ApplicationPath;
            return host + appPath;
        }

        #region public property

        /// <summary>
        /// 获取 HttpContext 类型的对象实例。
        /// </summary>
        public HttpContext Context
        {
            get
            {
                // Without a request, a new HttpContext built from null is returned on each read
                // instead of null.
                if (context == null)
                    return new HttpContext(null); // 避免出现 Null 值。

                return context;
            }
        }

        /// <summary>
        /// 获取当前用户的编号
        /// </summary>
        public int UserID
        {
            get
            {
                return userID;
            }
        }

        public int ForumID
        {
            get { return forumID; }
        }

        public Stopwatch Stopwatch
        {
            get { return stopwatch; }
        }

        public int Queries
        {
            get { return queries; }
        }

        /// <summary>
        /// Plain increment on this instance; Queries reports the running count.
        /// </summary>
        public void AddQuery()
        {
            queries++;
        }

        public string Language
        {
            get { return language; }
            set { language = value; }
        }

        public int ActivityID
        {
            get { return activityID; }
        }

        public int MessageID
        {
            get { return messageID; }
        }

        public DateTime RequestStartTime
        {
            get { return requestStartTime; }
        }

        public int ClubIDByDomain
        {
            get { return clubIDByDomain; }
            set { clubIDByDomain = value; }
        }

        public int ClubID
        {
            get { return clubID; }
            set { clubID = value; }
        }

        public int PostID
        {
            get { return postID; }
        }

        public int FileID
        {
            get { return fileID; }
        }

        /// <summary>
        /// True when the query string has an 'owner' key at all, whatever its value, even empty.
        /// </summary>
        public bool EditMode
        {
            get { return editMode; }
        }

        public int BlogID
        {
            get { return blogID; }
        }

        public int VideoID
        {
            get { return videoID; }
        }

        public int CategoryID
        {
            get { return categoryID; }
        }

        /// <summary>
        /// 获取文件名
        /// </summary>
        public string FileName
        {
            get { return fileName; }
        }

        /// <summary>
        /// 获取当前用户的帐号。
        /// </summary>
        public string Account
        {
            get {

                // A non-empty UserByDomain takes precedence over the Account query value. Either
                // way the result is lowercased, so 'Demo' and 'demo' name the same space.
                if (!string.IsNullOrEmpty(userByDomain))
                    return userByDomain.ToLower();
                else
                    return account.ToLower();
            }
        }

        /// <summary>
        /// 获取是否授权
        /// </summary>
        public bool IsAuthenticated
        {
            // Goes through Context, so without a request it reads the substitute HttpContext; it
            // also depends on Context.User being set.
            get { return Context.User.Identity.IsAuthenticated; }
        }

        /// <summary>
        /// 当前页索引
        /// </summary>
        public int Page
        {
            get { return page; }
        }

        /// <summary>
        /// 获取当前浏览的文件夹
        /// </summary>
        public string CurrentDirectory
        {
            get { return currentDirectory; }
        }

        /// <summary>
        /// 获取当前目录 编号
        /// </summary>
        public int DirectoryID
        {
            get { return directoryID; }
        }

        /// <summary>
        /// 获取用户配置
        /// </summary>
        public User User
        {
            // Not cached: each read calls Users.GetCurrentUser again.
            get { return Users.GetCurrentUser(); }
        }

        /// <summary>
        /// 是否绑定二级域名
        /// </summary>
        public bool IsBoundDomain
        {
            get { return isBoundDomain; }
            set { isBoundDomain = value;}
        }

        public UserConfig UserConfig
        {
            get
            {
                // Filled on first read from the raw account query value (not the lowercased
                // Account property and not UserByDomain), otherwise from the signed-in user's
                // name. The sign-in check goes through Current rather than this instance's own
                // context. When neither source applies, the field stays null and the lookup runs
                // again on every read.
                if (userConfig == null)
                {
                    if (!string.IsNullOrEmpty(account))
                        userConfig = Users.GetUserConfig(account);
                    else if (Current.Context.User.Identity.IsAuthenticated)
                        userConfig = Users.GetUserConfig(Current.Context.User.Identity.Name);
                }

                return userConfig;
            }
        }

        public string Domain
        {
            get
            {
                // The host is read once and kept for the life of the instance.
                if(domain == null)
                    domain = Context.Request.Url.Host;
                return domain;

            }
        }

        /// <summary>
        /// Splits the configured DomainFix on '|' and looks for an exact, case-sensitive match.
        /// With 'one.example|two.example', 'two.example' matches but 'Two.example' and 'example' do
        /// not.
        /// </summary>
        private bool ChkDomainFix(string fix)
        {
            string domainFixs = Spaces.Config.GetConfig().DomainFix;
            string[] fixs = domainFixs.Split(new char[] { '|' });
            for (int i = 0; i < fixs.Length; i++)
            {
                if (fix == fixs[i])
                    return true;
            }

            return false;

        }

        /// <summary>
        /// 通过域名获取用户
        /// </summary>
        public string UserByDomain
        {
            get { return userByDomain; }
            set { userByDomain = value; }
        }

        public string UserIpAddress
        {
            get { return userIpAddress; }
        }

        /// <summary>
        /// 获取当前的空间信息。
        /// </summary>
        public Spaces.Club.ClubInfo ClubInfo
        {
            get
            {
                // Looked up once by ClubID and kept, so assigning ClubID afterwards does not
                // refresh it. A null result is looked up again on the next read.
                if (clubInfo == null)
                {
                    clubInfo = Spaces.Club.Clubs.GetClubInfo(ClubID);
                }
                return clubInfo;
            }
        }

        public string Tag
        {
            get { return tag; }
        }

        public ContextType ContextType
        {
            get { return contextType; }
        }

        #endregion

    }
}
