/*
 * Master page for a user's space. It first checks that the visitor may see the space, and if not,
 * redirects to the owner's home page with the requested URL. It then writes the owner's theme
 * stylesheet, custom CSS and encoded title into skin literals. It also stops the response when the
 * skin has no PageFoot control.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Spaces;

namespace Spaces.Controls
{
	public class IF2007Template2 : MasterPageBase
	{

        public bool IsAdministrator;

        public System.Web.HttpCookie limitsCookie;

        public SpacesContext blogContext;

        Literal userStyle;

        protected override void InitializeSkin(Control skin)
        {
            //如果没阅读权限导入其他页面
            bool access = CheckPermission();
            if (!access)
            {
                string returnUrl = Globals.GetSiteUrls().Default(UserConfig.Account);
                string rawUrl = SpacesContext.Current.Context.Request.RawUrl;
                // The return parameters are appended with & when the home URL already has a query
                // string, else with ?; e.g. a URL without ? gets
                // ?returnUrl=...&NeedPermission=true.
                if (returnUrl.IndexOf('?') != -1)
                {
                    returnUrl += "&";
                }
                else
                {
                    returnUrl += "?";
                }
                string url = string.Format("{0}returnUrl={1}&NeedPermission=true", returnUrl, System.Web.HttpUtility.UrlEncode(rawUrl));
                // Response.Redirect ends the response, so the rest of this method does not run for
                // refused visitors.
                SpacesContext.Current.Context.Response.Redirect(url);
            }

            userStyle = skin.FindControl("userStyle") as Literal;

            if (userStyle != null)
            {
                // Falls back to the pink theme when the owner has no layout.
                string themeName = "pink";
                if (UserConfig.Layout != null)
                    themeName = UserConfig.Layout.Theme;
                userStyle.Text = string.Format("<link rel=\"stylesheet\" href=\"{0}/Style/{1}/color.css\" id=\"theme\" title=\"{1}\" type=\"text/css\">", Globals.GetSkinPath(), themeName);
            }

            Literal TweakUIStyle = skin.FindControl("TweakUIStyle") as Literal;

            if (TweakUIStyle != null && UserConfig.Layout != null && UserConfig.Layout.Style != null && UserConfig.Layout.Style != string.Empty)
            {
                // Every </ becomes <\/ so the owner's CSS cannot end the style element early.
                TweakUIStyle.Text = string.Format("<style><!--\n{0}\n--></style>", UserConfig.Layout.Style.Replace("</", "<\\/"));
            }

            Literal PageTitle = skin.FindControl("PageTitle") as Literal;
            if (PageTitle != null)
            {
                PageTitle.Text = HttpUtility.HtmlEncode(UserConfig.Title);
            }

            // A skin without a PageFoot control stops the request here with a fixed message.
            if (!(skin.FindControl("PageFoot") is PageFoot))
            {
                blogContext.Context.Response.Write("当前版本不能删除页角！");
                blogContext.Context.Response.End();
            }
        }

        private bool CheckPermission()
        {
            // Public spaces and administrators pass at once. Otherwise anonymous visitors are
            // refused and the owner passes. Private refuses everyone else, Friend needs a
            // friendship with the owner, and any other setting passes.
            if (UserConfig.SpaceVisitPermission != SpaceVisitPermission.Public && !IsAdministrator)
            {
                if (!SpacesContext.Current.IsAuthenticated)
                {
                    return false;
                }

                string account = SpacesContext.Current.Context.User.Identity.Name;
                if (account == UserConfig.Account)
                {
                    return true;
                }

                if (UserConfig.SpaceVisitPermission == SpaceVisitPermission.Private)
                {
                    return false;
                }

                if (UserConfig.SpaceVisitPermission == SpaceVisitPermission.Friend)
                {
                    bool isFriend = Friends.IsFriend(UserConfig.Account, account);
                    if (!isFriend)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
