/*
 * Base for controls whose markup lives in a separate user-control skin file. When ASP.NET builds
 * the child controls, LoadSkin loads the skin. The subclass's InitializeSkin then finds and binds
 * its parts, and the skin is added as the only child. LoadSkin tries the current theme's Skins
 * folder first and falls back to the default theme's folder on a 404.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Spaces.Controls
{
    /// <summary>
    /// 皮肤控件基类
    /// </summary>
    [ParseChildren(true)]
    public abstract class SkinnedWebControl : WebControl, INamingContainer
    {
        private string skinFilename = null;

        /// <summary>
        /// Taken when the control is constructed.
        /// </summary>
        protected SpacesContext blogContext = SpacesContext.Current;

        protected abstract void InitializeSkin(Control skin);

        protected override void CreateChildControls()
        {
            Control skin = LoadSkin();
            // InitializeSkin runs before the skin joins the Controls tree, so subclasses bind it
            // while it is still detached.
            InitializeSkin(skin);
            this.Controls.Add(skin);
        }

        /// <summary>
        /// 装入皮肤：先找当前主题，文件不存在（LoadControl 抛 404 HttpException）时用默认主题
        /// </summary>
        /// <returns></returns>
        protected Control LoadSkin()
        {
            if (this.SkinFilename == null)
                throw new Exception("You must specify a skin.");

            // Example: SkinFilename "/Layout/X.ascx" gives GetSkinPath() + "/Skins/Layout/X.ascx".
            // TrimStart keeps the slash from being doubled.
            string filename = Globals.GetSkinPath() + "/Skins/" + this.SkinFilename.TrimStart('/');

            string defaultSkin = Globals.ApplicationPath + "/themes/default/Skins/" + this.SkinFilename.TrimStart('/');

            Control skin;

            try
            {
                skin = this.Page.LoadControl(filename);
            }
            catch (HttpException notFound) when (notFound.GetHttpCode() == 404)
            {
                try
                {
                    skin = this.Page.LoadControl(defaultSkin);
                }
                catch (HttpException notFound2) when (notFound2.GetHttpCode() == 404)
                {
                    // Reached only when the default path also misses, yet the message names the
                    // theme path. An HttpException with another code, from either load, passes
                    // through unchanged.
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
    }
}
