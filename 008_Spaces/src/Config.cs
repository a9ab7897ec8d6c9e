/*
 * Reads the spaces/spaces configuration section into a Config object. ConfigHandler implements
 * IConfigurationSectionHandler: its Create builds a Config and calls
 * LoadValuesFromConfigurationXml. That method copies the section element's attributes into private
 * fields, fills providers and club settings from child elements, and then reads an optional
 * License app setting. GetConfig fetches the section through ConfigurationManager and passes its
 * cache factor to IFCache on every call. FileKey is a separate serializable record of an account,
 * file ID, key, download count and two times.
 */
using System;
using System.Collections.Generic;
using System.Configuration;

using System.Xml;
using Spaces.Configuration;


namespace Spaces
{
	/// <summary>
	/// A plain serializable data holder: every setter stores its value as given, with no checks.
	/// </summary>
	[Serializable]
	public class FileKey
	{
		private string account;
		public string Account
		{
			get
			{
				return account;
			}
			set
			{
				account = value;
			}
		}
		private int fileID;
		public int FileID
		{
			get
			{
				return fileID;
			}
			set
			{
				fileID = value;
			}
		}
		private string key;
		public string Key
		{
			get
			{
				return key;
			}
			set
			{
				key = value;
			}
		}
		private int downCount;
		public int DownCount
		{
			get
			{
				return downCount;
			}
			set
			{
				downCount = value;
			}
		}
		private DateTime endTime;
		public DateTime EndTime
		{
			get
			{
				return endTime;
			}
			set
			{
				endTime = value;
			}
		}
		private DateTime addTime;
		public DateTime AddTime
		{
			get
			{
				return addTime;
			}
			set
			{
				addTime = value;
			}
		}
	}
	 

	
		
    public class Config
    {
        #region private 属性定义
        /// <summary>
        /// These initial values are replaced during loading in most cases. cacheFactor and
        /// cacheType keep them only when their attributes are missing or not integers. licenseType
        /// stays -1 and license stays empty unless a License app setting is present and is
        /// processed without error.
        /// </summary>
        private string uploadFilesPath ="/Upload/";
		private int licenseType=-1;
		private string license=string.Empty;
		private int cacheFactor = 5;
		private int timezoneOffset = 0;
		private UrlRewriteType _UrlRewriteType = UrlRewriteType.FullyQualifiedUrl;
		private string defaultProvider;
		/// <summary>
		/// Keyed by each provider's name attribute. GetProviders applies add, remove and clear
		/// children in document order, so adding a name that is already present throws from
		/// Dictionary.Add.
		/// </summary>
		private Dictionary<string, Provider> providers= new Dictionary<string, Provider>();
        private string domainFix;
        private string defaultLanuage;
        private string defaultDomain;
        private string defaultMusic;
        private bool enableDisk;
        private bool enableBlog;
        private bool enableVideo;
        private bool enableVisitorLog;
        private ClubConfig clubConfig = new ClubConfig();
        private string blogAlbumPath;
        private string blogAlbumUrl;
        private string photosPath;
        private string photosUrl;
        private string defaultDateFormat = "yyyy-MM-dd";
        private string defaultTimeFormat = "h:mm tt";
        private CacheType cacheType = CacheType.MultEntity;
        private UserPasswordFormat userPasswordFormat;
        #endregion
        		
        #region interface
        public string DateFormat
        {
            get { return defaultDateFormat; }
        }
        public string TimeFormat
        {
            get { return defaultTimeFormat; }
        }
        public bool EnableVisitorLog
        {
            get { return enableVisitorLog;  }
        }
        public UrlRewriteType UrlRewriteType
        {
            get {   return _UrlRewriteType;   }
        }
        public int TimezoneOffset
        {
            get { return timezoneOffset; }
        }
        public  ClubConfig ClubConfig
        {
            get { return clubConfig; }
        }
		public int LicenseType
		{
			get { return licenseType; }

		}
		public string License
		{
			get { return license; }

		}
		public CacheType CacheType
		{
			get { return cacheType; }
		}
		public int CacheFactor
		{
			get { return cacheFactor; }
		}

        /// <summary>
        /// 加载配置文件
        /// </summary>
        /// <returns></returns>
        public static Config GetConfig()
        {
			// If the spaces/spaces section is not declared, GetSection returns null and
			// t.CacheFactor throws. IFCache.ReSetFactor runs on every call, not only the first.
			Config t= (Config)System.Configuration.ConfigurationManager.GetSection("spaces/spaces");
			IFCache.ReSetFactor(t.CacheFactor);
			return t;
        }
        /// <summary>
        /// Child nodes other than add, remove and clear are ignored, including comments and
        /// whitespace nodes. Removing a name that is not present does nothing.
        /// </summary>
        internal void GetProviders(XmlNode node)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                switch (child.Name)
                {
                    case "add":
                        providers.Add(child.Attributes["name"].Value,
                            new Provider(child.Attributes));
                        break;
                    case "remove":
                        providers.Remove(child.Attributes["name"].Value);
                        break;
                    case "clear":
                        providers.Clear();
                        break;
                    default:
                        break;
                }


            }
        }
        public void LoadConfig(XmlNode node)
        {

            LoadValuesFromConfigurationXml(node);


        }
        /// <summary>
        /// Every attribute read here is required except cacheFactor and cacheType. A missing
        /// attribute makes the indexer return null, so .Value throws. A value that is not a boolean
        /// or an integer makes Convert or Parse throw. Either way the whole section fails to load.
        /// </summary>
        internal void LoadValuesFromConfigurationXml(XmlNode node)
        {
            XmlAttributeCollection attributes = node.Attributes;
            defaultProvider = attributes["defaultProvider"].Value;
            uploadFilesPath = attributes["uploadFilesPath"].Value;
            domainFix = attributes["domainFix"].Value;
            defaultLanuage = attributes["defaultLanguage"].Value;
            defaultDomain = attributes["defaultDomain"].Value;
            // defaultMusic always gets a leading slash. An attribute of music/a.mp3 becomes
            // /music/a.mp3, and one that already starts with / ends up starting with two.
            defaultMusic = string.Format("/{0}", attributes["defaultMusic"].Value);
            enableBlog = Convert.ToBoolean(attributes["enableBlog"].Value);
            enableDisk = Convert.ToBoolean(attributes["enableDisk"].Value);
            enableVideo = Convert.ToBoolean(attributes["enableVideo"].Value);
            enableVisitorLog = Convert.ToBoolean(attributes["enableVisitorLog"].Value);
            blogAlbumPath = attributes["blogAlbumPath"].Value;
            blogAlbumUrl = attributes["blogAlbumUrl"].Value;
            photosPath = attributes["photosPath"].Value;
            photosUrl = attributes["photosUrl"].Value;
            
            // The integer is cast straight to the enum, so any integer is accepted, even one that
            // matches no named member.
            _UrlRewriteType = (UrlRewriteType)int.Parse(attributes["urlRewriteType"].Value);
            userPasswordFormat = (UserPasswordFormat)int.Parse(attributes["userPasswordFormat"].Value);
			// The empty catch keeps the default of 5 when cacheFactor is absent or not an integer.
			try
			{
				cacheFactor = int.Parse(attributes["cacheFactor"].Value);
			}
			catch
			{
			}
			// The empty catch keeps CacheType.MultEntity when cacheType is absent or not an
			// integer.
			try
			{
				cacheType = (CacheType)int.Parse(attributes["cacheType"].Value);
			}
			catch
			{
			}
			timezoneOffset = int.Parse(attributes["timezoneOffset"].Value);
            defaultDateFormat = attributes["dateFormat"].Value;
            defaultTimeFormat = attributes["timeFormat"].Value;
            // Only children named providers and club are read. If either appears twice, both
            // provider lists are applied in turn, and the later club values replace the earlier
            // ones.
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name == "providers") GetProviders(child);
                if (child.Name == "club") getClubConfig(child);
                
            }
			// When the License setting is absent or empty, license and licenseType keep their
			// defaults. Otherwise the value is passed through Des.Decrypt once per key from
			// getKey, starting with the last key. The result is split on |. Any exception anywhere
			// in this block resets both fields.
			string tlicense;
			try
			{
				tlicense = System.Configuration.ConfigurationManager.AppSettings["License"];
				if (tlicense != null && tlicense != string.Empty)
				{
					string[] keys = getKey();
					license = tlicense.Replace(" ", "");

					for (int i = keys.Length - 1; i >= 0; i--)
					{
						tlicense = Des.Decrypt(tlicense, keys[i]);
					}
					license = tlicense;
					// licenseType is taken from the fourth |-separated field, trimmed and parsed
					// as an integer.
					string[] tempInfos = license.Split('|');
					if (tempInfos.Length >= 3)
						licenseType = int.Parse(tempInfos[3].Trim());

				}

			}
			catch
			{
				license = string.Empty;
				licenseType = -1;
			}
			// Video is switched off whenever licenseType is below 1, whatever the enableVideo
			// attribute says. This includes the -1 left by a missing or unprocessable license.
			if (licenseType<1)
				enableVideo=false;
        }
        private void getClubConfig(XmlNode child)
        {
            XmlAttributeCollection a = child.Attributes;
            clubConfig.ImagesPath = a["imagesPath"].Value;
            clubConfig.ImagesUrl = a["imagesUrl"].Value;
        }

		/// <summary>
		/// Builds the three decryption keys from the Fibonacci sequence. It appends each term's
		/// decimal digits to one string, starting with two 1s, and stops once the string is longer
		/// than 24 characters. The first 24 characters are then cut into three consecutive
		/// 8-character pieces.
		/// </summary>
		private string[] getKey()
		{
			System.Text.StringBuilder temp = new System.Text.StringBuilder();
			int back2 = 1;
			int back1 = 1;
			int current = 0;
			temp.Append(back2);
			temp.Append(back1);

			for (int i = 0; ; i++)
			{
				current = back2 + back1;
				back2 = back1;
				back1 = current;
				temp.Append(current);
				if (temp.Length > 24)
				{
					break;
				}
			}
			string source=temp.ToString();
			string[] result=new string[3];
			int strLen=8;
			for(int i=0;i<3;i++)
			{
				result[i]=source.Substring(strLen*i,strLen);
			}
			return result;
		}
        #endregion
		public UserPasswordFormat UserPasswordFormat
		{
			get { return userPasswordFormat; }
		}
		public string PhotosUrl
		{
			get { return photosUrl; }
		}
		public string PhotosPath
		{
			get { return photosPath; }
		}
		public string BlogAlbumPath
		{
			get { return blogAlbumPath; }
		}
		public string BlogAlbumUrl
		{
			get { return blogAlbumUrl; }
		}
		public bool EnableVideo
		{
			get { return enableVideo; }
		}
        public bool EnableBlog
        {
            get { return enableBlog; }
        }
        public Dictionary<string, Provider> Providers
        {
            get { return providers; }
        }
       
        public bool EnableDisk
        {
            get { return enableDisk; }
        }
        public string DefaultMusic
        {
            get { return defaultMusic; }
        }
        public string DefaultDomain
        {
            get { return defaultDomain; }
        }

        /// <summary>
        /// 数据提供
        /// </summary>
        public string DefaultProvider
        {
            get { return defaultProvider; }
        }
        /// <summary>
        /// 上传文件目录
        /// </summary>
        public string UploadFilesPath
        {
            get { return uploadFilesPath; }
        }
        /// <summary>
        /// 是否开启自定义域名
        /// </summary>
        public string DomainFix
        {
            get { return domainFix; }
        }
        /// <summary>
        /// 默认语言
        /// </summary>
        public string DefaultLanguage
        {
            get { return defaultLanuage; }
        }




    }   
    

    class ConfigHandler : System.Configuration.IConfigurationSectionHandler
    {
        /// <summary>
        /// parent and context are ignored: each call builds a new Config from the section node
        /// alone.
        /// </summary>
        public virtual object Create(object parent, object context, XmlNode node)
        {
            Config config = new Config();
            config.LoadValuesFromConfigurationXml(node);
            return config;
        }
    }
}
