/*
 * Base master page for the site's templates. The constructor picks the skin name from the site
 * default or the user's theme, and sends the visitor to the configuration-error message page when
 * a user has no configuration. CreateChildControls treats the master page itself as the skin. It
 * caches its title literal and keyword and description meta elements, then calls the subclass's
 * InitializeSkin. PageTitle, PageKeywords and PageDescription read and write those cached
 * controls, so they only work after CreateChildControls has run. LoadSkin can load a separate skin
 * file, with a fallback to the default theme.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web;
using System.Xml.Serialization;

namespace Spaces.Controls
{
    /// <summary>
    /// 模板母板基类
    /// </summary>
    public abstract class MasterPageBase : MasterPage
    {
        /// <summary>
        /// Captured when the master page is created, so the constructor can read it; LoadSkin reads
        /// it again.
        /// </summary>
        protected SpacesContext context = SpacesContext.Current;

        /// <summary>
        /// 母板
        /// </summary>
        public MasterPageBase()
        {
            // An empty account means a site page, which uses the site-wide skin. A user page uses
            // the user's theme, and with no configuration it goes to the ConfigFileError message
            // page.
            if (context.Account == string.Empty)
            {
                this.skinName = Globals.Skin;
            }
            else
            {
                if (this.UserConfig != null)
                {
                    this.skinName = this.UserConfig.Theme;
                }
                else
                {
                    SpacesContext.RedirectToMessage(MessageType.ConfigFileError);
                }
            }
        }

        /// <summary>
        /// 用户配置信息
        /// </summary>
        public UserConfig UserConfig
        {
            get { return SpacesContext.Current.UserConfig; }
        }

        private string skinName = null;

        private string skinFilename = "MasterPage.master";

        /// <summary>
        /// 创建控件
        /// </summary>
        protected override void CreateChildControls()
        {
            // The master page is its own skin, so FindControl searches its own controls for
            // "pageTitle", "metaKey" and "metaDesc".
            Control skin = this;

            this.pageTitle = skin.FindControl("pageTitle") as Literal;
            this.keywords = skin.FindControl("metaKey") as HtmlGenericControl;
            this.description = skin.FindControl("metaDesc") as HtmlGenericControl;

            InitializeSkin(skin);
        }


        /// <summary>
        /// 初始化皮肤控制
        /// </summary>
        /// <param name="skin"></param>
        protected abstract void InitializeSkin(Control skin);

        /// <summary>
        /// When the title literal was not found, the getter returns an empty string and the setter
        /// does nothing; the keyword and description properties behave the same way.
        /// </summary>
        public virtual string PageTitle
        {
            get
            {
                if (null == this.pageTitle)
                {
                    return string.Empty;
                }
                else
                {
                    return this.pageTitle.Text;
                }
            }
            set
            {
                if (null != this.pageTitle)
                {
                    this.pageTitle.Text = value;
                }
            }
        }

        public virtual string PageKeywords
        {
            get
            {
                if (null == this.keywords)
                {
                    return string.Empty;
                }
                else
                {
                    return this.keywords.Attributes["content"];
                }
            }
            // The old "content" attribute is removed before the new one is added, so the meta tag
            // ends up with one value.
            set
            {
                if (null != this.keywords)
                {
                    this.keywords.Attributes.Remove("content");
                    this.keywords.Attributes.Add("content", value);
                }
            }
        }

        public virtual string PageDescription
        {
            get
            {
                if (null == this.description)
                {
                    return string.Empty;
                }
                else
                {
                    return this.description.Attributes["content"];
                }
            }
            set
            {
                if (null != this.description)
                {
                    this.description.Attributes.Remove("content");
                    this.description.Attributes.Add("content", value);
                }
            }
        }

        private Literal pageTitle;
        private HtmlGenericControl keywords;
        private HtmlGenericControl description;


        /// <summary>
        /// 装入一般皮肤
        /// </summary>
        /// <returns></returns>
        protected Control LoadSkin()
        {
            context = SpacesContext.Current;
            // The file name is added straight after the skin path, with no "/Skins/" segment. The
            // fallback path uses "/Themes/default/Skins/".
            string filename = Globals.GetSkinPath() + this.SkinFilename.TrimStart('/');
            string defaultSkin = Globals.ApplicationPath + "/Themes/default/Skins/" + this.SkinFilename.TrimStart('/');

            Control skin;

            if (this.SkinFilename == null)
            {
                throw new Exception("You must specify a skin.");
            }

            // Only a 404 HttpException falls back to the default theme; a second 404 becomes an
            // exception naming the first path.
            try
            {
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
                    throw new Exception("Critical error: The skinfile " + filename + " could not be found. The skin must exist for this control to render.");
                }
            }
            return skin;
        }

        /// <summary>
        /// 皮肤文件名,格式为Master.master
        /// </summary>
        public string SkinFilename
        {
            get { return skinFilename; }
            set { skinFilename = value; }
        }

        /// <summary>
        /// 皮肤名称,格式如：wangwang
        /// </summary>
        public string SkinName
        {
            get { return skinName; }
            set { skinName = value; }
        }
    }
}
