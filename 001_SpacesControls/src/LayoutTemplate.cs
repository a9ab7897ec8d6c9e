/*
 * Master page for a personal space. It first fills the skin's header controls (titles, navigation
 * links, personal menu and address bar) from the owner's UserConfig. It then builds the page body
 * by loading modules row by row into controls named TH1, TH2 and so on. The layout comes from the
 * user's own configuration or, when that is null, from the default user theme. Under the msn theme
 * each module is wrapped in an HtmlPart; under any other theme modules go straight into the row
 * container.
 */
namespace Spaces.Controls
{
	using System;
	using System.Collections.Generic;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	using Wellalix;
	using Wellalix.WebUI;

	public class LayoutTemplate : MasterPageBase
	{
	

		#region 初始化代码
		public LayoutTemplate()
		{
		}

		/// <summary>
		/// 初始化Skin
		/// </summary>
		/// <param name="skin"></param>
		protected override void InitializeSkin(Control skin)
		{

            this.InitBaseSkin(skin);
			//构建空间结构
            InitLayoutSkin(skin);
		}
        /// <summary>
        /// 初始化Skin
        /// </summary>
        /// <param name="skin"></param>
        private void InitBaseSkin(Control skin)
        {
            DorsaniaVersion blogVersion = skin.FindControl("myblogVersion") as DorsaniaVersion;
            // Every skin control here is optional: each lookup may return null, and only the
            // controls that are found are given values.
            this.userMenu = skin.FindControl("userMenu") as DataList;
            this.UserTitle = skin.FindControl("UserTitle") as Literal;
            this.SubTitle = skin.FindControl("SubTitle") as Literal;
            this.HomeLink = skin.FindControl("HomeLink") as HyperLink;
            this.BlogLink = skin.FindControl("BlogLink") as HyperLink;
            this.NetDiskLink = skin.FindControl("NetDiskLink") as HyperLink;
            this.ManageLink = skin.FindControl("ManageLink") as HyperLink;
            this.RssLink = skin.FindControl("RssLink") as HtmlAnchor;
            this.PageTitle = skin.FindControl("PageTitle") as HtmlGenericControl;
            this.linkLogin = skin.FindControl("linkLogin") as HtmlAnchor;
            this.linkRegister = skin.FindControl("linkRegister") as HtmlAnchor;
            this.linkPost = skin.FindControl("linkPost") as HtmlAnchor;
            this.linkHelp = skin.FindControl("linkHelp") as HtmlAnchor;
            this.linkMusicBox = skin.FindControl("linkMusicBox") as HyperLink;
            this.linkAlbum = skin.FindControl("linkAlbum") as HyperLink;
            this.UserNav = skin.FindControl("UserNav") as Literal;
            this.menuFormat = skin.FindControl("menuFormat") as HtmlGenericControl;

            if (this.linkMusicBox != null)
            {
                this.linkMusicBox.NavigateUrl = Globals.GetSiteUrls().MusicBox(this.UserConfig.Account);
            }

            if (this.linkAlbum != null)
            {
                this.linkAlbum.NavigateUrl = Globals.GetSiteUrls().Album(this.UserConfig.Account);

            }

            if (this.linkHelp != null)
            {
                linkHelp.HRef = Globals.GetSiteUrls().Help();
            }
            if (this.linkPost != null)
            {
                linkPost.HRef = Globals.GetSiteUrls().BlogPost();
            }
            if (this.linkRegister != null)
            {
                linkRegister.HRef = Globals.GetSiteUrls().Register();
            }
            if (this.linkLogin != null)
            {
                linkLogin.HRef = Globals.GetSiteUrls().Login();
            }
            if (this.UserTitle != null)
            {
                // Literal text is written raw, so the title is HTML-encoded here;
                // PageTitle.InnerText below encodes on its own.
                this.UserTitle.Text = HttpUtility.HtmlEncode(this.UserConfig.Title);
            }
            if (this.SubTitle != null)
            {
                this.SubTitle.Text = HttpUtility.HtmlEncode(this.UserConfig.Title);
            }
            if (this.PageTitle != null)
            {
                this.PageTitle.InnerText = this.UserConfig.Title;
            }

            if (this.HomeLink != null)
            {
                this.HomeLink.NavigateUrl = Globals.GetSiteUrls().Account(this.UserConfig.Account);
            }

            if (this.BlogLink != null)
            {
                this.BlogLink.NavigateUrl = Globals.GetSiteUrls().BlogHome(this.UserConfig.Account);
            }

            if (this.NetDiskLink != null)
            {
                this.NetDiskLink.NavigateUrl = Globals.GetSiteUrls().DiskHome(this.UserConfig.Account);
            }

            if (this.ManageLink != null)
            {
                this.ManageLink.NavigateUrl = string.Format("{0}/Admin", Globals.ApplicationPath);
            }

            if (this.RssLink != null)
            {
                this.RssLink.HRef = Globals.GetSiteUrls().WeblogsFeed(this.UserConfig.Account);

            }
            if (userMenu != null)
            {
                // Only personal links are bound; when there are none, the surrounding menuFormat
                // element is hidden.
                List<UserLink> links = UserLinks.GetLinks(this.UserConfig.Links, LinkType.Personal);
                this.userMenu.DataSource = links;
                userMenu.DataBind();
                if (this.menuFormat != null && links.Count < 1)
                {
                    this.menuFormat.Visible = false;
                }

            }
            if (this.UserNav != null)
            {
                // DefaultDomain is used as a format string that takes the account as {0}, which
                // gives the space address. That address is the link text and href and the argument
                // to setCopy. {1} is the message the dialog shows after copying, and the last link
                // opens the account's RSS feed in a new window.
                this.UserNav.Text = string.Format("<a href=\"{0}\">{0}</a>﹥<a href=\"javascript:;\" onclick=\"setCopy('{0}');var d = new dialog();d.init();d.event('{1}', '', '','','');\">复制</a>　﹥<a href=\"{2}\" target=\"_blank\">RSS源</a>", 
                                                string.Format(Config.GetConfig().DefaultDomain, this.UserConfig.Account),
                                                "已经把该BLOG网址复制到系统剪贴板，您可以使用（Ctrl+V或鼠标右键）粘贴功能，通过其他软件记录或发送给您的朋友。",
                                                Globals.GetSiteUrls().WeblogsFeed(this.UserConfig.Account));

            }



        }
        /// <summary>
		/// 构建空间结构布局
		/// </summary>
		/// <param name="skin"></param>
		private void InitLayoutSkin(Control skin)
		{
			// Without a user config there is nothing to lay out, so no module is loaded.
			if (this.UserConfig == null)
                return;

            List<ThemeRow> userLayout;
            if (this.UserConfig.Layout != null)
            {
                userLayout = this.UserConfig.Layout.Rows;
            }
            else
            {
                // Falls back to the rows of the default theme for the user application type when
                // the config has no layout.
                Theme def = Globals.GetThemes().GetDefaultTheme(ApplicationType.User);
                userLayout = def.Rows;
            }

			// Theme must be non-null here. The comparison goes through ToLower, so "MSN" also
			// selects the framed layout.
			bool isMsnLayout = (this.UserConfig.Theme.ToLower() == "msn");
			for (int rowIndex = 0; rowIndex < userLayout.Count; rowIndex++)
			{
				//构建某行的列结构
				Control colContainer = skin.FindControl("TH" + (rowIndex + 1));
				if (colContainer != null)
				{
					if (isMsnLayout)
					{
						this.InitMsnLayoutRow(colContainer, userLayout[rowIndex]);
					}
					else
					{
						this.InitLayoutRow(colContainer, userLayout[rowIndex]);
					}

				}
			}
		}

		/// <summary>
		/// 构建某一Row的结构
		/// </summary>
		/// <param name="col">列控件</param>
		/// <param name="themeRow">主题行配置</param>
		private void InitMsnLayoutRow(Control col, ThemeRow themeRow)
		{
			for (int i = 0; i < themeRow.Cells.Count; i++)
			{

                // Each module is loaded into a new HtmlPart whose ID is the module name, and the
                // parts are added to the column in cell order.
                HtmlPart cell = new HtmlPart();
                cell.ID = themeRow.Cells[i].ModuleName;
                Modules.LoadModule(cell, themeRow.Cells[i].ModuleName);
				col.Controls.Add(cell);
			}


		}

		private void InitLayoutRow(Control col, ThemeRow themeRow)
		{
			for (int i = 0; i < themeRow.Cells.Count; i++)
			{
                // Modules are loaded directly into the column in cell order, with no wrapping
                // part.
                Modules.LoadModule(col, themeRow.Cells[i].ModuleName);
			}


		}
		#endregion


		#region 控件声明
        private Literal UserTitle;
        private Literal SubTitle;
        private HyperLink HomeLink;
        private HyperLink BlogLink;
        private HyperLink NetDiskLink;
        private HyperLink ManageLink;
        private HtmlAnchor RssLink;
        private HtmlGenericControl PageTitle;
        private HtmlAnchor linkLogin;
        private HtmlAnchor linkRegister;
        private HtmlAnchor linkPost;
        private HtmlAnchor linkHelp;
        private HyperLink linkMusicBox;
        private HyperLink linkAlbum;
		private DataList userMenu;
		private Literal UserNav;
        private HtmlGenericControl menuFormat;



		#endregion


	}
}
