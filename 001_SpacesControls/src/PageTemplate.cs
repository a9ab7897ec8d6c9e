/*
 * Fills a space's master page skin with its owner's details: title, profile picture, description,
 * navigation links, link lists, blog categories and recent comments. InitializeSkin first looks up
 * each named control in the loaded skin, then writes values only into the controls it found, so a
 * skin may leave any of them out. Page data comes from UserConfig, and every address except the
 * admin link comes from Globals.GetSiteUrls(). When UserConfig is null, nothing is bound.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Web;

using Spaces;

namespace Spaces.Controls
{
    public class PageTemplate : MasterPageBase
    {
        /// <summary>
        /// Each field holds one control from the skin and is null when the skin lacks it or has it
        /// under another type.
        /// </summary>
        private Literal UserTitle;
        private Literal SubTitle;
        private HyperLink HomeLink;
        private HyperLink BlogLink;
        private HyperLink NetDiskLink;
        private HyperLink ManageLink;
        private Repeater UserBlogCategory;
        private Repeater NewComment;
        private System.Web.UI.HtmlControls.HtmlAnchor RssLink;
        private System.Web.UI.HtmlControls.HtmlGenericControl PageTitle;
        private System.Web.UI.HtmlControls.HtmlAnchor linkLogin;
        private System.Web.UI.HtmlControls.HtmlAnchor linkRegister;
        private System.Web.UI.HtmlControls.HtmlAnchor linkPost;
        private System.Web.UI.HtmlControls.HtmlAnchor linkHelp;
        private System.Web.UI.WebControls.Image Picture;

        private System.Web.UI.WebControls.Literal Description;
        private DataList userMenu;
        private Repeater rptLinks;
        private HyperLink linkMusicBox;
        private HyperLink linkAlbum;
        private System.Web.UI.HtmlControls.HtmlGenericControl menuFormat;
        private Literal UserNav;
        public PageTemplate()
            : base()
        {
        }

        /// <summary>
        /// Runs with the skin already loaded. The title default is applied before any title control
        /// is written, so UserTitle, SubTitle and PageTitle all show the same text.
        /// </summary>
        protected override void InitializeSkin(Control skin)
        {
            if (this.UserConfig == null)
            {
                return;
            }

            // Only string.Empty triggers the default, which is built from the account name; a null
            // title is left as it is.
            if (this.UserConfig.Title == string.Empty)
            {
                this.UserConfig.Title = string.Format("{0}的空间", this.UserConfig.Account);
            }

            // Every lookup uses "as", so a missing or differently typed control becomes null and
            // its block below is skipped.
            UserNav = skin.FindControl("UserNav") as Literal;
            userMenu = skin.FindControl("userMenu") as DataList;
            rptLinks = skin.FindControl("rptLinks") as Repeater;
            UserTitle = skin.FindControl("UserTitle") as Literal;
            SubTitle = skin.FindControl("SubTitle") as Literal;
            HomeLink = skin.FindControl("HomeLink") as HyperLink;
            BlogLink = skin.FindControl("BlogLink") as HyperLink;
            NetDiskLink = skin.FindControl("NetDiskLink") as HyperLink;
            ManageLink = skin.FindControl("ManageLink") as HyperLink;
            RssLink = skin.FindControl("RssLink") as System.Web.UI.HtmlControls.HtmlAnchor;
            UserBlogCategory = skin.FindControl("UserBlogCategory") as Repeater;
            NewComment = skin.FindControl("NewComment") as Repeater;
            PageTitle = skin.FindControl("PageTitle") as System.Web.UI.HtmlControls.HtmlGenericControl;
            linkLogin = skin.FindControl("linkLogin") as System.Web.UI.HtmlControls.HtmlAnchor;
            linkRegister = skin.FindControl("linkRegister") as System.Web.UI.HtmlControls.HtmlAnchor;
            linkPost = skin.FindControl("linkPost") as System.Web.UI.HtmlControls.HtmlAnchor;
            linkHelp = skin.FindControl("linkHelp") as System.Web.UI.HtmlControls.HtmlAnchor;
            Picture = skin.FindControl("Picture") as System.Web.UI.WebControls.Image;
            Description = skin.FindControl("Description") as System.Web.UI.WebControls.Literal;
            linkMusicBox = skin.FindControl("linkMusicBox") as HyperLink;
            linkAlbum = skin.FindControl("linkAlbum") as HyperLink;
            menuFormat = skin.FindControl("menuFormat") as System.Web.UI.HtmlControls.HtmlGenericControl;

            if (linkMusicBox != null)
            {
                linkMusicBox.NavigateUrl = Globals.GetSiteUrls().MusicBox(this.UserConfig.Account);
            }

            if (linkAlbum != null)
            {
                linkAlbum.NavigateUrl = Globals.GetSiteUrls().Album(this.UserConfig.Account);
            }

            if (userMenu != null)
            {
                // UserConfig.Links holds both kinds of link: external ones fill userMenu here and
                // internal ones fill rptLinks below.
                List<UserLink> links = UserLinks.GetLinks(this.UserConfig.Links, LinkType.External);

                userMenu.DataSource = links;
                userMenu.DataBind();
                // The menu wrapper is hidden only when userMenu exists and has no links; with zero
                // external links, menuFormat.Visible becomes false.
                if (menuFormat != null && links.Count < 1)
                {
                    menuFormat.Visible = false;
                }
            }

            if (rptLinks != null)
            {
                rptLinks.DataSource = UserLinks.GetLinks(this.UserConfig.Links, LinkType.Internal);
                rptLinks.DataBind();
            }

            if (Picture != null)
            {
                // Only a PictureID greater than 1 counts as a photo, so an ID of 0 or 1 hides the
                // image instead of building a read URL.
                if (this.UserConfig.PictureID > 1)
                {
                    Picture.ToolTip = Globals.Text["Master_ProfilePhoto"];
                    Picture.ImageUrl = Globals.GetSiteUrls().ReadPage(this.UserConfig.Account, this.UserConfig.PictureID);
                }
                else
                {
                    Picture.Visible = false;
                }
            }

            if (Description != null)
            {
                Description.Text = this.UserConfig.Description;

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

            if (UserTitle != null)
            {
                // Literal writes its Text raw, so the title is HTML-encoded here. PageTitle below
                // uses InnerText, which encodes on its own.
                UserTitle.Text = HttpUtility.HtmlEncode(this.UserConfig.Title);
            }

            if (SubTitle != null)
            {
                SubTitle.Text = HttpUtility.HtmlEncode(this.UserConfig.Title);
            }

            if (PageTitle != null)
            {
                PageTitle.InnerText = this.UserConfig.Title;
            }

            if (HomeLink != null)
            {
                HomeLink.NavigateUrl = Globals.GetSiteUrls().Account(this.UserConfig.Account);
            }

            if (BlogLink != null)
            {
                BlogLink.NavigateUrl = Globals.GetSiteUrls().BlogHome(this.UserConfig.Account);
            }

            if (NetDiskLink != null)
            {
                NetDiskLink.NavigateUrl = Globals.GetSiteUrls().DiskHome(this.UserConfig.Account);
            }

            if (ManageLink != null)
            {
                // Unlike the other links, this one does not depend on the account and always
                // points at the Admin folder under the application root.
                ManageLink.NavigateUrl = string.Format("{0}/Admin", Globals.ApplicationPath);
            }

            if (RssLink != null)
            {
                RssLink.HRef = Globals.GetSiteUrls().WeblogsFeed(this.UserConfig.Account);
            }

            if (UserBlogCategory != null)
            {
                UserBlogCategory.DataSource = this.UserConfig.BlogCategories;
                UserBlogCategory.DataBind();
            }

            if (NewComment != null)
            {
                NewComment.DataSource = this.UserConfig.NewComments;
                NewComment.DataBind();
            }
            if (UserNav != null)
            {
                string copyTitle = Globals.Text["Master_CopyURL_Tip"];

               // DefaultDomain is a format string whose {0} becomes the account, giving the
               // space's address. That address then serves as {0} of the outer format, used as
               // link text, href and the setCopy argument. {1} is the localized tooltip passed to
               // the dialog. The localized Copy and Favorites labels are joined into the format
               // string before formatting.
               UserNav.Text = string.Format("<a href=\"{0}\">{0}</a>﹥<a href=\"javascript:;\" onclick=\"setCopy('{0}');var d = new dialog();d.init();d.event('{1}', '', '','','');\">" + Globals.Text["Copy"] + "</a>　﹥<a href=\"javascript:;\" onclick=\"setHome()\">" + Globals.Text["Master_Favorites"] + "</a>", string.Format(Config.GetConfig().DefaultDomain, this.UserConfig.Account), copyTitle);
            }
        }

    }
}
