/*
 * Lists a club forum's tags. Each tag gets a feed link and a tag link showing its name and
 * reference count. The forum id comes from the context when it is positive; otherwise the ForumID
 * property is used, which defaults to -1. The number of tags fetched is RecordCount, which
 * defaults to 20. The tag named in the Tag query string is highlighted.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

using Spaces;
using Spaces.Club;
namespace Spaces.Controls
{
    /// <summary>
    /// 版块标签
    /// </summary>
    public class ClubForumTagPart : ClubSkinnedWebControl
    {
        private ClubInfo clubInfo;

        private Repeater rptForumTags;

        private string skinFilename = "Layout/ClubTagsPart.ascx";//页面效果
        /// <summary>
        /// Stays empty when the query string has no Tag, so no item is highlighted.
        /// </summary>
        private string curTag = string.Empty;

        public ClubForumTagPart()
        {
            if (SkinFilename == null)
            {
                SkinFilename = skinFilename;
            }

            this.clubInfo = this.blogContext.ClubInfo;
        }

        private int forumID = -1;
        public int ForumID
        {
            get { return forumID; }
            set { forumID = value; }
        }

        private int recordCount = 20;
        public int RecordCount
        {
            get { return recordCount; }
            set { recordCount = value; }
        }

        /// <summary>
        /// 创建模板。
        /// </summary>
        protected override void InitializeSkin(Control skin)
        {
            if (blogContext.ForumID > 0)
            {
                forumID = blogContext.ForumID;
            }

            Repeater rptForumTags = skin.FindControl("rptForumTags") as Repeater;
            if (!string.IsNullOrEmpty(blogContext.Context.Request.QueryString["Tag"]))
            {
                curTag = blogContext.Context.Request.QueryString["Tag"];
            }
            if (rptForumTags != null)
            {
                // Attached before DataBind so each created item is filled in during binding.
                rptForumTags.ItemCreated += new RepeaterItemEventHandler(rptForumTags_ItemCreated);

                rptForumTags.DataSource = Spaces.Club.ClubForums.GetForumTags(this.clubInfo.ClubID, this.ForumID, RecordCount);
                rptForumTags.DataBind();
            }

        }

        void rptForumTags_ItemCreated(object sender, RepeaterItemEventArgs e)
        {            
            if( (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem) )
            {
                TagItem tagItem = e.Item.DataItem as TagItem;
 
                if( tagItem == null) 
                    return;

                HyperLink lnkFeed = e.Item.FindControl("lnkFeed") as HyperLink;
                if (lnkFeed != null)
                {
                    lnkFeed.Target = "_blank";
                    // The feed link opens in a new window and carries the URL-encoded tag name as
                    // its Tag parameter.
                    lnkFeed.NavigateUrl = string.Format("{0}?Tag={1}", Globals.GetSiteUrls().ClubForumFeed(this.clubInfo.ClubID), System.Web.HttpUtility.UrlEncode(tagItem.TagName));
                }

				HyperLink postLink = null;
                postLink = e.Item.FindControl("lnkTag") as HyperLink;
                if (postLink != null)
                {
                    // An exact, case-sensitive match against the raw query value chooses the
                    // highlighted tag.
                    if (curTag == tagItem.TagName)
                    {
                        postLink.CssClass = "bvTitle";
                    }
                    // For example, the tag "news" with RefCount 7 shows as "news(7)". The name is
                    // HTML-encoded for display and URL-encoded for the link.
                    postLink.Text = string.Format("{0}({1})", System.Web.HttpUtility.HtmlEncode(tagItem.TagName), tagItem.RefCount);
                    postLink.NavigateUrl = Globals.GetSiteUrls().ClubShowForumByTag(this.clubInfo.ClubID, System.Web.HttpUtility.UrlEncode(tagItem.TagName));
                }
            }
        }
    }
}
