/*
 * A master page for a user's space. InitializeSkin first enforces the owner's visit permission and
 * redirects blocked visitors to the owner's default page. It then writes the theme stylesheet
 * link, the escaped custom CSS and the encoded title, and requires a PageFoot control in the skin.
 * InitMsnSkin runs last: it reads the limits cookie, decides IsAdministrator and, for
 * administrators, injects the editing CSS and script.
 */
using System; 
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Spaces.Controls
{
	public class MsnCommtTemplate : MasterPageBase
	{
        private Literal ThemeCss;
        private Literal ManageCss;
        public bool IsAdministrator = false;

        public HttpCookie limitsCookie;
        public SpacesContext blogContext;
        private Literal PageTitle;
        private Literal ManageJs;


        protected override void InitializeSkin(Control skin)
        {
            blogContext = SpacesContext.Current;

            #region 检查权限
            // The permission check runs before InitMsnSkin assigns IsAdministrator, so at this
            // point that field holds only its earlier value.
            bool check = this.CheckPermission();
            if (!check)
            {
                string url = Globals.GetSiteUrls().Default(this.UserConfig.Account);
                string returnUrl = SpacesContext.Current.Context.Request.RawUrl;

                // Appends with "&" or "?" depending on whether the URL already has a query. For
                // example, "/u/bob" becomes "/u/bob?returnUrl=...&NeedPermission=true".
                if (url.IndexOf('?') != -1)
                    url += "&";
                else url += "?";

                string redirectUrl = string.Format("{0}returnUrl={1}&NeedPermission=true", url, HttpUtility.UrlEncode(returnUrl));
                // Response.Redirect ends the response by default, so a blocked visitor never
                // reaches the skin setup below.
                SpacesContext.Current.Context.Response.Redirect(redirectUrl);

            }
            #endregion

            this.ThemeCss = skin.FindControl("ThemeCss") as Literal;
            if (ThemeCss != null)
            {
                // The next statement reads Layout.Theme, so it relies on SetMsnTheme leaving
                // Layout set.
                if (UserConfig.Layout == null)
                {
                    ThemeHelp.SetMsnTheme(UserConfig);
                }
                ThemeCss.Text = string.Format("<link rel=\"stylesheet\" href=\"{0}\" id=\"theme\" title=\"{1}\" type=\"text/css\">"
                    , Globals.GetStylePath("msn", UserConfig.Layout.Theme), UserConfig.Layout.Theme);
            }
            Literal TweakUIStyle = skin.FindControl("TweakUIStyle") as Literal;
            if (TweakUIStyle != null && UserConfig.Layout != null && UserConfig.Layout.Style != null && UserConfig.Layout.Style != string.Empty)
            {
                // The same "</" escaping as elsewhere; the CSS is also wrapped in HTML comment
                // markers inside the style block.
                TweakUIStyle.Text = string.Format("<style><!--\n{0}\n--></style>", UserConfig.Layout.Style.Replace("</", "<\\/"));
            }

            PageTitle = skin.FindControl("PageTitle") as Literal;
            if (PageTitle != null)
            {
                PageTitle.Text = HttpUtility.HtmlEncode(UserConfig.Title);
            }

            // A skin without a PageFoot control gets a notice instead of the page, and the
            // response ends.
            if (skin.FindControl("PageFoot") as PageFoot == null)
            {
                //===============================
                //// 禁止删除页角
                //===============================
                blogContext.Context.Response.Write("当前版本不能删除页角！");
                blogContext.Context.Response.End();
            }

            this.InitMsnSkin(skin);
        }

        /// <summary>
        /// Allows everyone when the setting is AllowAll or IsAdministrator is already true.
        /// Otherwise the visitor must be signed in; the owner is always allowed, AllowOnlySelf
        /// turns all others away, and FriendOnly requires Friends.IsFriend(owner, visitor). Any
        /// other setting lets every signed-in visitor through.
        /// </summary>
        private bool CheckPermission()
        {
            if (UserConfig.SpaceVisitPermission != SpaceVisitPermission.AllowAll
                && !IsAdministrator)
            {
                if (!SpacesContext.Current.IsAuthenticated)
                    return false;

                string loginAccount = SpacesContext.Current.Context.User.Identity.Name;

                if (loginAccount == UserConfig.Account)
                    return true;

                //只能 自己访问
                if (UserConfig.SpaceVisitPermission == SpaceVisitPermission.AllowOnlySelf)
                {
                    return false;
                }

                if (UserConfig.SpaceVisitPermission == SpaceVisitPermission.FriendOnly)
                {
                    bool isFriend = Friends.IsFriend(UserConfig.Account, loginAccount);
                    if (!isFriend)
                        return false;
                }

            }

            return true;
        }


        void InitMsnSkin(Control skin)
        {
            // The cookie name is a fixed prefix plus the space owner's account; the value is only
            // stored in limitsCookie here.
            limitsCookie = blogContext.Context.Request.Cookies["dorsania_" + this.UserConfig.Account];

            // Administrator means the signed-in name equals the context's account.
            IsAdministrator = blogContext.Context.User.Identity.Name == blogContext.Account;

            this.ManageCss = skin.FindControl("ManageCss") as Literal;
            this.ManageJs = skin.FindControl("ManageJs") as Literal;

            // One fixed account name always gets administrator rights.
            if (UserConfig.Account == "testmsn")
                IsAdministrator = true;


            //==================================================================
            // 编辑模块
            //==================================================================

            if (IsAdministrator)
            {
                if (ManageCss != null)
                {
                    ManageCss.Text = string.Format(@"<link rel=""stylesheet"" type=""text/css"" href=""{0}/include/partsettings.css"">", Globals.ApplicationPath);
                }

                if (ManageJs != null)
                {
                    // Assigning window.onload replaces any handler set earlier; on load, the
                    // script disables the element with id "dirty".
                    ManageJs.Text = "  <script type='text/javascript'>\r\n  window.onload=pageInit;\r\n  function pageInit()\r\n  {\r\n  try{\r\n  var m=document.getElementById('dirty');\r\n  if(m)\r\n   {\r\n   m.disabled=true;\r\n   }\r\n  }\r\n  catch(err){\r\n   alert(err.message);\r\n  }\r\n  }\r\n  </script> ";


                }
            }
        }

    }
}
