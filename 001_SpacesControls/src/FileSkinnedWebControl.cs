/*
 * Base class for pages that show a single file through a skin. It mirrors the disk base class, but
 * takes the password and limits from the file's folder. The constructor looks up the file from the
 * context's FileID, picks a skin name, reads the per-account cookie and sets IsAdministrator. It
 * then redirects a non-owner away from a password-protected folder and stores the applicable limit
 * string in Limits. CreateChildControls loads the skin with LoadSkin, which falls back to the
 * default theme when the file is missing, and passes it to InitializeSkin before adding it to the
 * tree.
 */
using System;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;

namespace Spaces.Controls
{
    /// <summary>
    /// 文件皮肤控件
    /// </summary>
    [ParseChildren(true)]
    public abstract class FileSkinnedWebControl : WebControl, INamingContainer
    {
        /// <summary>
        /// 创建文件皮肤控件
        /// </summary>
        public FileSkinnedWebControl()
        {
            this.UserConfig = blogContext.UserConfig;
            CurrentFile = Files.GetFile(blogContext.FileID);
            // If no file matches the FileID, the constructor stops here: skin name, cookie and
            // Limits stay null and IsAdministrator stays false, so subclasses must cope with a
            // null CurrentFile.
            if(CurrentFile == null)
            {
                return;
            }

            // With no account and no positive blog ID, the site-wide skin is used; otherwise the
            // user's theme is used.
            if (blogContext.Account == string.Empty && blogContext.BlogID < 1)
            {
                this.skinName = Globals.Skin;
            }
            else
            {
                skinName = this.UserConfig.Theme;
            }
            limitsCookie = blogContext.Context.Request.Cookies["dorsania_" + this.UserConfig.Account];

            // Ownership here compares only the identity name with the context account;
            // authentication is not checked separately.
            IsAdministrator = blogContext.Context.User.Identity.Name == blogContext.Account;

            #region 进入目录的安全检查

            // The password check uses the file's folder password, and the cookie sub-value keyed
            // by the file's DirectoryID. A non-owner without a matching value is redirected to
            // that directory's GoDirectory page, and the redirect ends the response.
            if (CurrentFile.FolderPassword != string.Empty)
            {
                if (!IsAdministrator)
                {
                    if (limitsCookie == null)
                    {
                        blogContext.Context.Response.Redirect(Globals.GetSiteUrls().GoDirectory(this.UserConfig.Account, CurrentFile.DirectoryID));
                    }

                    if (limitsCookie != null)
                    {
                        if (blogContext.Context.Server.UrlDecode(limitsCookie.Values[CurrentFile.DirectoryID.ToString()]) != CurrentFile.FolderPassword && !IsAdministrator)
                        {
                            blogContext.Context.Response.Redirect(Globals.GetSiteUrls().GoDirectory(this.UserConfig.Account, CurrentFile.DirectoryID));
                        }
                    }
                }
            }
            #endregion

            // A non-owner gets the user's guest limits unless the cookie holds the folder
            // password, in which case the file's own limits apply. The owner always gets "LCERWD".
            if (!IsAdministrator)
            {
                // 未提供
                if (limitsCookie == null || blogContext.Context.Server.UrlDecode(limitsCookie.Values[CurrentFile.DirectoryID.ToString()]) != CurrentFile.FolderPassword)
                {
                    this.Limits = this.UserConfig.GuestLimits;
                }
                else
                {
                    this.Limits = CurrentFile.Limits;
                }
            }
            else
            {
                Limits = "LCERWD";
            }
        }

        protected abstract void InitializeSkin(Control skin);

        public UserConfig UserConfig;

        public UserFile CurrentFile;

        public bool IsAdministrator;

        public HttpCookie limitsCookie;

        public string Limits;

        /// <summary>
        /// 取得地址最后一段
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public string GetDirName(string path)
        {
            string[] dirs = path.Split('/');
            //获取最后一个子目录名称
            if (dirs.Length > 0)
            {
                // Returns the text after the last '/': "x/y.mp3" gives "y.mp3", and a trailing
                // slash gives an empty string.
                return dirs[dirs.Length - 1];
            }
            else
            {
                return "/";
            }
        }

        private string skinFilename = null;
        private string skinName = null;
        private string returnURL;

        public string Account
        {
            get { return this.UserConfig.Account; }
        }

        protected override void CreateChildControls()
        {
            // The skin is loaded and bound by the subclass before it is added to Controls.
            Control skin = LoadSkin();
            InitializeSkin(skin);
            this.Controls.Add(skin);
        }

        protected SpacesContext blogContext = SpacesContext.Current;

        /// <summary>
        /// 装入一般皮肤
        /// </summary>
        /// <returns></returns>
        protected Control LoadSkin()
        {
            string filename = Globals.GetSkinPath() + "/Skins/" + this.SkinFilename.TrimStart('/');

            // A leading '/' is trimmed from the skin file name before it is joined to either the
            // themed path or the default-theme path.
            string defaultSkin = Globals.ApplicationPath + "/themes/default/Skins/" + this.SkinFilename.TrimStart('/');

            Control skin;

            if (this.SkinFilename == null)
                throw new Exception("You must specify a skin.");

            // Only a 404 HttpException leads to the default-theme attempt; a second 404 becomes an
            // exception naming the themed path.
            try
            {
                //Attempt to load the specified skin based on the SkinPath property.
                skin = this.Page.LoadControl(filename);
            }
            catch (HttpException notFound) when (notFound.GetHttpCode() == 404)
            {
                try
                {
                    //Load the default by placing the path and filenames together. 
                    skin = this.Page.LoadControl(defaultSkin);
                }
                catch (HttpException notFound2) when (notFound2.GetHttpCode() == 404)
                {
                    throw new Exception("Critical error: The skinfile " + filename +
                    " could not be found. The skin must exist for this control to render.");
                }
            }
            return skin;
        }

        /// <summary>
        /// 皮肤文件名,格式为 Default.ascx
        /// </summary>
        public string SkinFilename
        {
            get { return skinFilename; }
            set { skinFilename = value; }
        }

        /// <summary>
        /// 皮肤名称,格式如：default
        /// </summary>
        protected string SkinName
        {
            get { return skinName; }
            set { skinName = value; }
        }
    }
}
