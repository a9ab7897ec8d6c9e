/*
 * Per-request WAP context that parses query-string values in its constructor, checks IP and
 * account bans, and lazily loads the user config, domain and club info. Values missing from the
 * query string become -1 through GetIntFromQueryString, not the 0 used in the field initializers.
 * The static helpers build redirects, read form and query values, and give the app's name. Current
 * returns the SpacesContext stored under "WapContext" in HttpContext.Items, not an instance of
 * this class.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using System.Text;

namespace Spaces
{
    /// <summary>
    ///WapContext 的摘要说明
    /// </summary>
    [Obsolete("统一用SpacesContext")]
    public class WapContext_bak
    {
        /// <summary>
        /// Captured when the object is created, which is normally early in the request.
        /// </summary>
        private DateTime requestStartTime = DateTime.Now;
        private bool editMode = false;
        /// <summary>
        /// -1 means no club is bound to the current domain.
        /// </summary>
        private int clubIDByDomain = -1;
        private bool isBoundDomain = false;
        private string userByDomain = string.Empty;

        private int userID;
        private HttpContext context; //http上下文对象引用
        private string currentDirectory; //当前目录
        private string account; //当前访问用户
        private string fileName; //当前访问文件名
        private string domain; //域名
        private int postID = 0;
        private int blogID = 0;
        private int directoryID;
        private int page = 0;
        private int categoryID = 0;
        private int fileID = 0;
        private int messageID = 0;
        private string language;
        private int clubID = 0;
        private int videoID = 0;
        private Spaces.Club.ClubInfo clubInfo = null;
        private int forumID;
        private UserConfig userConfig = null;
        private string userIpAddress;
        private string tag = null;   //用于 Tag页

        public int ForumID
        {
            get { return forumID; }
        }
        public string Language { get { return language; } set { language = value; } }
        public int MessageID { get { return messageID; } }
        /// <summary>
        /// 该页请求的时间
        /// </summary>
        public DateTime RequestStartTime
        {
            get { return requestStartTime; }
        }

        /// <summary>
        /// 通过域名绑定的圈子ID
        /// </summary>
        public int ClubIDByDomain
        {
            get { return clubIDByDomain; }
            set { clubIDByDomain = value; }
        }

        /// <summary>
        /// 所查看的圈子ID 
        /// </summary>
        public int ClubID
        {
            get { return clubID; }
            set { clubID = value; }
        }

        /// <summary>
        /// 当前访问日志ID 
        /// </summary>
        public int PostID
        {
            get { return postID; }
        }

        /// <summary>
        /// 当前访问文件ID 
        /// </summary>
        public int FileID
        {
            get { return fileID; }
        }

        /// <summary>
        /// 是否处于编辑模式 
        /// </summary>
        public bool EditMode
        {
            get { return editMode; }
        }

        /// <summary>
        /// 当前访问日志 
        /// </summary>
        public int BlogID
        {
            get { return blogID; }
        }

        /// <summary>
        /// 当前视频ID
        /// </summary>
        public int VideoID
        {
            get { return videoID; }
        }

        /// <summary>
        /// 当前访问栏目 
        /// </summary>
        public int CategoryID
        {
            get { return categoryID; }
        }

        /// <summary>
        /// 当前访问文件名 
        /// </summary>
        public string FileName
        {
            get { return fileName; }
        }

        /// <summary>
        /// 当前访问用户 
        /// </summary>
        public string Account
        {
            get
            {
                // A user bound by domain takes precedence over the query-string account, and both
                // are lowercased. When the object was built without an HttpContext, account stays
                // null and this getter throws.
                if (!string.IsNullOrEmpty(userByDomain))
                    return userByDomain.ToLower();
                return account.ToLower();
            }
        }

        /// <summary>
        /// 当前页码 
        /// </summary>
        public int Page
        {
            get { return page; }
        }

        /// <summary>
        /// 当前文件浏览的目录 
        /// </summary>
        public string CurrentDirectory
        {
            get { return currentDirectory; }
        }

        /// <summary>
        /// 当前文件夹 ID 
        /// </summary>
        public int DirectoryID
        {
            get { return directoryID; }
        }

        public Spaces.User User { get { return Users.GetCurrentUser(); } }

        /// <summary>
        /// 是否通过绑定域名访问 
        /// </summary>
        public bool IsBoundDomain
        {
            get { return isBoundDomain; }
            set { isBoundDomain = value; }
        }

        /// <summary>
        /// 当前Spaces 用户配置 
        /// </summary>
        public UserConfig UserConfig
        {
            get
            {
                // Uses the raw query-string account, not the domain-bound user, and falls back to
                // the login name. If neither yields a config, the lookup is retried on every read.
                if (userConfig == null)
                {
                    if (!string.IsNullOrEmpty(account)) //根据Account 来确定userconfig
                        userConfig = Users.GetUserConfig(account);
                    else if (Current.Context.User.Identity.IsAuthenticated)
                        userConfig = Users.GetUserConfig(Current.Context.User.Identity.Name);
                }
                return userConfig;
            }
        }

        /// <summary>
        /// 当前访问域名 
        /// </summary>
        public string Domain
        {
            get
            {
                if (domain == null)
                    domain = Context.Request.Url.Host;
                return domain;
            }
        }
        /// <summary>
        /// 当前访问域名 是否是 *.*.*的子类
        /// </summary>
        private bool ChkDomainFix(string fix)
        {
            string[] _domainFix = Config.GetConfig().DomainFix.Split('|');
            for (int i = 0; i < _domainFix.Length; i++)
            {
                if (fix == _domainFix[i])
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 通过域名绑定的空间用户
        /// </summary>
        public string UserByDomain
        {
            get { return userByDomain; }
            set { userByDomain = value; }
        }

        /// <summary>
        /// 用户IP 
        /// </summary>
        public string UserIpAddress
        {
            get { return userIpAddress; }
        }

        /// <summary>
        /// 当前查看的Club
        /// </summary>
        public Spaces.Club.ClubInfo ClubInfo
        {
            get
            {
                if (clubInfo == null)
                {
                    // Loaded on first read; when ClubID was absent from the query string, the
                    // lookup gets -1.
                    clubInfo = Spaces.Club.Clubs.GetClubInfo(ClubID);
                }
                return clubInfo;
            }
        }

        /// <summary>
        ///根据TAG来进行搜索 
        /// </summary>
        public string Tag
        {
            get { return tag; }
        }

        /// <summary>
        ///加载上文数据 
        /// </summary>
        public WapContext_bak()
        {
            // Without an HttpContext, every field keeps its initializer, and account and the other
            // strings stay null.
            context = HttpContext.Current;
            if (context == null) return;

            //获得当前请求的 QueryString参数  
            fileID = Utils.DecryptID(context.Request.QueryString["FileID"]);
            userID = GetIntFromQueryString(context, "UserID");
            currentDirectory = context.Request.QueryString["CurrentDirectory"];
            if (currentDirectory == null) currentDirectory = string.Empty;
            account = context.Request.QueryString["Account"];
            if (account == null) account = string.Empty;
            fileName = context.Request.QueryString["FileName"];
            if (fileName == null) fileName = string.Empty;


            blogID = GetIntFromQueryString(context, "BlogID");
            postID = GetIntFromQueryString(context, "PostID");
            clubID = GetIntFromQueryString(context, "ClubID");
            page = GetIntFromQueryString(context, "Page");
            messageID = GetIntFromQueryString(context, "messageID");
            directoryID = Utils.DecryptID(context.Request.QueryString["DirectoryID"]);
            categoryID = GetIntFromQueryString(context, "CategoryID");
            videoID = GetIntFromQueryString(context, "VideoID");

            if (directoryID == -1) directoryID = 0;

            // The address comes from REMOTE_ADDR, the connection's own remote address.
            userIpAddress = context.Request.ServerVariables["REMOTE_ADDR"];

            // True whenever "owner" is present with a value, even an empty one.
            editMode = (context.Request.QueryString["owner"] == null ? false : true);

            tag = context.Request.QueryString["tag"];
            forumID = GetIntFromQueryString(context, "ForumID");

            // These checks run after every field is set. The IP ban is tested before the account
            // ban, and the account test goes through Account, so a domain-bound user is checked
            // first. Response.End stops the rest of the request.
            if (SiteTools.IsIPDisallowed(userIpAddress))
            {
                context.Response.Write("您的IP被禁止访问！");
                context.Response.End();
            }
            if (SiteTools.AccountDisallowed(Account))
            {
                context.Response.Write("该帐号已被管理员禁用！");
                context.Response.End();
            }
        }


        /// <summary>
        ///页面跳转到系统消息页
        /// </summary>
        /// <param name="msgType">消息类型</param>
        public static void RedirectToMessage(MessageType msgType)
        {
            Current.Context.Response.Redirect(Globals.GetSiteUrls().Message(msgType));
        }

        public static void GoToLogin()
        {
            String backUrl = Current.Context.Request.RawUrl;
            GoToLogin(backUrl);
        }

        public static void GoToLogin(string backUrl)
        {
            // backUrl is URL-encoded, so its own '?' and '&' stay inside the single backUrl
            // parameter.
            Current.Context.Response.Redirect(string.Format("{0}?backUrl={1}", Globals.GetSiteUrls().Login(), HttpUtility.UrlEncode(backUrl)));
        }

        /// <summary>
        ///当前对象的静态实例 
        /// </summary>
        public static SpacesContext Current
        {
            get
            {
                // Outside a web request, each read returns a new Wap SpacesContext. Inside one, it
                // returns null if nothing is stored under "WapContext" and throws if something of
                // another type is stored there.
                if (System.Web.HttpContext.Current == null)
                    return new SpacesContext(ContextType.Wap);
                return (SpacesContext)System.Web.HttpContext.Current.Items["WapContext"];
            }
        }

        /// <summary>
        /// Joins the values of form fields whose keys start with fix, separated by commas, and
        /// removes the trailing comma. With fix "chk" and fields chk1=3, chk2=5 and name=x, the
        /// result is "3,5". With no HttpContext, the result is empty.
        /// </summary>
        public static String GetParamList(string fix)
        {
            HttpContext context = HttpContext.Current;
            if (context == null) return string.Empty;

            NameValueCollection values = context.Request.Form;

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < values.Count; i++)
            {
                if (values.GetKey(i).StartsWith(fix))
                {
                    sb.AppendFormat("{0},", values[i]);
                }
            }
            if (sb.Length > 0)
                sb.Remove(sb.Length - 1, 1);

            return sb.ToString();
        }

        /// <summary>
        /// 从QueryString中取得整型值 
        /// </summary>
        /// <param name="context">当前的上下文 </param>
        /// <param name="key">key值 </param>
        /// <returns>返回值 </returns>
        public static int GetIntFromQueryString(HttpContext context, string key)
        {
            // Returns -1 when the key is missing or its value does not convert. Text from a '#'
            // onward is cut only when the '#' is not the first character, so "12#top" gives 12
            // while "#5", "", "abc" and values past the Int32 range all give -1.
            int val = -1;
            string str = context.Request.QueryString[key];
            if (str == null)
                return val;

            try
            {
                if (str.IndexOf("#") > 0)
                    str = str.Substring(0, str.IndexOf("#"));

                val = Convert.ToInt32(str);
            }
            catch
            {
            }
            return val;
        }

        /// <summary>
        /// 取得当前应用程序的目录名(含域名) 
        /// </summary>
        public static string GetApplicationName()
        {
            return GetApplicationName(HttpContext.Current);
        }

        /// <summary>
        /// 取得当前应用程序的目录名(含域名) 
        /// </summary>
        /// <param name="context">HttpContext</param>
        public static string GetApplicationName(HttpContext context)
        {
            // Host followed by the application path: host h with application path /app gives
            // "h/app". With no context, the result is "".
            if (context == null) return "";
            string domain = context.Request.Url.Host;
            string appUrl = context.Request.ApplicationPath;

            return (domain + appUrl);
        }

        /// <summary>
        /// 上下文对象 
        /// </summary>
        public HttpContext Context
        {
            get
            {
                // Never returns null: without a stored context, each read builds a new HttpContext
                // from a null worker request.
                if (context == null)
                    return new HttpContext(null);
                return context;
            }
        }

        /// <summary>
        /// Taken from the "UserID" query value, so it is -1 when that value is absent.
        /// </summary>
        public int UserID
        {
            get { return userID; }
        }
    }
}
