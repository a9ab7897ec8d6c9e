/*
 * Builds the site's link URLs from named format strings loaded out of an XML config file. The
 * constructor chooses SiteUrls.config or SiteUrls2.config by Config.UrlRewriteType. It then fills
 * paths (name to application-rooted format), reversePaths (lower-cased raw path to name) and a
 * list of ReWrittenUrl rules. Finally it stores the instance in IFCache with a CacheDependency on
 * that file. Each URL method takes a format from paths and fills it with String.Format.
 * Personal-space links then go through FormatUrl, and some club links through FormatClubUrl, which
 * shorten URLs for domain-bound users and clubs. A name missing from the config makes paths return
 * null, and the formatting call then throws.
 */
using System;
using System.Collections.Specialized;
using System.Xml;
using Spaces.BBS;

namespace Spaces
{
	public class SiteUrls
	{
		private System.Web.HttpContext Context = System.Web.HttpContext.Current;

		// 增加反向路径哈希表			
		private NameValueCollection paths = null;
		/// <summary>
		/// Keys are the raw config path with '^' turned into '&amp;' and lower-cased, without the
		/// application path that the values in paths get. The ReversePaths property exposes this
		/// collection.
		/// </summary>
		private NameValueCollection reversePaths = null;
		private string siteUrlsXmlFile = "SiteUrls.config";
        private string siteUrlsXmlFile2 = "SiteUrls2.config";
		private bool enableWaitPage = false;
		/// <summary>
		/// Holds one ReWrittenUrl for each config entry that has both a vanity and a pattern
		/// attribute. The ReWrittenUrls property exposes it.
		/// </summary>
		private System.Collections.ArrayList reWrittenUrls = null;

        public SiteUrls()
		{
            string cacheKey = IFCache.KeyWords.SiteUrlsKey;
            Config cg = Config.GetConfig();
            // The chosen file name gets a leading '/' and is then mapped under
            // Globals.SystemFilePath with Server.MapPath.
            if (cg.UrlRewriteType == UrlRewriteType.FullyQualifiedUrl)
                siteUrlsXmlFile = "/" + siteUrlsXmlFile;
            else
                siteUrlsXmlFile = "/" + siteUrlsXmlFile2;

			string xmlPath = "";
			xmlPath = System.Web.HttpContext.Current.Server.MapPath(Globals.SystemFilePath + this.siteUrlsXmlFile);

			this.paths = new NameValueCollection();
			this.reversePaths = new NameValueCollection();
			this.reWrittenUrls = new System.Collections.ArrayList();

			XmlDocument doc = new XmlDocument();
			// If the file is missing or is not well-formed XML, Load throws, and the constructor
			// throws with it.
			doc.Load(xmlPath);

			// The root element must be named "urls". Otherwise SelectSingleNode returns null and
			// the foreach below throws.
			XmlNode urls = doc.SelectSingleNode("urls");

			foreach(XmlNode _url in urls.ChildNodes)
			{
				if(_url.NodeType != XmlNodeType.Comment)
				{
					string name = _url.Attributes["name"].Value;
					// The config writes '&' as '^' because a bare '&' is not allowed in an XML
					// attribute value. Every non-comment entry must have name and path attributes,
					// or reading them throws.
					string path = ResolveUrl(_url.Attributes["path"].Value.Replace("^", "&"));
					// NameValueCollection.Add keeps earlier values, so a name repeated in the
					// config reads back as both formats joined by a comma.
					this.paths.Add(name, path);

					this.reversePaths.Add(_url.Attributes["path"].Value.Replace("^", "&").ToLower(), name);

					XmlAttribute vanity = _url.Attributes["vanity"];
					XmlAttribute pattern = _url.Attributes["pattern"];

					if(vanity != null && pattern != null)
					{
						string _pattern = pattern.Value;
						string _vanity = vanity.Value.Replace("^", "&");

						// A trailing '&' is dropped. For example, a vanity of "u={0}^" becomes
						// "u={0}&" and then "u={0}".
						if(_vanity.EndsWith("&"))
							_vanity = _vanity.Substring(0, _vanity.Length - 1);

						this.reWrittenUrls.Add(new ReWrittenUrl(name, _pattern, _vanity));
					}
				}
			}

            System.Web.Caching.CacheDependency dep = new System.Web.Caching.CacheDependency(xmlPath);
            // The instance caches itself under SiteUrlsKey, passing IFCache a dependency on the
            // same XML file it just read.
            IFCache.Max(cacheKey, this, dep);
		}

        #region 个人空间
        public string RankDetail(string account, int postID)
        {
            return FormatUrl(String.Format(paths["RankDetail"], account, postID));
        }
        public string AddComment(string account, int postID)
        {
            return FormatUrl(String.Format(paths["AddComment"], account, postID));
        }
        public string MyFriends(string account)
        {
            return FormatUrl(String.Format(paths["MyFriends"],account));
        }
        public string ViewComment(string account, int postID)
        {
            return FormatUrl(String.Format(paths["ViewComment"],account, postID));
        }
        public string MyVideo(string account)
        {
            return FormatUrl(String.Format(paths["MyVideo"], account));
        }
        public string PlayVideo(string account,int videoID)
        {
            return FormatUrl(String.Format(paths["PlayVideo"], account, videoID));
        }
        /// <summary>
        /// For a bound domain or a domain-mapped user, "/account" is removed from the URL, e.g.
        /// "/tom/blog.aspx" becomes "/blog.aspx". The account removed is the current context's, not
        /// the one formatted in. Only a lower-case occurrence matches, and every occurrence is
        /// removed. A set language adds "?l=language", or "&l=language" after a query.
        /// </summary>
        private string FormatUrl(string source)
        {
            SpacesContext context = SpacesContext.Current;
            string account = context.Account;
            string language = context.Language;
            if (context.IsBoundDomain || !string.IsNullOrEmpty(context.UserByDomain))
            {
                if (language == null)
                    return source.Replace(string.Format("/{0}", account.ToLower()), "");
                else
                    return source.Replace(string.Format("/{0}", account.ToLower()), "") + (source.IndexOf('?') >= 0 ? "&l=" : "?l=") + language;
            }
            else
            {
                if (language == null)
                    return source;
                else
                {
                    return source + (source.IndexOf('?') >= 0 ? "&l=" : "?l=") + language;
                }
                  
            }
        }
        /// <summary>
        /// Shortens club links only when the current request is on a domain bound to a club. The
        /// whole URL is lower-cased first, including any query values.
        /// </summary>
        private string FormatClubUrl(string source)
        {
            if (SpacesContext.Current.ClubIDByDomain > 0)
            {
                string s = source.ToLower();
                string key = string.Format("/club/{0}", SpacesContext.Current.ClubIDByDomain);
                // A slash is appended so that a URL ending exactly in the club segment also
                // matches the replacement below. For example, with ClubIDByDomain 5, "/club/5"
                // becomes "/club/5/" and then "/".
                if (s.EndsWith(key))
                    s += "/";
                // For example, with ClubIDByDomain 5, "/club/5/bbs.aspx" becomes "/bbs.aspx" and
                // "/club/5?x=1" becomes "/?x=1". Links to other club ids are only lower-cased.
                return s.Replace(key + "/", "/").Replace(key + "?", "/?");
            }
            return source;
        }
        #endregion
        public string HomePage()
        {
            // This returns the configured path as is, without FormatUrl, as Manage, Help,
            // Register, BlogPost, Login and Logout also do.
            return paths["HomePage"];
        }
		public string ShowPhoto(string account, int photoID)
		{
			return FormatUrl(String.Format(paths["ShowPhoto"], account, photoID));
		}

		public string UpdateFile(string account, int fileID)
		{
			// File and directory ids in the disk-related URLs are passed through Utils.EncryptID
			// before formatting, not inserted as plain numbers.
			return FormatUrl(String.Format(paths["UpdateFile"],account,Utils.EncryptID(fileID)));
		}

		//音乐空间
		public string MusicBox(string account)
		{
			return FormatUrl(String.Format(paths["MusicBox"].ToString(), account));
		}
		//相片空间
		public string Album2(string account, int folderID)
		{
			return FormatUrl(String.Format(paths["Album2"].ToString(), account, folderID));
		}
		public string Album(string account)
		{
			return FormatUrl(String.Format(paths["Album"].ToString(), account));
		}
		public string SmallPhotoUrl(Photo p) {
			return SmallPhotoUrl(p.Account, p.CategoryID, p.SmallPic);
		}
		public string SmallPhotoUrl(string account, int categoryID, string imgPath)
		{
          // Photo URLs come from Config.PhotosUrl, not from paths. For example, with PhotosUrl
          // "P", account "tom" and category 3, image "a.jpg" gives "P/tom/3/small/a.jpg". The
          // big-photo form is the same without "/small".
          String urlFormat = "{0}/{1}/{2}/small/{3}";
          return String.Format(urlFormat, Config.GetConfig().PhotosUrl, account, categoryID, imgPath);
		}
    public string BigPhotoUrl(Photo p)
    {
        return BigPhotoUrl(p.Account, p.CategoryID, p.Image);
		}
		public string BigPhotoUrl(string account, int categoryID, string imgPath)
		{
            String urlFormat = "{0}/{1}/{2}/{3}";
            return String.Format(urlFormat, Config.GetConfig().PhotosUrl, account, categoryID, imgPath);
		}
    /// <summary>
    /// 获取用户头像Url地址
    /// </summary>
		public string AvatorPhotoUrl(string account, string img)
		{
			// 用户默认头像和圈子默认头像统一管理
          if (string.IsNullOrEmpty(img))
          {
              // A null or empty image name falls back to the shared default avatar under the
              // application path.
              return string.Format("{0}/images/AvatarImage.gif", Globals.ApplicationPath);
          }
          else
          {
                // Uploaded avatars live under Config.BlogAlbumUrl, in the account's Avatar folder.
                return string.Format("{0}/{1}/Avatar/{2}", Config.GetConfig().BlogAlbumUrl, account, img);
          }
        }
        public string Manage()
        {
            return paths["Manage"].ToString();
        }
        public string Help()
        {
            return paths["Help"].ToString();
        }
        public string Register()
        {
            return paths["Register"].ToString();
        }
        public string EditMode(string account)
        {
            // "1" is always passed as the second format argument.
            return FormatUrl(String.Format(paths["EditMode"].ToString(), account, "1"));
        }
        public string BlogPost()
        {
            return paths["BlogPost"].ToString();
        }
        public string Default(string account)
        {
            return FormatUrl(String.Format(paths["Default"], account));
        }
        public string BlogHome(string account)
        {
            return FormatUrl(String.Format(paths["BlogHome"], account));
        }
        public string Login()
        {
            return paths["Login"].ToString();
        }
        public string Logout()
        {
            return (paths["Logout"].ToString());
        }
        public string WeblogsFeed(string account)
        {
            return FormatUrl(String.Format(paths["WeblogsFeed"], account));
        }
        public string WeblogsAtom(string account)
        {
            return FormatUrl(String.Format(paths["WeblogsAtom"],account));
        }
        public string BlogPage(string account, int page)
        {
            return FormatUrl(String.Format(paths["BlogPage"], account, page));
        }
        public string Account(string path)
        {
            // Account fills its format with the given path and does not go through FormatUrl.
            return String.Format(paths["Account"],path);
        }
        public string BlogCategory(string account, int categoryID)
        {
            return FormatUrl(String.Format(paths["BlogCategory"], account, categoryID));
        }
        public string BlogCategoryPage(string account, int categoryID, int page)
        {
            return FormatUrl(String.Format(paths["BlogCategoryPage"], account, categoryID, page));
        }
		public string DiskHome(string account)
		{
			return FormatUrl(String.Format(paths["DiskHome"], account));
		}

		public string UserDisk(string account, int directoryID)
		{
			return FormatUrl(String.Format(paths["UserDisk"], account, Utils.EncryptID(directoryID)));
		}
		public string GoDirectory(string account,int directoryID)//访问用户文件夹
		{
			return FormatUrl(String.Format(paths["GoDirectory"],account, Utils.EncryptID(directoryID)));
		}
        //日志
		public string BlogView(string account, int postID)
		{
			return FormatUrl(String.Format(paths["BlogView"], account, postID));
		}
		// 分页
		public string BlogView2(string account, int postID,int pageIndex)
		{
			return FormatUrl(String.Format(paths["BlogView2"], account, postID, pageIndex));
		}
		//读取MP3
		public string PlayMP3(string account, int fileID)
		{
            return FormatUrl(String.Format(paths["PlayMP3"], account, Utils.EncryptID(fileID)));
		}
		//读取doc页面
		public string DownloadPage(string account, int fileID)
		{
            return FormatUrl(String.Format(paths["download"], account, Utils.EncryptID(fileID)));
		}

		public string EditDoc(string account, int fileID)
		{
            return FormatUrl(String.Format(paths["EditDoc"], account, Utils.EncryptID(fileID)));
		}
        public string TagFeed(string tag)
        {
            // Only this method URL-encodes the tag. TagPage and TagPage2 insert the tag as given.
            return String.Format(paths["TagFeed"], System.Web.HttpUtility.UrlEncode(tag));
        }
		//下载读取单个Doc
		public string ReadPage(string account, int fileID)
		{
			return FormatUrl(String.Format(paths["ReadPage"],account,Utils.EncryptID(fileID)));
		}
		//读取playFlash
		public string PlayFlash(string account, int fileID)
		{
			return FormatUrl(String.Format(paths["PlayFlash"],account, Utils.EncryptID(fileID)));
		}
        public string FileKey(string account, int fileID)
        {
            return FormatUrl(String.Format(paths["FileKey"], account, Utils.EncryptID(fileID)));
        }

		public string Operation(string account, int directoryID)
		{
			return FormatUrl(String.Format(paths["Operation"],account, Utils.EncryptID(directoryID)));
		}

		public string DelFolder(string account, int directoryID)
		{
			return FormatUrl(String.Format(paths["DelFolder"],account,Utils.EncryptID(directoryID)));
		}

		public string SetFolder(string account, int directoryID)
		{
			return FormatUrl(String.Format(paths["SetFolder"],account, Utils.EncryptID(directoryID)));
		}

		public string PostView(DateTime dt, int postID){
			// Splits the date into year, month and day for the "ViewPost" format, which takes them
			// as its first three arguments followed by the post id.
			return PostView(dt.Year, dt.Month, dt.Day, postID);
		}
		public string PostView(int year, int month, int day, int postID)
		{
            string  urlFormat = paths["ViewPost"];
            // Post links are not passed through FormatUrl, so they stay unchanged for domain-bound
            // users.
            return string.Format(urlFormat, year, month, day, postID);
		}

        public string TagPage(string account, string tag)
        {
            return FormatUrl(String.Format(paths["TagPage"], account, tag));
        }

        public string TagPage2(string account, string tag, int page)
        {
            return FormatUrl(String.Format(paths["TagPage2"], account, tag, page));
        }
        //导航
        public string MainNav_Weblogs() 
        {
            return FormatUrl(paths["MainNav_Weblogs"]);
        }
        public string MainNav_Photos()
        {
            return FormatUrl(paths["MainNav_Photos"]);
        }
        public string MainNav_Index()
        {
            return FormatUrl(paths["MainNav_Index"]);
        }
        public string MainNav_Music()
        {
            return FormatUrl(paths["MainNav_Music"]);
        }
        public string MainNav_Resources()
        {
            return FormatUrl(paths["MainNav_Resources"]);
        }
        public string MainNav_Videos()
        {
            return FormatUrl(paths["MainNav_Videos"]);
        }
        public string MainNav_Tags()
        {
            return FormatUrl(paths["MainNav_Tags"]);
        }
        public string MainNav_Groups()
        {
            return FormatUrl(paths["MainNav_Groups"]);
        }
        #region 圈子
        public string ClubHome(int clubID)
        {
            // The club home link is shortened by FormatClubUrl. The other overload, with a forum
            // id, uses the "ClubHomeF" format and is not shortened.
            return FormatClubUrl(String.Format(paths["ClubHome"], clubID));
        }
        /// <summary>
        /// The club links from here to ClubAcivityDetail are returned straight from String.Format,
        /// except for ClubBBS, ClubMessage and the three-argument ClubForumThreads, which go
        /// through FormatClubUrl.
        /// </summary>
        public string ClubEditMode(int clubID, int m) {
            String urlFormat = paths["ClubEditMode"];
            return String.Format(urlFormat, clubID, m);
        }
        public string ClubFriend(int clubID)
        {
            String urlFormat = paths["ClubFriend"];
            return String.Format(urlFormat, clubID);
        }
        public string AboutClub(int clubID) //圈子圈子
        {
            String urlFormat = paths["AboutClub"];
            return String.Format(urlFormat, clubID);
        }

        #region 圈子论坛系列
        public string ClubBBS(int clubID)
        {
            return FormatClubUrl(String.Format(paths["ClubBBS"], clubID));
        }
        public string ClubHome(int clubID,int forumID)
        {
            return String.Format(paths["ClubHomeF"], clubID, forumID);
        }
        public string ClubHomeFP(int clubID, int forumID,int page)
        {
            return String.Format(paths["ClubHomeFP"], clubID, forumID, page);
        }
        public string ClubHomeP(int clubID, int page)
        {
            return String.Format(paths["ClubHomeP"], clubID, page);
        }
        public string ClubHomeT(int clubID, string tag)
        {
            return String.Format(paths["ClubHomeT"], clubID, tag);
        }
        public string ClubHomeTP(int clubID, int page, string tag)
        {
            return String.Format(paths["ClubHomeTP"], clubID, page, tag);
        }
        public string ClubHomeFTP(int clubID, int forumID,int page,string tag)
        {
            String urlFormat = paths["ClubHomeFTP"];
            return String.Format(urlFormat, clubID, forumID,page, tag);
        }

        public string ClubShowForum(int clubID)
        {
            return String.Format(paths["ClubShowForum"], clubID);
        }
        public string ClubShowForum(int clubID, int forumID)
        {
            return String.Format(paths["ClubShowForumF"], clubID, forumID);
        }
        public string ClubShowForumPage(int clubID, int forumID,int page)
        {
            return String.Format(paths["ClubShowForumFP"], clubID, forumID, page);
        }
        public string ClubShowForumPage(int clubID, int page)
        {
            return String.Format(paths["ClubShowForumP"], clubID, page);
        }
        public string ClubShowForumByTag(int clubID, string tag)
        {
            return String.Format(paths["ClubShowForumT"], clubID, tag);
        }
        public string ClubShowForumByTag(int clubID, int page, string tag)
        {
            return String.Format(paths["ClubShowForumTP"], clubID, page, tag);
        }
        public string ClubShowForumByTag(int clubID, int forumID,int page, string tag)
        {
            return String.Format(paths["ClubShowForumFTP"], clubID, forumID, page, tag);
        }
        public string ClubMessage(int clubID, Spaces.Club.ClubMessageType msgType)
        {
            // The message type is cast to its integer value before formatting.
            return FormatClubUrl(String.Format(paths["ClubMsg"], clubID, (int)msgType));
        }
        public string ClubForumThreads(int clubID,int forumID,int postID)
        {
            // The three-argument form is shortened by FormatClubUrl. The paged overload below,
            // which uses "ClubForumThreadPage", is not.
            return FormatClubUrl(String.Format(paths["ClubForumThreads"], clubID, forumID,postID));
        }
        public string ClubForumThreads(int clubID, int forumID,int postID,int page)
        {
            String urlFormat = paths["ClubForumThreadPage"];
            return String.Format(urlFormat, clubID, forumID, postID, page);
        }

        public string ClubForumAddPost(int clubID,int forumID)
        {
            return String.Format(paths["ClubForumAddPost"], clubID, forumID);
        }
        public string ClubForumReply(int clubID, int forumID, int postID)
        {
            return String.Format(paths["ClubForumReply"], clubID, forumID, postID);
        }
        public string ClubForumReply(int clubID, int forumID, int postID,int quoteID)
        {
            return String.Format(paths["ClubForumQuoteReply"], clubID, forumID, postID,quoteID);
        }
        public string ClubForumFeed(int clubID)
        {
            return String.Format(paths["ClubForumFeed"], clubID);
        }
        #endregion
        public string ClubPlay(int clubID)
        {
            return String.Format(paths["ClubPlay"], clubID);
        }
        public string ClubAcivityDetail(int clubID, int acivityID)
        {
            return String.Format(paths["ClubAcivityDetail"], clubID,acivityID);
        }
        #endregion

        #region SiteUrls
        private static string ResolveUrl(string path)
        {
            // Prefixes the application path when there is one. For example, "/blog.aspx" under
            // "/app" becomes "/app/blog.aspx".
            if (Globals.ApplicationPath.Length > 0)
                return Globals.ApplicationPath + path;
            else
                return path;
        }

        public static string RemoveParameters(string url)
        {

	        if (url == null) return string.Empty;
			// Cuts at the first '?'. For example, "/p.aspx?x=1" gives "/p.aspx". A URL that starts
			// with '?' is returned unchanged.
			int delimiterPos = url.IndexOf("?");
			if (delimiterPos > 0)
				return url.Substring(0, delimiterPos);
			else
				return url;
        }

        private static NameValueCollection ExtractQueryParams(string url)
        {
	        // Only text after the first '?' is parsed, and a '?' at position 0 yields an empty
	        // collection. For example, "/p?a=1&b" gives a="1" and b="". In "x=a=b" only "a" is
	        // kept as the value.
	        int startPos = url.IndexOf("?");
	        NameValueCollection qs = new NameValueCollection();

	        if (startPos <= 0)
		        return qs;

	        string queryString = url.Substring(startPos + 1, url.Length - startPos - 1);
	        string[] querys = queryString.Split('&');
	        foreach(string q in querys) 
	        {
		        string[] param  = q.Split('=');
		        string key = param[0];
		        string value = string.Empty;
		        if (param.Length > 1)
			        value = param[1];
		        qs.Add(key, value);
	        }
	        return qs;
        }

        public static string FormatUrlWithParameters(string url, string parameters)
        {
	        if (url == null) return string.Empty;
	        // Empty parameters leave the URL untouched. Otherwise they are appended after '?'
	        // without checking whether the URL already has a query.
	        if (parameters.Length > 0)
		        url = url + "?" + parameters;
	        return url;
        }
        #endregion

        #region Rewrite and WaitPage functions


		/// <summary>
		/// Whether or not to use the wait page when URLs
		/// are being generated. The wait page may get in the way 
		/// when performing form postbacks.
		/// </summary>
		public bool EnableWaitPage
		{ 
			get 
			{
				return true;
			}
			set {enableWaitPage = value;}
		}

		public NameValueCollection ReversePaths
		{
			// This hands out the live collection of the cached instance, so changes made through
			// it affect every later user of that instance.
			get { return reversePaths; }
		}

		public System.Collections.ArrayList ReWrittenUrls
		{
			get
			{
				return reWrittenUrls;
			}
		}
        #endregion
        // 通用跳转页
        public string Message(MessageType msgType)
        {
            // The message type is passed as its integer value into the shared "Message" format.
            return String.Format(paths["Message"], (int)msgType);
        }
	}
}
