/*
 * Builds the header of a personal space: titles, navigation tabs for home, blog, files, video,
 * music and photos, sign-in and management links, RSS links and the owner's own top-menu links.
 * The constructor works out the space owner, whether the viewer is that owner and whether edit
 * mode is on. InitializeSkin then looks up each skin control, fills the ones that are present and
 * hides tabs whose feature is turned off. The tab whose URL equals the raw request URL is marked
 * as selected through SetMenuClass, and GetWidth sizes the main cell from how many features the
 * owner has enabled.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using Wellalix.WebUI;
using Spaces;
using Spaces.Web;

namespace Spaces.Controls
{
    public class PageHead : SkinnedWebControl
    {
        /// <summary>
        /// Configuration of the space being viewed, which is not necessarily the viewer's own.
        /// </summary>
        private UserConfig UserConfig;
        private string skinFilename = "PageHead.ascx";

        /// <summary>
        /// True only when the signed-in name equals the space's account, so an owner browsing
        /// another space is not its administrator.
        /// </summary>
        public bool IsAdministrator;
        public HttpCookie limitsCookie;

        public PageHead()
        {
            if (SkinFilename == null)
            {
                SkinFilename = skinFilename;
            }
            UserConfig = this.blogContext.UserConfig;
            // The cookie name is a fixed prefix plus the space's account.
            limitsCookie = this.blogContext.Context.Request.Cookies["dorsania_" + this.UserConfig.Account];
            IsAdministrator = this.blogContext.Context.User.Identity.Name == this.UserConfig.Account;
            editMode = blogContext.EditMode;
        }

        private Literal UserTitle;
        private Literal SubTitle;
        private HyperLink HomeLink;
        private HyperLink BlogLink;
        private HyperLink NetDiskLink;
        private HyperLink ManageLink;
        private HtmlAnchor RssLink;
        private bool editMode = false;
        private HyperLink linkHome;
        private HtmlAnchor linkLogin;
        private HtmlAnchor linkRegister;
        private HtmlAnchor linkPost;
        private HtmlAnchor linkHelp;
        private HyperLink linkMusicBox;
        private HyperLink linkAlbum;
        private DataList userMenu;
        private Literal UserNav;
        private HyperLink LnkLogout;
        private HtmlGenericControl menuFormat;
        private HtmlGenericControl divManageSet;
        private HtmlGenericControl layoutSetTab;
        private HyperLink LnkPreview;
        private HtmlGenericControl LblHeaderLinks;
        private HyperLink lnkVideo;

        /// <summary>
        /// Marks a tab as selected by replacing its class with "mainseltab". A parent that is not a
        /// table cell is left unchanged, so highlighting shows only when the skin wraps each tab
        /// link in a table cell.
        /// </summary>
        private void SetMenuClass(Control col)
        {
            HtmlTableCell tab = col as HtmlTableCell;
            if (tab != null)
            {
                tab.Attributes.Remove("class");
                tab.Attributes.Add("class", "mainseltab");
            }
        }

        protected override void InitializeSkin(Control skin)
        {
            // RawUrl includes the query string, so a tab is highlighted only on an exact match;
            // "/user/blog" does not match "/user/blog?page=2".
            string currentRequestUrlPath = Page.Request.RawUrl;
            Config config = Config.GetConfig();

            userMenu = skin.FindControl("userMenu") as DataList;
            UserTitle = skin.FindControl("UserTitle") as Literal;
            SubTitle = skin.FindControl("SubTitle") as Literal;
            HomeLink = skin.FindControl("HomeLink") as HyperLink;
            BlogLink = skin.FindControl("BlogLink") as HyperLink;
            NetDiskLink = skin.FindControl("NetDiskLink") as HyperLink;
            ManageLink = skin.FindControl("ManageLink") as HyperLink;
            RssLink = skin.FindControl("RssLink") as HtmlAnchor;
            linkLogin = skin.FindControl("linkLogin") as HtmlAnchor;
            linkRegister = skin.FindControl("linkRegister") as HtmlAnchor;
            linkPost = skin.FindControl("linkPost") as HtmlAnchor;
            linkHelp = skin.FindControl("linkHelp") as HtmlAnchor;
            linkMusicBox = skin.FindControl("linkMusicBox") as HyperLink;
            linkAlbum = skin.FindControl("linkAlbum") as HyperLink;
            UserNav = skin.FindControl("UserNav") as Literal;
            menuFormat = skin.FindControl("menuFormat") as HtmlGenericControl;
            LnkLogout = skin.FindControl("LnkLogout") as HyperLink;
            divManageSet = skin.FindControl("divManageSet") as HtmlGenericControl;
            layoutSetTab = skin.FindControl("layoutSetTab") as HtmlGenericControl;
            LnkPreview = skin.FindControl("LnkPreview") as HyperLink;
            linkHome = skin.FindControl("linkHome") as HyperLink;
            LblHeaderLinks = skin.FindControl("LblHeaderLinks") as HtmlGenericControl;
            lnkVideo = skin.FindControl("lnkVideo") as HyperLink;

            // The layout controls appear only to the owner in edit mode, and if either condition
            // fails both are hidden. These two are used without a null check, so every skin used
            // here must contain them.
            if (!IsAdministrator||!editMode)
            {
                #region ManageArea
                divManageSet.Visible = false;
                layoutSetTab.Visible = false;
                #endregion
            }

            if (this.blogContext.IsAuthenticated)
            {

                #region Operate Area

                if (LnkLogout != null)
                {
                    LnkLogout.NavigateUrl = Globals.GetSiteUrls().Logout();
                    LnkLogout.Text = Globals.Text["Logout"];
                }

                // The owner's preview link toggles: in edit mode it leads to the normal space
                // view, otherwise it leads into edit mode.
                if (LnkPreview != null && IsAdministrator)
                {
                    if (editMode)
                    {
                        LnkPreview.NavigateUrl = Globals.GetSiteUrls().Default(UserConfig.Account);
                       LnkPreview.Text = Globals.Text["PageHead_ViewSpace"];
                    }
                    else
                    {
                        LnkPreview.Text = Globals.Text["PageHead_MofifyLayout"];
                        LnkPreview.NavigateUrl = Globals.GetSiteUrls().EditMode(UserConfig.Account);
                    }
                }

                #endregion
            }
            else
            {
                #region Operate Area

                // Anonymous viewers get neither the logout link nor the preview toggle.
                if (LnkLogout != null)
                {
                    LnkLogout.Visible = false;
                }

                if (LnkPreview != null)
                {
                    LnkPreview.Visible = false;
                }

                #endregion
            }

            #region Menu Area

            if (linkMusicBox != null)
            {
                // Music and photos depend only on the owner's flag. When the flag is off, the tab
                // and its separator are hidden by control ID.
                if (UserConfig.EnableMusic)
                {
                    linkMusicBox.NavigateUrl = Globals.GetSiteUrls().MusicBox(UserConfig.Account);
                    linkMusicBox.Text = Globals.Text["Music"];
                    if (linkMusicBox.NavigateUrl == currentRequestUrlPath)
                    {
                        SetMenuClass(linkMusicBox.Parent);
                    }
                }
                else
                {
                    ControlUtils.HideChildControl(skin, "Music");
                    ControlUtils.HideChildControl(skin, "musicSep");
                }
            }

            if (linkAlbum != null)
            {
                if (UserConfig.EnableAlbum)
                {
                    linkAlbum.NavigateUrl = Globals.GetSiteUrls().Album(UserConfig.Account);
                    linkAlbum.Text = Globals.Text["Photos"];
                    if (linkAlbum.NavigateUrl == currentRequestUrlPath)
                    {
                        SetMenuClass(linkAlbum.Parent);
                    }
                }
                else
                {
                    ControlUtils.HideChildControl(skin, "albumSep");
                    ControlUtils.HideChildControl(skin, "Photos");
                }
            }

            if (linkHelp != null)
            {
                linkHelp.HRef = Globals.GetSiteUrls().Help();
            }

            if (linkPost != null)
            {
                linkPost.HRef = Globals.GetSiteUrls().BlogPost();
            }

            if (linkRegister != null)
            {
                linkRegister.HRef = Globals.GetSiteUrls().Register();
            }

            if (linkLogin != null)
            {
                linkLogin.HRef = Globals.GetSiteUrls().Login();
            }



            #endregion

            #region HomeButton Area

            // Both title literals receive the same HTML-encoded space title.
            if (UserTitle != null)
            {
                UserTitle.Text = HttpUtility.HtmlEncode(UserConfig.Title);
            }

            if (SubTitle != null)
            {
                SubTitle.Text = HttpUtility.HtmlEncode(UserConfig.Title);
            }

            if (HomeLink != null)
            {
                HomeLink.NavigateUrl = Globals.GetSiteUrls().Account(UserConfig.Account);
            }
            #endregion

            #region LinkArea

            if (linkHome != null)
            {
                linkHome.NavigateUrl = Globals.GetSiteUrls().Default(UserConfig.Account);
                linkHome.Text = Globals.Text["Home"];
                if (linkHome.NavigateUrl == currentRequestUrlPath)
                {
                    SetMenuClass(linkHome.Parent);
                }
            }

            if (BlogLink != null)
            {
                // Blog, files and video need both the site-wide switch and the owner's flag. If
                // either is off, the tab and its separator are hidden.
                if (config.EnableBlog && UserConfig.EnableBlog)
                {
                    BlogLink.NavigateUrl = Globals.GetSiteUrls().BlogHome(UserConfig.Account);
                    BlogLink.Text = Globals.Text["Blog"];
                    if (BlogLink.NavigateUrl == currentRequestUrlPath)
                    {
                        SetMenuClass(BlogLink.Parent);
                    }
                }
                else
                {
                    ControlUtils.HideChildControl(skin, "blogSep");
                    ControlUtils.HideChildControl(skin, "blog");
                }
            }

            if (NetDiskLink != null)
            {
                if (config.EnableDisk && UserConfig.EnableDisk)
                {
                    NetDiskLink.NavigateUrl = Globals.GetSiteUrls().DiskHome(UserConfig.Account);
                    NetDiskLink.Text = Globals.Text["File"];
                    if (NetDiskLink.NavigateUrl == currentRequestUrlPath)
                    {
                        SetMenuClass(NetDiskLink.Parent);
                    }
                }
                else
                {
                    ControlUtils.HideChildControl(skin, "file");
                    ControlUtils.HideChildControl(skin, "fileSep");
                }
            }

            if (lnkVideo != null)
            {
                if (config.EnableVideo && UserConfig.EnableVideo)
                {
                    lnkVideo.NavigateUrl = Globals.GetSiteUrls().MyVideo(UserConfig.Account);
                    lnkVideo.Text = Globals.Text["Video"];
                    if (lnkVideo.NavigateUrl == currentRequestUrlPath)
                    {
                        SetMenuClass(lnkVideo.Parent);
                    }
                }
                else
                {
                    ControlUtils.HideChildControl(skin, "Videos");
                    ControlUtils.HideChildControl(skin, "videoSep");
                }
            }

            if (ManageLink != null)
            {
                // Signed-in users get the admin link. Other users get a login link whose returnURL
                // carries the current raw URL, URL-encoded so that its own query string survives.
                if (this.blogContext.IsAuthenticated)
                {
                    ManageLink.Text = Globals.Text["PageHead_ManageSetting"];
                    ManageLink.NavigateUrl = string.Format("{0}/Admin", Globals.ApplicationPath);
                }
                else
                {
                    ManageLink.Text = Globals.Text["PageHead_Login"];
                    ManageLink.NavigateUrl = Globals.GetSiteUrls().Login() + "?returnURL=" + HttpUtility.UrlEncode(blogContext.Context.Request.RawUrl);
                }
            }

            if (RssLink != null)
            {
                RssLink.HRef = Globals.GetSiteUrls().WeblogsFeed(UserConfig.Account);
            }

            // Adds an RSS link that opens in a new window. In edit mode, the script from
            // Modules.GetPartJs is appended after it as literal markup.
            if (LblHeaderLinks != null)
            {
                HyperLink RssLink2 = new HyperLink();
                RssLink2.Text = Globals.Text["RSS"];
                RssLink2.NavigateUrl = Globals.GetSiteUrls().WeblogsFeed(UserConfig.Account);
                RssLink2.Target = "_blank";
                LblHeaderLinks.Controls.Add(RssLink2);
                if (editMode)
                {
                    LblHeaderLinks.Controls.Add(new LiteralControl(Modules.GetPartJs(UserConfig)));
                }
            }

            if (userMenu != null)
            {
                List<UserLink> linkData = UserLinks.GetLinks(UserConfig.Links, LinkType.TopMenu);
                userMenu.DataSource = linkData;
                userMenu.DataBind();
                // When there are no top-menu links, the surrounding container is hidden so that no
                // empty menu frame renders.
                if(menuFormat!=null && linkData.Count<1)
                {
                    menuFormat.Visible = false;
                }
            }

            if (UserNav != null)
            {
                string domain = null;
                if (this.blogContext.IsBoundDomain)
                {
                    domain = string.Format("http://{0}/", SpacesContext.Current.Domain);
                }
                else
                {
                    domain = String.Format(Config.GetConfig().DefaultDomain, UserConfig.Account);
                }
                // The address is used both as the href and as the link text, followed by the RSS
                // link and a link that calls the page's setHome script.
                UserNav.Text = String.Format("<a href=\"{0}\">{0}</a> ﹥<a href=\"{1}\" target=\"_blank\">{2}</a>　﹥<a href=\"javascript:;\" onclick=\"setHome()\">{3}</a>", domain, Globals.GetSiteUrls().WeblogsFeed(UserConfig.Account), Globals.Text["RSS"], Globals.Text["Favorite"]);
            }

            HtmlTableCell mainDiv= skin.FindControl("mainDiv") as HtmlTableCell;
            if(mainDiv!=null)
            {
                // The width follows the mode: a percentage in edit mode and pixels otherwise.
                mainDiv.Attributes.Add("width",this.GetWidth(UserConfig,editMode));
            }
            #endregion
        }

        /// <summary>
        /// Starts the count at one and adds one for each feature the owner has enabled, counting
        /// UserConfig flags only. It then subtracts 10 percentage points per count from 78 in edit
        /// mode, or 80 pixels per count from 680 otherwise. With no features enabled the count is
        /// 1, giving 68% or 600px; with all five it is 6, giving 18% or 200px.
        /// </summary>
        private string GetWidth(UserConfig uc,bool isEdit)
        {
            int num=1;
            if(uc.EnableAlbum)
            {
                num++;
            }
            if (uc.EnableBlog)
            {
                num++;
            }
            if (uc.EnableDisk)
            {
                num++;
            }
            if (uc.EnableMusic)
            {
                num++;
            }
            if (uc.EnableVideo)
            {
                num++;
            }

            if(isEdit)
            {
                return (78 - (num*10))+"%";
            }
            else
            {
                return (680 - (num * 80)) + "px";
            }

        }
    }
}
