/*
 * Skinned club control that lists one page of forum topics for the current club. The list can be
 * narrowed to one forum, when blogContext.ForumID is 1 or more, and to one tag from the query
 * string. InitializeSkin picks the pager's URL pattern from those two choices, hooks the
 * page-changed event and binds. BindTopics builds a paged query, passes the total count to the
 * pager and binds the repeater, whose ItemCreated handler fills each row's links, counts, date and
 * tag links.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Spaces;
using Spaces.Club;
using System.Collections.Generic;
using Spaces.BBS;
using Wellalix.WebUI;

namespace Spaces.Controls
{
    /// <summary>
    /// 显示群组论坛主页的列表
    /// </summary>
    public class ClubPaperPart : ClubSkinnedWebControl
    {

        ClubInfo clubInfo;
        private Repeater rptTopics;
        private AspNetPager topicPager;
        private string skinFilename = "Layout/ClubPaperPart.ascx";

        public ClubPaperPart()
		{
            if (this.SkinFilename == null)
                this.SkinFilename = skinFilename;
            // The club is captured once at construction and used for every URL and query below.
            clubInfo = blogContext.ClubInfo;
        }

        protected override void InitializeSkin(Control skin)
        {
            topicPager = skin.FindControl("topicPager") as AspNetPager;
            rptTopics = skin.FindControl("rptTopics") as Repeater;

            string tag = blogContext.Context.Request.QueryString["tag"];
            Literal ltlSelectedTag = skin.FindControl("ltlSelectedTag") as Literal;
            // There are four pager patterns: no tag and no forum, forum only, tag only, and forum
            // plus tag; a ForumID below 1 means the whole club.
            if (string.IsNullOrEmpty(tag))
            {
                ltlSelectedTag.Visible = false;
                if (blogContext.ForumID < 1)
                {
                    topicPager.Pattern = Globals.GetSiteUrls().ClubHomeP(clubInfo.ClubID, -9999);
                }
                else
                {

                    topicPager.Pattern = Globals.GetSiteUrls().ClubHomeFP(clubInfo.ClubID, blogContext.ForumID, -9999);
                }
            }
            else
            {
                // The label shows the raw tag HTML-encoded, while the pattern gets the URL-decoded
                // value.
                ltlSelectedTag.Text = string.Format("{0} {1}", Globals.Text["Topic_Tags"], System.Web.HttpUtility.HtmlEncode(tag));
                tag = System.Web.HttpUtility.UrlDecode(tag);
                if (blogContext.ForumID < 1)
                {
                    topicPager.Pattern = Globals.GetSiteUrls().ClubHomeTP(clubInfo.ClubID, -9999, tag);
                }
                else
                {
                    topicPager.Pattern = Globals.GetSiteUrls().ClubHomeFTP(clubInfo.ClubID , blogContext.ForumID, -9999, tag);
                }
            }

            if (topicPager != null)
            {
                // Paging re-runs BindTopics, which reads CurrentPageIndex again and rebinds the
                // repeater.
                topicPager.PageChanged += new EventHandler(topicPager_PageChanged);
            }

            BindTopics();
        }

        void topicPager_PageChanged(object sender, EventArgs e)
        {
            BindTopics();
        }

        private void BindTopics()
        {
            if (rptTopics != null && topicPager != null)
            {
                // The query carries club, forum, page index and page size; after the call, its
                // TotalRecords tells the pager how many topics exist in all.
                ForumThreadQuery query = new ForumThreadQuery(clubInfo.ClubID,blogContext.ForumID,topicPager.CurrentPageIndex,topicPager.PageSize);
                // Request[...] searches the query string, form, cookies and server variables with
                // a case-insensitive key, so this matches the tag read in InitializeSkin.
                string tag = blogContext.Context.Request["Tag"];
                if (!string.IsNullOrEmpty(tag))
                {
                    query.Tag = System.Web.HttpUtility.UrlDecode(tag);
                }

                List<Topic> list = BbsPosts.Bbs_GetPostPaged(query);
                topicPager.RecordCount = query.TotalRecords;
                rptTopics.ItemCreated += new RepeaterItemEventHandler(rptTopics_ItemCreated);
                rptTopics.DataSource = list;
                rptTopics.DataBind();
            }
        }

        void rptTopics_ItemCreated(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                Topic topic = e.Item.DataItem as Topic;
                // DataItem is only set while binding, so rows recreated on postback are skipped.
                if (topic == null)
                    return;

                HyperLink lnkTitle = e.Item.FindControl("lnkTitle") as HyperLink;
                lnkTitle.Text = Utils.FormatLength(topic.Subject,15);
                lnkTitle.NavigateUrl = Globals.GetSiteUrls().ClubForumThreads(clubInfo.ClubID, topic.ForumID, topic.ID);

                HyperLink lnkAuthor = e.Item.FindControl("lnkAuthor") as HyperLink;
                lnkAuthor.Text = System.Web.HttpUtility.HtmlEncode(topic.NickName);
                lnkAuthor.NavigateUrl = Globals.GetSiteUrls().Default(topic.Account);
                lnkAuthor.Target = "_blank";

                Literal ltlReplyCount = e.Item.FindControl("ltlReplyCount") as Literal;
                // Shows reads/replies, e.g. ReadCount 120 and ReplyCount 5 give 120/5.
                ltlReplyCount.Text = string.Format("{0}/{1}", topic.ReadCount, topic.ReplyCount);

                Literal ltlDatePosted = e.Item.FindControl("ltlDatePosted") as Literal;
                ltlDatePosted.Text = topic.LastReplyDate.ToString("MM-dd HH:mm");

                // The last-reply link is filled only when there is at least one reply; otherwise
                // it keeps the skin's defaults.
                if (topic.ReplyCount > 0)
                {
                    HyperLink lnkLastReply = e.Item.FindControl("lnkLastReply") as HyperLink;
                    lnkLastReply.Text = topic.LastReplyUser;
                    lnkLastReply.NavigateUrl = Globals.GetSiteUrls().Default(topic.LastReplyAccount);
                }

                PlaceHolder palTags = e.Item.FindControl("palTags") as PlaceHolder;
                if (palTags == null) return;
                // Clearing first stops tag links from piling up when the row is created again.
                palTags.Controls.Clear();
                if (topic.Tags.Count < 1)
                {
                    palTags.Visible = false;
                    return;
                }
                // The label text is added once, followed by one link per tag, each followed by a
                // space.
                palTags.Controls.Add(new LiteralControl(Globals.Text["Topic_Tags"]));
                
                foreach (string t in topic.Tags)
                {
                    HyperLink hl = new HyperLink();
                    hl.Text = System.Web.HttpUtility.HtmlEncode(t);
                    // For the link target the tag is URL-encoded and trimmed; for display it is
                    // HTML-encoded.
                    hl.NavigateUrl = Globals.GetSiteUrls().ClubHomeT(clubInfo.ClubID, System.Web.HttpUtility.UrlEncode(t).Trim());

                    palTags.Controls.Add(hl);
                    palTags.Controls.Add(new LiteralControl(" "));
                }
            }
        }
    }
}
