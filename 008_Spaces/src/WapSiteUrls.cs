/*
 * Builds the WAP URL table from SiteUrls.config under Globals.SystemFilePath. It fills a
 * name-to-template map, a lowercased template-to-name map and a list of rewrite rules for entries
 * carrying both vanity and pattern attributes. The constructor also hands itself and a
 * CacheDependency on the config file to IFCache.Max under SiteUrlsKey plus "forWap". Most URL
 * methods fill a template with string.Format and pass the result through FormatUrl, which calls
 * Response.ApplyAppPathModifier; others return the template or a built string as is. The
 * constructor, the indexer and FormatUrl all need a live HttpContext.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.Caching;
using System.Collections;
using System.Xml;
using System.Web.Security;

namespace Spaces
{
    /// <summary>
    /// 维护Site中可用的Urls的集合
    /// </summary>
    public class WapSiteUrls
    {
        /// <summary>
        /// Captured from HttpContext.Current when the instance is created; the indexer reads
        /// HttpContext.Current again instead of using this field.
        /// </summary>
        HttpContext Context = HttpContext.Current;

        NameValueCollection paths = null;
        NameValueCollection reversePaths = null;

        /// <summary>
        /// The initializer runs for each instance, so the constructor's "/" prefix gives
        /// "/SiteUrls.config" exactly once.
        /// </summary>
        private string siteUrlsXmlFile = "SiteUrls.config";

        private bool enableWaitPage = false;


        /// <summary>
        /// 构造函数，主要用于加载SiteUrls.config中的配置信息
        /// </summary>
        public WapSiteUrls()
        {
            string key = IFCache.KeyWords.SiteUrlsKey + "forWap";
            Config config = Config.GetConfig();

            siteUrlsXmlFile = "/" + siteUrlsXmlFile;
            string path = "";
            path = System.Web.HttpContext.Current.Server.MapPath(Globals.SystemFilePath + siteUrlsXmlFile);

            paths = new NameValueCollection();
            reversePaths = new NameValueCollection();
            reWrittenUrls = new ArrayList();
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            // The document's top-level element must be named "urls"; each of its non-comment
            // children is read as one URL entry.
            XmlNode siteUrlsNode = doc.SelectSingleNode("urls");
            foreach (XmlNode url in siteUrlsNode.ChildNodes)
            {
                if (url.NodeType == XmlNodeType.Comment)
                {
                    continue;
                }

                // Every non-comment entry needs name and path attributes, because reading .Value
                // on a missing attribute throws a NullReferenceException.
                string urlName = url.Attributes["name"].Value;
                // "^" in the config stands for "&" and is turned back into it before ResolveUrl
                // adds the application path, so "/u/{0}/x.aspx?a=1^b=2" under "/app" becomes
                // "/app/u/{0}/x.aspx?a=1&b=2".
                string urlPath = ResolveUrl(url.Attributes["path"].Value.Replace("^", "&"));

                // NameValueCollection.Add keeps duplicates, so two entries with the same name
                // would make paths[name] return both templates joined by a comma.
                paths.Add(urlName, urlPath);

                // The reverse map is keyed by the lowercased template without the application path
                // prefix, so lookups must use that same form.
                reversePaths.Add(url.Attributes["path"].Value.Replace("^", "&").ToLower(), urlName);

                XmlAttribute vanityAttr = url.Attributes["vanity"];
                XmlAttribute patternAttr = url.Attributes["pattern"];

                // Only entries that have both a vanity and a pattern attribute become rewrite
                // rules; entries with just one of them are only named paths.
                if (vanityAttr != null && patternAttr != null)
                {
                    string regex = patternAttr.Value;
                    string vanityUrl = vanityAttr.Value.Replace("^", "&");
                    // A trailing "&" left after the "^" replacement is dropped, so "x.aspx?u=$1^"
                    // is stored as "x.aspx?u=$1".
                    if (vanityUrl.EndsWith("&"))
                        vanityUrl = vanityUrl.Substring(0, vanityUrl.Length - 1);
                    reWrittenUrls.Add(new ReWrittenUrl(urlName, regex, vanityUrl));
                }


            }

            // The dependency is built on the same physical file that was just loaded.
            CacheDependency dp = new CacheDependency(path);
            IFCache.Max(key, this, dp);

        }

        /// <summary>
        /// 根据名称返回路径
        /// </summary>
        public string this[string s]
        {
            get
            {
                // The host is mapped to a name by Utils.DomainToUser. For "www" or "user" the
                // template is returned unchanged, and for any other name every "/{name}"
                // occurrence is removed, so name "alice" turns "/alice/blog.aspx" into
                // "/blog.aspx".
                HttpContext Context = HttpContext.Current;
                string name = Utils.DomainToUser(Context.Request.Url.Host);
                if (name == "www" || name == "user")
                {
                    return paths[s];
                }
                else
                {
                    // For an unknown key, paths[s] is null; on the www or user branch that null is
                    // returned, while here the Replace call throws.
                    string path = paths[s];
                    return path.Replace(string.Format("/{0}", name), "");
                }
            }
        }

        /// <summary>添加评论</summary>
        /// <param name="account"></param> 
        /// <param name="postID"></param>
        public string AddComment(string account, int postID)
        {
            // The template receives the account as {0} and the post ID as {1}; the other formatted
            // methods follow their own argument order the same way.
            return FormatUrl(string.Format(paths["AddComment"], account, postID));
        }
        /// <summary>我的好友</summary>
        /// <param name="account"></param> 
        public string MyFriends(string account)
        {
            return FormatUrl(string.Format(paths["MyFriends"], account));
        }
        /// <summary>查看评论</summary>
        /// <param name="account"></param> 
        /// <param name="postID"></param>
        public string ViewComment(string account, int postID)
        {
            return FormatUrl(string.Format(paths["ViewComment"], account, postID));
        }
        /// <summary>查看播放视频列表</summary>
        /// <param name="account"></param> 
        public string MyVideo(string account)
        {
            return FormatUrl(string.Format(paths["MyVideo"], account));
        }
        /// <summary>播放那单独一个视频ID</summary>
        /// <param name="account"></param> 
        /// <param name="videoID"></param>
        public string PlayVideo(string account, int videoID)
        {
            return FormatUrl(string.Format(paths["PlayVideo"], account, videoID));
        }

        /// <summary>
        /// 统一的URL格式化
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        private string FormatUrl(string source)
        {
            // ApplyAppPathModifier lets ASP.NET add session state to the path, for example the
            // session ID when cookieless sessions are enabled.
            SpacesContext context = SpacesContext.Current;
            return context.Context.Response.ApplyAppPathModifier(source);
        }


        /// <summary>
        /// When ClubIDByDomain is positive, the whole URL is lowercased and every "/club/{id}" is
        /// replaced with "/"; otherwise the source is returned with its case unchanged.
        /// </summary>
        private string FormatClubUrl(string source)
        {
            if (SpacesContext.Current.ClubIDByDomain > 0)
            {
                return source.ToLower().Replace(string.Format("/club/{0}", SpacesContext.Current.ClubIDByDomain), "/");
            }
            else
                return source;
        }

        /// <summary>
        /// 获得主页的URL
        /// 如果启用了静态URL,那么应当为/
        /// </summary>
        /// <returns></returns>
        public string HomePage()
        {
            // Returned straight from the table, without FormatUrl.
            return paths["HomePage"];
        }

        public string ShowPhoto(string account, int photoID)
        {
            return FormatUrl(string.Format(paths["ShowPhoto"], account, photoID));
        }

        public string UpdateFile(string account, int fileID)
        {
            // The file ID is turned into a string by Utils.EncryptID before formatting, as are the
            // file and directory IDs in the disk methods.
            return FormatUrl(string.Format(paths["UpdateFile"], account, Utils.EncryptID(fileID)));
        }

        public string MusicBox(string account)
        {
            return FormatUrl(string.Format(paths["MusicBox"].ToString(), account));
        }

        public string Album2(string account, int folderID)
        {
            return FormatUrl(string.Format(paths["Album2"].ToString(), account, folderID));
        }


        public string Album(string account)
        {
            return FormatUrl(string.Format(paths["Album"].ToString(), account));
        }

        /// <summary>
        /// 小图片
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public string SmallPhotoUrl(Photo p)
        {
            return SmallPhotoUrl(p.Account, p.CategoryID, p.SmallPic);
        }

        /// <summary>
        /// 小图片
        /// </summary>
        /// <param name="account"></param>
        /// <param name="categoryID"></param>
        /// <param name="imgPath"></param>
        /// <returns></returns>
        public string SmallPhotoUrl(string account, int categoryID, string imgPath)
        {
            // Built from Config.PhotosUrl rather than the config file, so PhotosUrl "/photos",
            // account "bob", category 3 and image "a.jpg" give "/photos/bob/3/small/a.jpg".
            return string.Format("{0}/{1}/{2}/small/{3}", Config.GetConfig().PhotosUrl, account, categoryID, imgPath);
        }

        public string BigPhotoUrl(Photo p)
        {
            return BigPhotoUrl(p.Account, p.CategoryID, p.Image);
        }

        public string BigPhotoUrl(string account, int categoryID, string imgPath)
        {
            // Same layout as the small image path but without the "small" segment.
            return string.Format("{0}/{1}/{2}/{3}", Config.GetConfig().PhotosUrl, account, categoryID, imgPath);
        }


        public string AvatorPhotoUrl(string account, string img)
        {
            // A null or empty image name gives the default avatar under the application path;
            // otherwise the path is built from Config.BlogAlbumUrl.
            if (String.IsNullOrEmpty(img)) return string.Format("{0}/images/AvatarImage.gif", Globals.ApplicationPath);
            return string.Format("{0}/{1}/Avatar/{2}", Config.GetConfig().BlogAlbumUrl, account, img);
        }

        /// <summary>
        /// 获得管理页的URL
        /// </summary>
        /// <returns></returns>
        public string Manage()
        {
            return paths["Manage"].ToString();
        }

        /// <summary>
        /// 获得帮助页的URL
        /// </summary>
        /// <returns></returns>
        public string Help()
        {
            return paths["Help"].ToString();
        }

        /// <summary>
        /// 获得注册页的URL
        /// </summary>
        /// <returns></returns>
        public string Register()
        {
            return paths["Register"].ToString();
        }

        public string EditMode(string account)
        {
            // The literal "1" fills the template's second placeholder after the account.
            return FormatUrl(string.Format(paths["EditMode"].ToString(), account, "1"));
        }

        /// <summary>
        /// 发表的URL
        /// </summary>
        /// <returns></returns>
        public string BlogPost()
        {
            return paths["BlogPost"].ToString();
        }

        /// <summary>
        /// 用户首页的URL
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public string Default(string account)
        {
            return FormatUrl(string.Format(paths["Default"], account));
        }
        public string BlogHome(string account)
        {
            return FormatUrl(string.Format(paths["BlogHome"], account));
        }

        /// <summary>
        /// 登陆页的URL
        /// </summary>
        /// <returns></returns>
        public string Login()
        {
            return paths["Login"].ToString();
        }

        /// <summary>
        /// 退出的URL
        /// </summary>
        /// <returns></returns>
        public string Logout()
        {
            return paths["Logout"].ToString();
        }

        /// <summary>
        /// 某个博客的RSS地址
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public string WeblogsFeed(string account)
        {
            return FormatUrl(string.Format(paths["WeblogsFeed"], account));
        }

        /// <summary>
        /// 某个博客的RSS地址
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public string WeblogsAtom(string account)
        {
            return FormatUrl(string.Format(paths["WeblogsAtom"], account));
        }

        /// <summary>
        /// 博客分页地址
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public string BlogPage(string account, int page)
        {
            return FormatUrl(string.Format(paths["BlogPage"], account, page));
        }

        /// <summary>
        /// 计算Url地址
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public string Account(string path)
        {
            // The caller's string fills {0}, and the result skips FormatUrl.
            return string.Format(paths["Account"], path);
        }

        /// <summary>
        /// 按分类区分的博文信息
        /// </summary>
        /// <param name="account"></param>
        /// <param name="categoryID"></param>
        /// <returns></returns>
        public string BlogCategory(string account, int categoryID)
        {
            return FormatUrl(string.Format(paths["BlogCategory"], account, categoryID));
        }
        /// <summary>
        /// 按分类区分的博文信息
        /// </summary>
        /// <param name="account"></param>
        /// <param name="categoryID"></param>
        /// <returns></returns>
        public string BlogCategoryPage(string account, int categoryID, int page)
        {
            return FormatUrl(string.Format(paths["BlogCategoryPage"], account, categoryID, page));
        }


        #region 文件管理
        public string DiskHome(string account)
        {
            return FormatUrl(String.Format(paths["DiskHome"], account));
        }

        public string UserDisk(string account, int directoryID)
        {
            return FormatUrl(string.Format(paths["UserDisk"], account, Utils.EncryptID(directoryID)));
        }

        public string GoDirectory(string account, int directoryID)
        {
            return FormatUrl(string.Format(paths["GoDirectory"], account, Utils.EncryptID(directoryID)));
        }

        /// <summary>
        /// 博文查看的绝对路径
        /// </summary>
        /// <returns></returns>
        public string BlogView(string account, int postID)
        {
            return FormatUrl(string.Format(paths["BlogView"], account, postID));
        }

        /// <summary>
        /// 博文查看的绝对路径
        /// </summary>
        /// <returns></returns>
        public string BlogView2(string account, int postID, int pageIndex)
        {
            return FormatUrl(string.Format(paths["BlogView2"], account, postID, pageIndex));
        }

        /// <summary>播放MP3 地址</summary>
        /// <param name="account"></param> 
        /// <param name="fileID"></param>
        public string PlayMP3(string account, int fileID)
        {
            return FormatUrl(string.Format(paths["PlayMP3"], account, Utils.EncryptID(fileID)));
        }

        /// <summary>
        /// 下载地址
        /// </summary>
        /// <param name="account"></param>
        /// <param name="fileID"></param>
        /// <returns></returns>
        public string DownloadPage(string account, int fileID)
        {
            return FormatUrl(string.Format(paths["download"], account, Utils.EncryptID(fileID)));
        }

        /// <summary>
        /// 编辑WORD
        /// </summary>
        /// <param name="account"></param>
        /// <param name="fileID"></param>
        /// <returns></returns>
        public string EditDoc(string account, int fileID)
        {
            return FormatUrl(string.Format(paths["EditDoc"], account, Utils.EncryptID(fileID)));
        }

        public string TagFeed(string tag)
        {
            // The tag is URL-encoded here, while TagPage and TagPage2 insert it unencoded.
            return string.Format(paths["TagFeed"], System.Web.HttpUtility.UrlEncode(tag));
        }


        /// <summary>小说阅读页面</summary>
        /// <param name="account"></param> 
        /// <param name="fileID"></param>
        public string ReadPage(string account, int fileID)
        {
            return FormatUrl(string.Format(paths["ReadPage"], account, Utils.EncryptID(fileID)));
        }

        public string PlayFlash(string account, int fileID)
        {
            return FormatUrl(string.Format(paths["PlayFlash"], account, Utils.EncryptID(fileID)));
        }

        /// <summary>私有文件密码验证页面</summary>
        /// <param name="account"></param> 
        /// <param name="fileID"></param>
        public string FileKey(string account, int fileID)
        {
            return FormatUrl(string.Format(paths["FileKey"], account, Utils.EncryptID(fileID)));
        }

        public string Operation(string account, int directoryID)
        {
            return FormatUrl(string.Format(paths["Operation"], account, Utils.EncryptID(directoryID)));
        }

        public string DelFolder(string account, int directoryID)
        {
            return FormatUrl(string.Format(paths["DelFolder"], account, Utils.EncryptID(directoryID)));
        }

        public string SetFolder(string account, int directoryID)
        {
            return FormatUrl(string.Format(paths["SetFolder"], account, Utils.EncryptID(directoryID)));
        }
        #endregion

        public string PostView(DateTime dt, int postID)
        {
            // The date is split into year, month and day as plain integers for the overload that
            // takes each part.
            return PostView(dt.Year, dt.Month, dt.Day, postID);
        }

        public string PostView(int year, int month, int day, int postID)
        {
            // Fills ViewPost with year, month, day and post ID in that order and does not pass
            // through FormatUrl.
            return string.Format(paths["ViewPost"], year, month, day, postID);
        }

        public string TagPage(string account, string tag)
        {
            return FormatUrl(string.Format(paths["TagPage"], account, tag));
        }

        public string TagPage2(string account, string tag, int page)
        {
            return FormatUrl(string.Format(paths["TagPage2"], account, tag, page));
        }

        /// <summary>
        /// 解析Url
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private static string ResolveUrl(string path)
        {
            // An empty ApplicationPath leaves the path unchanged; otherwise it is prefixed with no
            // separator added.
            if (Globals.ApplicationPath.Length > 0)
                return Globals.ApplicationPath + path;
            else
                return path;
        }

        /// <summary>
        /// 去掉URL尾部参数
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string RemoveParameters(string url)
        {
            // A null URL gives an empty string rather than null.
            if (url == null)
                return string.Empty;

            int pos = url.IndexOf("?");

            // Only a "?" after the first character counts, so "/a.aspx?x=1" gives "/a.aspx" but
            // "?x=1" is returned whole.
            if (pos > 0)
                return url.Substring(0, pos);

            return url;
        }

        /// <summary>
        /// 解析查询字符串
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private static NameValueCollection ExtractQueryParams(string url)
        {
            int pos = url.IndexOf("?");
            NameValueCollection nvc = new NameValueCollection();

            // As in RemoveParameters, a missing "?" or one at index 0 yields an empty collection.
            if (!(pos > 0))
                return nvc;


            string RawQueryString = url.Substring(pos + 1);

            string[] Params = RawQueryString.Split('&');
            foreach (string Param in Params)
            {
                // Values are not URL-decoded, and only the text between the first and second "="
                // is kept, so "a=b=c" stores "b" and a bare "a" stores an empty value.
                string[] Tokens = Param.Split('=');
                string ParamName = Tokens[0];
                string ParamValue = string.Empty;

                if (Tokens.Length > 1)
                    ParamValue = Tokens[1];

                // A repeated name is added again, and NameValueCollection then reports its values
                // joined by commas.
                nvc.Add(ParamName, ParamValue);
            }

            return nvc;
        }

        /// <summary>
        /// 给一个URL添加参数String
        /// </summary>
        /// <param name="url"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static string FormatUrlWithParameters(string url, string parameters)
        {
            if (url == null)
                return string.Empty;
            // parameters must be non-null; an empty string leaves the URL unchanged, and anything
            // else is joined after a "?".
            if (parameters.Length > 0)
                url = url + "?" + parameters;

            return url;
        }


        /// <summary>
        /// 是否启用等待页面
        /// </summary>
        public bool EnableWaitPage
        {
            get { return true; }
            set { enableWaitPage = value; }
        }

        /// <summary>
        /// Keyed by the lowercased template as written in the config, without the application path
        /// prefix.
        /// </summary>
        public NameValueCollection ReversePaths
        {
            get { return reversePaths; }
        }

        /// <summary>
        /// Filled by the constructor with one ReWrittenUrl per config entry that has both vanity
        /// and pattern attributes, in file order.
        /// </summary>
        ArrayList reWrittenUrls = null;

        /// <summary>
        /// 可用的重写后的Url
        /// </summary>
        public ArrayList ReWrittenUrls
        {
            get { return reWrittenUrls; }
        }

        /// <summary>
        /// 跳转信息
        /// </summary>
        /// <param name="msgType"></param>
        /// <returns></returns>
        public string Message(MessageType msgType)
        {
            // The enum is cast to its integer value, which fills the Message template's only
            // placeholder.
            return string.Format(paths["Message"], (int)msgType);
        }
    }
}
