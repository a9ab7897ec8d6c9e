/*
 * Renders a club's forum navigation. InitializeSkin points the root link and the root feed link at
 * the club, then binds the repeater to the club's forum list. The ItemCreated handler fills each
 * row with a feed link, a description and a name link. The current forum ID is copied from the
 * context before binding, because the handler compares every forum against it to choose the
 * highlight class. Forums without a parent are hidden instead of rendered.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Spaces.BBS;
using Spaces.Club;

namespace Spaces.Controls
{
    public class ClubForumCate : ClubSkinnedWebControl
    {
        private Repeater rptForumCate;
        private string skinFilename = @"ClubForumCate.ascx";
        private HyperLink lnkRoot;
        /// <summary>
        /// 小区版面订阅链接
        /// </summary>
        private HyperLink lnkRootFeed;
        /// <summary>
        /// Holds -1 until InitializeSkin reads the context. It must be set before DataBind, because
        /// rows are created during binding.
        /// </summary>
        private int forumID = -1;


        public ClubForumCate()
        {
            // A skin file name that is already set is kept; the default is used only while
            // SkinFilename is still null.
            if (SkinFilename == null)
            {
                SkinFilename = skinFilename;
            }

        }


        protected override void InitializeSkin(Control skin)
        {
            lnkRoot = skin.FindControl("lnkRoot") as HyperLink;
            if (lnkRoot != null)
                lnkRoot.NavigateUrl = Globals.GetSiteUrls().ClubShowForum(blogContext.ClubID);

            lnkRootFeed = skin.FindControl("lnkRootFeed") as HyperLink;
            if (lnkRootFeed != null)
            {
                lnkRootFeed.Target = "_blank";
                lnkRootFeed.NavigateUrl = Globals.GetSiteUrls().ClubForumFeed(blogContext.ClubID);
            }

            rptForumCate = skin.FindControl("rptForumCate") as Repeater;
            // Read before DataBind, because ItemCreated fires for each row during binding and
            // compares each forum against this value.
            forumID = blogContext.ForumID;
            //blogContext.ClubInfo 里面必然有版块列表了
            if (rptForumCate != null)
            {
                // The handler is attached before DataBind so that it runs for every row the
                // binding creates.
                rptForumCate.ItemCreated += new RepeaterItemEventHandler(rptForumCate_ItemCreated);
                rptForumCate.DataSource = blogContext.ClubInfo.Forums;


                rptForumCate.DataBind();
            }
        }




        private void rptForumCate_ItemCreated(object sender, RepeaterItemEventArgs e)
        {

            // Header, footer and separator rows carry no forum, so only data rows are filled.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                HtmlGenericControl divDateItem = e.Item.FindControl("divDateItem") as HtmlGenericControl;
                Spaces.Club.ClubForum forum = (Spaces.Club.ClubForum)e.Item.DataItem;

                // DataItem is null when rows are rebuilt from view state instead of being
                // data-bound, so nothing is filled then.
                if (forum != null)
                {
                    // Top-level forums are hidden: ParentID 0 hides the row, while ParentID 3
                    // renders it.
                    if (forum.ParentID < 1)//没有上级版块
                    {
                        divDateItem.Visible = false;
                        return;
                    }

                    HyperLink lnkFeed = divDateItem.FindControl("lnkFeed") as HyperLink;
                    if (lnkFeed != null)
                    {
                        lnkFeed.Target = "_blank";
                        // If ClubForumFeed returns U and the forum ID is 7, the link becomes
                        // U?ForumID=7.
                        lnkFeed.NavigateUrl = string.Format("{0}?ForumID={1}", Globals.GetSiteUrls().ClubForumFeed(blogContext.ClubID), forum.ID);
                    }

                    Literal ltlDesc = e.Item.FindControl("ltlDesc") as Literal;
                    if (ltlDesc != null) { ltlDesc.Text = forum.Description; }

                    HyperLink lnk = new HyperLink();
                    // The name is HTML-encoded because HyperLink.Text is written into the page as
                    // markup.
                    lnk.Text = HttpUtility.HtmlEncode(forum.Name);
                    lnk.NavigateUrl = Globals.GetSiteUrls().ClubShowForum(blogContext.ClubID, forum.ID);
                    divDateItem.Controls.Add(lnk);

                    // The forum matching the ID captured in InitializeSkin gets mainseltab, and
                    // all others get subnav.
                    if (((Spaces.BBS.Forum)forum).ID == forumID)
                        divDateItem.Attributes.Add("class", "mainseltab");
                    else
                        divDateItem.Attributes.Add("class", "subnav");
                }
            }
        }
    }
}
