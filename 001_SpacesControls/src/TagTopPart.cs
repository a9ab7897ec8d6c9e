/*
 * Layout part that lists the top tags of the space owner's blog together with their reference
 * counts. The constructor captures the owner's configuration, and InitializeSkin asks
 * Blogs.GetTagTop for 20 tags of that blog and binds them. rptTagTop_ItemCreated then fills each
 * row's tag link and count.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Spaces.Controls
{
    public class TagTopPart : SkinnedWebControl
    {
        public string ModuleName
        {
            get { return this.moduleName; }
        }

        #region private member

        private UserConfig UserConfig;
        private string moduleName = "TagTop";
        private string skinFilename = "Layout/TagTopPart.ascx";

        private Repeater rptTagTop;

        #endregion

        #region Contruction

        public TagTopPart()
        {
            if (SkinFilename == null)
            {
                SkinFilename = this.skinFilename;
            }
            UserConfig = this.blogContext.UserConfig;
        }

        #endregion

        protected override void InitializeSkin(Control skin)
        {
            rptTagTop = skin.FindControl("rptTagTop") as Repeater;
            if (rptTagTop != null)
            {
                // The handler is attached before DataBind so that the rows built during this
                // binding get filled.
                rptTagTop.ItemCreated += new RepeaterItemEventHandler(rptTagTop_ItemCreated);
                rptTagTop.DataSource = Blogs.GetTagTop(UserConfig.BlogID, 20);
                 rptTagTop.DataBind();
            }
        }

        private void rptTagTop_ItemCreated(object sender, RepeaterItemEventArgs e)
        {
            // Header, footer and separator rows are skipped, and a row without a TagItem is left
            // as the skin defines it.
            if (e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.Item)
            {
                TagItem ti = e.Item.DataItem as TagItem;
                if (ti != null)
                {
                    HyperLink lnkTag = e.Item.FindControl("lnkTag") as HyperLink;
                    if (lnkTag != null)
                    {
                        // The display text is HTML-encoded. The URL uses the name with leading and
                        // trailing spaces removed, so " travel " links to the "travel" tag page
                        // while still showing its original text.
                        lnkTag.Text = HttpUtility.HtmlEncode(ti.TagName);
                        lnkTag.NavigateUrl = Globals.GetSiteUrls().TagPage(this.UserConfig.Account,
                                                                           ti.TagName.TrimStart(' ').TrimEnd(' '));
                    }

                    Literal rc = e.Item.FindControl("RefCount") as Literal;
                    if (rc != null)
                    {
                        rc.Text = ti.RefCount.ToString();
                    }
                }
            }
        }
    }
}
