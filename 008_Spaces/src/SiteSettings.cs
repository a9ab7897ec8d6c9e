/*
 * Holds site-wide settings in one Hashtable. Each property getter looks up its own string key and
 * falls back to a field default or a literal when the key is absent, and each setter writes into
 * the table, not into the field. GetSiteSettings asks the data provider for an instance. Save
 * passes this instance to the provider and then removes the entry under the site-settings cache
 * key. DisabledSpaces and ServerTimeZone bypass the table and live only in fields.
 */
using System;
using System.Collections.Generic;

namespace Spaces
{
    /// <summary>
    /// 站点设置。
    /// </summary>
    public class SiteSettings
    {
        #region private
        /// <summary>
        /// Backing store for most properties. Values come back as object and each getter casts
        /// them, so a value of another type under a key (say a string under EnableRSS) makes that
        /// getter throw InvalidCastException.
        /// </summary>
        private System.Collections.Hashtable settings = new System.Collections.Hashtable();
        private string defaultDateFormat = "yyyy-MM-dd";
        private string siteDescription = " <a target=\"_blank\" href=\"http://www.portal.example\">demosite</a>";
        private string siteName = " demosite ";
        private string siteUrl = "http://www.portal.example";
        private string siteLogo = "images/demosite.gif";
        private bool disabledSpaces = false;
        private bool disabledTrackBack = false;
        private string spacesLogo = "";
        private DateTime lastLoadAD = DateTime.Now.AddDays(-7);
        private long photoSpaceSize = 0;
        private string publicAD = " <a href=\"http://www.asp.net\" target=\"_blank\">  <img src=\"http://portal.example/images/aspnet.gif\" /></a>";
        private string publicTags = "demosite,demoauthor";

        /// <summary>
        /// Instance the WatermarkConfig getter hands out, so repeated reads return the same object
        /// and callers can edit it in place.
        /// </summary>
        private WatermarkConfig _WatermarkConfig = null;
        // 是否启用验证码
        private bool enableVerifyCode = true;
        // 文件下载限制类型
        private DownloadLimitType downloadLimitType = Spaces.DownloadLimitType.Member;

        // 顶部广告使用HTML
        private string topAD = string.Empty;
        // 启用
        private bool enableTopAD = false;
        // 每天允许注册的IP量（0代表不限量）
        private int dayRegIPCount = 0;
        // 允许上传文件大小为10M
        private long maxDiskFileLength = 10485760;
        // 允许上传的文件类型为全部
        private string allowExts = "*";
        private int serverTimeZone = -5;

        #endregion

        #region public

        public WatermarkConfig WatermarkConfig
        {
            get
            {
                // The setter writes the same 'WatermarkConfig2' key by its own literal, so the two
                // must stay in step.
                string key = "WatermarkConfig2";
                // With the key present, the first read casts the stored object and caches it.
                // Later reads return that cached object even if the table entry was replaced
                // afterwards through the setter or Settings.
                if (settings[key] != null)
                {
                    if (_WatermarkConfig == null)
                        _WatermarkConfig = (WatermarkConfig)settings[key];
                    return _WatermarkConfig;
                }
                else
                {
                    // With no entry, a default config is created, cached and put into the table,
                    // so edits made to it land in the table that Save passes on.
                    _WatermarkConfig = new WatermarkConfig();
                    settings[key] = _WatermarkConfig;
                    return _WatermarkConfig;
                }
            }
            set { settings["WatermarkConfig2"] = value; }
        }

        public bool EnableWatermark
        {
            get
            {
                string key = "EnableWatermark";
                if (settings[key] != null)
                    return (bool)settings[key];
                else
                    return false;
            }
            set { settings["EnableWatermark"] = value; }
        }

        public ValidatePostMode ValidatePostMode
        {
            get
            {
                string key = "ValidatePostMode";
                if (settings[key] != null)
                {
                    // The mode is stored as the letter 'R' or 'V'. Any stored value other than 'R'
                    // reads as AdminValidate, and a missing key reads as Replace.
                    if (settings[key].ToString() == "R")
                        return Spaces.ValidatePostMode.Replace;
                    else
                        return Spaces.ValidatePostMode.AdminValidate;

                }
                else
                    return Spaces.ValidatePostMode.Replace;
            }
            set
            {
                // Every mode other than Replace is written as 'V'.
                if (value == Spaces.ValidatePostMode.Replace)
                    settings["ValidatePostMode"] = "R";
                else
                    settings["ValidatePostMode"] = "V";
            }
        }

        public string PublicTags
        {
            get
            {
                string key = "PublicTags";
                if (settings[key] != null)
                    return (string)settings[key];
                else
                    return publicTags;
            }
            set { settings["PublicTags"] = value; }
        }

        /// <summary>
        /// Read-only, and nothing in this class writes the key. A value appears only through the
        /// table as loaded or assigned via Settings; otherwise the result is seven days before this
        /// object was constructed.
        /// </summary>
        public DateTime LastLoadAD
        {
            get
            {
                string key = "LastLoadAD";
                if (settings[key] != null)
                    return (DateTime)settings[key];
                else
                    return lastLoadAD;
            }
        }

        /// <summary>
        /// Returns a fixed image tag and reads neither the table nor the publicAD field.
        /// </summary>
        public string PublicAD
        {
            get
            {
                return "<img src=\"http://www.demosite.example/images/demosite.gif\" alt=\"DemoSite\"/>";
            }
        }

        public long PhotoSpaceSize
        {
            get
            {
                string key = "PhotoSpaceSize";
                // Unboxes straight to long, so the stored value must be a boxed long; an int
                // stored under this key throws InvalidCastException. MaxDiskFileLength below
                // follows the same rule.
                if (settings[key] != null)
                    return (long)settings[key];
                else
                    return photoSpaceSize;
            }
            set { settings["PhotoSpaceSize"] = value; }
        }

        public bool EnableRSS
        {
            get
            {
                // RSS, and ATOM below, default to true from a literal rather than from a field.
                string key = "EnableRSS";
                if (settings[key] != null)
                    return (bool)settings[key];
                else
                    return true;
            }
            set { settings["EnableRSS"] = value; }
        }

        public bool EnableATOM
        {
            get
            {
                string key = "EnableATOM";
                if (settings[key] != null)
                    return (bool)settings[key];
                else
                    return true;
            }
            set { settings["EnableATOM"] = value; }
        }

        public long MaxDiskFileLength
        {
            get
            {
                string key = "MaxDiskFileLength";
                if (settings[key] != null)
                    return (long)settings[key];
                else
                    return maxDiskFileLength;
            }
            set { settings["MaxDiskFileLength"] = value; }
        }

        public string AllowExts
        {
            get
            {
                string key = "AllowExts";
                if (settings[key] != null)
                    return (string)settings[key];
                else
                    return allowExts;
            }
            set { settings["AllowExts"] = value; }
        }



        /// <summary>
        /// Kept only in its field, so it is not part of Settings and starts as false on each new
        /// instance.
        /// </summary>
        public bool DisabledSpaces
        {
            get { return disabledSpaces; }
            set { disabledSpaces = value; }
        }

        /// <summary>
        /// Exposes the table itself. Assigning a new table replaces every table-backed value at
        /// once, and keys missing from the new table fall back to their defaults. The
        /// WatermarkConfig getter keeps an instance it already cached across such a swap.
        /// </summary>
        public System.Collections.Hashtable Settings
        {
            get { return settings; }
            set { settings = value; }
        }

        public DownloadLimitType DownloadLimitType
        {
            get
            {
                string key = "DownloadLimitType";
                if (settings[key] != null)
                    return (DownloadLimitType)settings[key];
                else
                    return downloadLimitType;

            }
            set { settings["DownloadLimitType"] = value; }
        }

        /// <summary>
        /// 每天允许注册的IP量（0代表不限量）
        /// </summary>
        public int DayRegIPCount
        {
            get
            {
                string key = "DayRegIPCount";
                if (settings[key] != null)
                    return (int)settings[key];
                else
                    return dayRegIPCount;

            }
            set { settings["DayRegIPCount"] = value; }
        }

        /// <summary>
        /// 顶部广告启用
        /// </summary>
        public bool EnableTopAD
        {
            get
            {
                string key = "EnableTopAD";
                if (settings[key] != null)
                    return (bool)settings[key];
                else
                    return enableTopAD;
            }
            set { settings["EnableTopAD"] = value; }
        }

        /// <summary>
        /// 顶部广告Html代码
        /// </summary>
        public string TopAD
        {
            get
            {
                string key = "TopAD";
                if (settings[key] != null)
                    return (string)settings[key];
                else
                    return topAD;
            }
            set { settings["TopAD"] = value; }
        }

        public string DefaultDateFormat
        {
            get
            {
                string key = "DefaultDateFormat";
                if (settings[key] != null)
                    return (string)settings[key];
                else
                    return defaultDateFormat;
            }
            set { settings["DefaultDateFormat"] = value; }
        }

        /// <summary>
		/// 是否允许验证码 
		/// </summary>
        public bool EnableVerifyCode
        {
            get
            {
                string key = "EnableVerifyCode";
                if (settings[key] != null)
                    return (bool)settings[key];
                else
                    return enableVerifyCode;
            }
            set { settings["EnableVerifyCode"] = value; }
        }

        public string SiteName
        {
            get
            {
                string key = "SiteName";
                if (settings[key] != null)
                    return (string)settings[key];
                else
                    return siteName;
            }
            set { settings["SiteName"] = value; }
        }

        public string SiteLogo
        {
            get
            {
                string key = "SiteLogo";
                if (settings[key] != null)
                    return (string)settings[key];
                else
                    return siteLogo;
            }
            set { settings["SiteLogo"] = value; }
        }

        public string SpacesLogo
        {
            get
            {
                string key = "SpacesLogo";
                if (settings[key] != null)
                    return (string)settings[key];
                else
                    return spacesLogo;
            }
            set { settings["SpacesLogo"] = value; }
        }

        public string SiteDescription
        {
            get
            {
                string key = "SiteDescription";
                if (settings[key] != null)
                    return (string)settings[key];
                else
                    return siteDescription;
            }
            set { settings["SiteDescription"] = value; }
        }

        public string SiteUrl
        {
            get
            {
                string key = "SiteUrl";
                if (settings[key] != null)
                    return (string)settings[key];
                else
                    return siteUrl;
            }
            set { settings["SiteUrl"] = value; }
        }

        public bool DisabledTrackBack
        {
            get
            {
                string key = "DisabledTrackBack";
                if (settings[key] != null)
                    return (bool)settings[key];
                else
                    return disabledTrackBack;
            }
            set { settings["DisabledTrackBack"] = value; }
        }

        /// <summary>
        /// The cache entry is removed only after SaveSiteSettings returns. If the provider call
        /// throws, the removal is skipped and the cached entry stays.
        /// </summary>
        public void Save()
        {
            Data.ISpacesProvider spaces = SpacesDataProvider.Instance();

            spaces.SaveSiteSettings(this);

            IFCache.Remove(IFCache.KeyWords.SiteSettingsKey);

        }

        /// <summary>
        /// 获得系统设置
        /// </summary>
        public static SiteSettings GetSiteSettings()
        {

            // Goes to the provider on every call; this method does not read IFCache itself.
            Data.ISpacesProvider spaces = SpacesDataProvider.Instance();
            return spaces.LoadSiteSettings();

        }

        #region 时区设置
        /// <summary>
        /// 服务器时区标识（基于标准时区，标准时区标识为0）
        /// </summary>
        public int ServerTimeZone
        {
            // Field-only like DisabledSpaces; -5 is the value until something assigns it.
            get { return serverTimeZone; }
            set { serverTimeZone = value; }
        }
        #endregion
    
        #endregion
    }
}
