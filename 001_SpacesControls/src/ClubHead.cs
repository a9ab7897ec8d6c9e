/*
 * Renders a club's page header into a skin file: it finds the named controls in the loaded skin,
 * fills in the club's name and catchword, and points navigation, login, register, help, post and
 * RSS links at URLs built by SiteUrls for this club. The skin is loaded by the base class, which
 * then calls InitializeSkin. Each menu link whose generated URL equals the request's raw URL gets
 * its parent element's class set to "mainseltab" through SetMenuClass. What the visitor sees
 * depends on IsAdministrator, IsAuthenticated and the edit-mode flag read in the constructor.
 * Administrators get logout, preview and club control-panel links. In edit mode the header also
 * gets layout script and a narrower main cell.
 */
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;
using System.Web.UI.HtmlControls;

namespace Spaces.Controls
{
    /// <summary>
    /// 圈子头部
    /// </summary>
    public class ClubHead : ClubSkinnedWebControl
    {
        /// <summary>
        /// Default skin file name; the constructor applies it only when SkinFilename is still null,
        /// so a value set earlier is kept.
        /// </summary>
        private string skinFilename = "ClubHead.ascx";

        public HttpCookie limitsCookie;

        private Literal UserTitle;
        private Literal SubTitle;
        private HyperLink HomeLink;
        private HyperLink lnkBlog;
        private HtmlAnchor RssLink;
        private HyperLink linkHome;
        private HtmlAnchor linkLogin;
        private HtmlAnchor linkRegister;
        private HtmlAnchor linkPost;
        private HtmlAnchor linkHelp;
        private HyperLink linkAlbum;
        private HyperLink aboutus;
        private HyperLink lnkPlay;
        private HyperLink lnkForum;
        private DataList userMenu;
        private Literal UserNav;
        private HyperLink LnkLogout;
        private HtmlGenericControl menuFormat;
        private HtmlGenericControl divManageSet;
        private HtmlGenericControl layoutSetTab;
        private HyperLink LnkPreview;
        private HtmlGenericControl LblHeaderLinks;
        private HyperLink lnkSpaceHome;
        private HyperLink lnkControlPanel;
        private Control ClubControlSep;
        private HyperLink lnkClubControlPanel;

        /// <summary>
        /// 圈子头部
        /// </summary>
        public ClubHead()
        {
            if (this.SkinFilename == null)
            {
                this.SkinFilename = skinFilename;
            }
            // Edit mode is read once, when the control is constructed; every later edit-mode
            // branch in InitializeSkin uses this copy.
            editMode = blogContext.EditMode;
        }

        /// <summary>
        /// 设置菜单样式
        /// </summary>
        /// <param name="col"></param>
        private void SetMenuClass(Control col)
        {
            // Only HtmlGenericControl parents are changed; any other parent type is ignored.
            // Removing "class" before adding it replaces the existing classes, so the element ends
            // up with "mainseltab" alone.
            HtmlGenericControl menu = col as HtmlGenericControl;
            if (menu != null)
            {
                menu.Attributes.Remove("class");
                menu.Attributes.Add("class", "mainseltab");
            }
        }

        private bool editMode;

        /// <summary>
        /// 初始化皮肤
        /// </summary>
        /// <param name="skin"></param>
        protected override void InitializeSkin(Control skin)
        {
            // Raw URL of the current request, used below for plain string comparison with each
            // generated menu URL. If the two differ in any way, such as an extra query string, the
            // item is not highlighted.
            string url = this.Page.Request.RawUrl;

            aboutus = skin.FindControl("aboutus") as HyperLink;
            userMenu = skin.FindControl("userMenu") as DataList;
            UserTitle = skin.FindControl("UserTitle") as Literal;
            SubTitle = skin.FindControl("SubTitle") as Literal;
            HomeLink = skin.FindControl("HomeLink") as HyperLink;
            lnkBlog = skin.FindControl("lnkBlog") as HyperLink;
            RssLink = skin.FindControl("RssLink") as HtmlAnchor;
            linkLogin = skin.FindControl("linkLogin") as HtmlAnchor;
            linkRegister = skin.FindControl("linkRegister") as HtmlAnchor;
            linkPost = skin.FindControl("linkPost") as HtmlAnchor;
            linkHelp = skin.FindControl("linkHelp") as HtmlAnchor;
            linkAlbum = skin.FindControl("linkAlbum") as HyperLink;
            UserNav = skin.FindControl("UserNav") as Literal;
            menuFormat = skin.FindControl("menuFormat") as HtmlGenericControl;
            LnkLogout = skin.FindControl("LnkLogout") as HyperLink;
            divManageSet = skin.FindControl("divManageSet") as HtmlGenericControl;
            layoutSetTab = skin.FindControl("layoutSetTab") as HtmlGenericControl;
            LnkPreview = skin.FindControl("LnkPreview") as HyperLink;

            lnkPlay = skin.FindControl("lnkPlay") as HyperLink;
            linkHome = skin.FindControl("linkHome") as HyperLink;
            lnkForum = skin.FindControl("lnkForum") as HyperLink;

            LblHeaderLinks = skin.FindControl("LblHeaderLinks") as HtmlGenericControl;

            lnkSpaceHome = skin.FindControl("lnkSpaceHome") as HyperLink;
            lnkControlPanel = skin.FindControl("lnkControlPanel") as HyperLink;
            ClubControlSep = skin.FindControl("ClubControlSep");
            lnkClubControlPanel = skin.FindControl("lnkClubControlPanel") as HyperLink;

            // The management panel and layout tab stay visible only when the visitor is an
            // administrator and edit mode is on. An administrator outside edit mode sees neither.
            if (!this.IsAdministrator || !this.editMode)
            {
                divManageSet.Visible = false;
                layoutSetTab.Visible = false;
            }
            SiteUrls urls = Globals.GetSiteUrls();
            if (IsAdministrator)
            {
                ClubControlSep.Visible = true;
                // Club control-panel link: the application path plus /admin/club_main.aspx, with
                // this club's ID in the query string.
                lnkClubControlPanel.NavigateUrl = string.Format("{0}/admin/club_main.aspx?clubID={1}",
                    Globals.ApplicationPath, ClubInfo.ClubID);
                if (LnkLogout != null)
                {
                    LnkLogout.NavigateUrl = string.Format("{0}/logout.aspx", Globals.ApplicationPath);
                    LnkLogout.Text = Globals.Text["Logout"];
                }
                if (LnkPreview != null)
                {
                    // The preview link switches between the two modes. In edit mode it leads back
                    // to the normal club home; otherwise it leads to ClubEditMode with the second
                    // argument 1.
                    if (editMode)
                    {
                        LnkPreview.NavigateUrl = urls.ClubHome(ClubInfo.ClubID);
                        LnkPreview.Text = Globals.Text["PageHead_ViewSpace"];
                    }
                    else
                    {
                        LnkPreview.Text = Globals.Text["PageHead_MofifyLayout"];
                        LnkPreview.NavigateUrl = urls.ClubEditMode(ClubInfo.ClubID, 1);
                    }
                }
            }
            else
            {
                // Non-administrators lose the logout and preview links entirely instead of keeping
                // the skin's defaults.
                if (LnkLogout != null)
                {
                    LnkLogout.Visible = false;
                }
                if (LnkPreview != null)
                {
                    LnkPreview.Visible = false;
                }
            }

            if (linkAlbum != null)
            {
                linkAlbum.NavigateUrl = urls.ClubFriend(ClubInfo.ClubID);
                linkAlbum.Text = "圈友";
                // Highlight check: the NavigateUrl just built is compared with the request's raw
                // URL, and on a match the link's parent element is marked as the selected tab.
                if (linkAlbum.NavigateUrl == url)
                {
                    this.SetMenuClass(linkAlbum.Parent);
                }
            }

            if (aboutus != null)
            {
                aboutus.Text = "关于我们";
            }

            if (lnkForum != null)
            {
                lnkForum.NavigateUrl = urls.ClubShowForum(ClubInfo.ClubID);
                if (lnkForum.NavigateUrl == url)
                {
                    this.SetMenuClass(lnkForum.Parent);
                }
            }
            if (lnkPlay != null)
            {
                lnkPlay.NavigateUrl = urls.ClubPlay(ClubInfo.ClubID);
                if (lnkPlay.NavigateUrl == url)
                {
                    this.SetMenuClass(lnkPlay.Parent);
                }
            }
            if (linkHelp != null)
            {
                linkHelp.HRef = urls.Help();
            }
            if (linkPost != null)
            {
                linkPost.HRef = urls.BlogPost();
            }
            if (linkRegister != null)
            {
                linkRegister.HRef = urls.Register();
            }
            if (linkLogin != null)
            {
                linkLogin.HRef = urls.Login();
            }

            if (UserTitle != null)
            {
                // The club name and catchword are HTML-encoded because a Literal writes its Text
                // to the output as it is.
                UserTitle.Text = HttpUtility.HtmlEncode(ClubInfo.Name);
            }
            if (SubTitle != null)
            {
                SubTitle.Text = HttpUtility.HtmlEncode(ClubInfo.Catchword);
            }
            if (HomeLink != null)
            {
                HomeLink.NavigateUrl = urls.ClubHome(ClubInfo.ClubID);
            }

            if (linkHome != null)
            {
                linkHome.Text = "圈子主页";
                linkHome.NavigateUrl = urls.ClubHome(ClubInfo.ClubID);
                if (linkHome.NavigateUrl == url)
                {
                    this.SetMenuClass(linkHome.Parent);
                }
            }

            if (lnkBlog != null)
            {
                // This link's URL is built from blogContext.ClubID, whereas the other club links
                // use ClubInfo.ClubID.
                lnkBlog.NavigateUrl = urls.ClubHome(blogContext.ClubID);
                if (lnkBlog.NavigateUrl == url)
                {
                    this.SetMenuClass(lnkBlog.Parent);
                }
            }

            // The space-home and control-panel URLs are set only for signed-in visitors. Otherwise
            // these links keep whatever the skin gave them.
            if (IsAuthenticated)
            {
                lnkSpaceHome.NavigateUrl = urls.Default(this.Account);
                lnkControlPanel.NavigateUrl = string.Format("{0}/admin/main.aspx", Globals.ApplicationPath);
            }
            if (RssLink != null)
            {
                RssLink.HRef = urls.ClubForumFeed(this.ClubInfo.ClubID);
            }
            // An RSS link is created in code, opens in a new window and is appended to the
            // header-links container. The same statement also sets RssLink.HRef to the feed URL
            // again.
            if (LblHeaderLinks != null)
            {
                //添加RSS
                HyperLink hp = new HyperLink();
                hp.Text = Globals.Text["RSS"];
                hp.NavigateUrl = RssLink.HRef = urls.ClubForumFeed(this.ClubInfo.ClubID);
                hp.Target = "_blank";
                LblHeaderLinks.Controls.Add(hp);

                // In edit mode the script returned by Modules.GetPartJs for this club is added as
                // a raw LiteralControl after the RSS link.
                if (editMode)
                {
                    LblHeaderLinks.Controls.Add(new LiteralControl(Modules.GetPartJs(ClubInfo)));
                }
            }

            if (UserNav != null)
            {
                UserNav.Text = HttpUtility.HtmlEncode(ClubInfo.Catchword);
            }

            // In edit mode, a table cell with ID "mainDiv" in the skin has its width set to 10%,
            // if that cell is present.
            if (editMode)
            {
                HtmlTableCell cell = skin.FindControl("mainDiv") as HtmlTableCell;
                if (cell != null)
                {
                    cell.Width = "10%";
                }
            }
        }
    }
}
