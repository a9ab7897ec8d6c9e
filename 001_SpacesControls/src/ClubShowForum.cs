/*
 * Renders one club's forum page: a list of topics with the Top status above the first page, and a
 * paged topic list that can be narrowed to one forum and one tag. InitializeSkin finds the skin's
 * controls and builds the feed, new-topic and pager URLs. On postback it binds both repeaters,
 * each from a ForumThreadQuery built from the club, current forum and page. Each repeater's
 * ItemCreated handler fills a row's links, status icons, counts, tags and moderation buttons.
 * Those buttons raise TopicsCommand, which checks ClubPermission, changes the topic's status flags
 * through BbsPosts, clears the cached top list when pinning changes, and rebinds both lists.
 */
namespace Spaces.Controls
{
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using Spaces.Club;
using Spaces.Common;
using Spaces.BBS;
using Spaces.Configuration;
using System.Web;
using Wellalix.WebUI;
using Wellalix.Upload.UI;


    public class ClubShowForum : ClubSkinnedWebControl
    {
        /// <summary>
        /// Taken from blogContext when the control is constructed; every URL and query below uses
        /// its ClubID, and ForumRootID is the fallback whenever no forum is selected.
        /// </summary>
        private ClubInfo clubInfo;

        /// <summary>
        /// Used as the skin name only when SkinFilename has not already been set.
        /// </summary>
        private string skinFilename = "ClubShowForum.ascx";
        private Repeater rptTopics;
        private Repeater rptTopPosts;
        private AspNetPager topicPager;
        private AspNetPager topicPager2;
        private PlaceHolder phMsg;
        private HyperLink LnkNewTopic;
        private HyperLink lnkFeed;
        /// <summary>
        /// Holds the signed-in user's name; it stays null for anonymous visitors.
        /// </summary>
        private string curAccount;
        private HtmlGenericControl divTopPost;
        private Literal ltlTitle;
        private Literal ltlDesc;

        #region Constructors and Destructors

        public ClubShowForum()
        {
            // Keeps a skin name that was assigned earlier and falls back to the default only when
            // none was given.
            if (this.SkinFilename == null)
            {
                this.SkinFilename = this.skinFilename;
            }
            this.clubInfo = this.blogContext.ClubInfo;
        }

        #endregion

        /// <summary>
        /// Runs once the skin is loaded. topicPager, topicPager2 and rptTopPosts are used without
        /// null checks, so the skin must contain them; the other controls are optional. Binding
        /// happens only on postback, before the Page &gt;= 2 check hides the top-post area.
        /// </summary>
        protected override void InitializeSkin(Control skin)
        {
            if (this.Context.User.Identity.IsAuthenticated)
                this.curAccount = this.Context.User.Identity.Name;

            int forumID = this.blogContext.ForumID;
            topicPager = skin.FindControl("topicPager") as AspNetPager;
            topicPager2 = skin.FindControl("topicPager2") as AspNetPager;
            rptTopics = skin.FindControl("rptTopics") as Repeater;
            ltlTitle = skin.FindControl("ltlTitle") as Literal;
            ltlDesc = skin.FindControl("ltlDesc") as Literal;


            string tag = this.blogContext.Context.Request.QueryString["tag"];

            phMsg = skin.FindControl("phMsg") as PlaceHolder;

            LnkNewTopic = skin.FindControl("LnkNewTopic") as HyperLink;

            lnkFeed = skin.FindControl("lnkFeed") as HyperLink;

            rptTopPosts = skin.FindControl("rptTopPosts") as Repeater;
            divTopPost = skin.FindControl("divTopPost") as HtmlGenericControl;


            // The pager starts on the page number from SpacesContext; BindTopics sets it again and
            // maps -1 to page 1 for the query.
            topicPager.CurrentPageIndex = SpacesContext.Current.Page;


            if (lnkFeed != null)
            {
                lnkFeed.Target = "_blank";
                // The feed link opens in a new window. A forum filter is added as a query string
                // only for a positive forum ID. For example, forum 7 gives the club feed URL
                // followed by "?ForumID=7", while 0 or -1 leaves the club-wide feed.
                lnkFeed.NavigateUrl = Globals.GetSiteUrls().ClubForumFeed(this.clubInfo.ClubID);
                if (forumID > 0)
                {
                    lnkFeed.NavigateUrl += string.Format("?ForumID={0}", forumID);
                }

            }

            if (LnkNewTopic != null)
            {
                int _forumID = forumID;
                // With no forum selected (ID below 1), new topics go to the club's root forum, so
                // the link never carries a zero or negative forum.
                if (_forumID < 1)
                {
                    _forumID = clubInfo.ForumRootID;
                }
                LnkNewTopic.NavigateUrl = Globals.GetSiteUrls().ClubForumAddPost(this.blogContext.ClubID, _forumID);
            }

            if (phMsg != null)
            {
                // Cleared here so that only BindTopics, when a tag is present, can fill the
                // message area.
                phMsg.Controls.Clear();
            }


            // The pager URL pattern has four shapes: with or without a forum, and with or without
            // a tag. The tag is URL-decoded before it goes into the pattern. Pagers in the topic
            // rows are not affected.
            if (string.IsNullOrEmpty(tag))
            {
                if (blogContext.ForumID < 1)
                {
                    topicPager.Pattern = Globals.GetSiteUrls().ClubShowForumPage(this.clubInfo.ClubID, -9999);
                }
                else
                {
                    topicPager.Pattern = Globals.GetSiteUrls().ClubShowForumPage(this.clubInfo.ClubID, blogContext.ForumID, -9999);
                }
            }
            else
            {
                tag = HttpUtility.UrlDecode(tag);
                if (blogContext.ForumID < 1)
                {
                    
                    topicPager.Pattern = Globals.GetSiteUrls().ClubShowForumByTag(this.clubInfo.ClubID, -9999, tag);
                }
                else
                {
                    topicPager.Pattern = Globals.GetSiteUrls().ClubShowForumByTag(this.clubInfo.ClubID, blogContext.ForumID, -9999, tag);
                }

            }

            // The second pager copies the first one's URL pattern and names it in CloneFrom.
            // BindTopics also copies RecordCount and CurrentPageIndex, so the two stay in step.
            topicPager2.Pattern = topicPager.Pattern;
            topicPager2.CloneFrom = topicPager.ID;

            // Page changes raise topicPager_PageChanged, which rebinds both repeaters.
            topicPager.PageChanged += new EventHandler(this.topicPager_PageChanged);
            
            if (this.Page.IsPostBack)
            {
                // The top list is bound before the topic list. BindTopPosts also attaches
                // TopicsCommand to rptTopPosts, and that handler must be in place before the
                // repeaters' command events are raised on this postback.
                BindTopPosts();
                BindTopics();
                
            }

            // Pinned topics appear only on the first page. From page 2 on, both the container and
            // the repeater are hidden, though the repeater may already have been bound above.
            if (SpacesContext.Current.Page >= 2)
            {
                if (divTopPost != null)
                    divTopPost.Visible = false;

                rptTopPosts.Visible = false;
            }
        }

        /// <summary>
        /// Loads up to the query's TotalRecords of topics with the Top status for the club, or for
        /// the current forum when one is selected. A forum of -1 means the whole club. The row and
        /// command handlers are attached before DataBind so they see every created row.
        /// </summary>
        private void BindTopPosts()
        {
            ForumThreadQuery query = new ForumThreadQuery();

            query.ClubID = this.clubInfo.ClubID;
            if (this.blogContext.ForumID > 0)
                query.ForumID = this.blogContext.ForumID;
            else
                query.ForumID = -1;

            query.TotalRecords = 50;
            query.PostStatus = BbsPostStatus.Top;

            rptTopPosts.ItemCommand += new RepeaterCommandEventHandler(this.TopicsCommand);
            rptTopPosts.ItemCreated += new RepeaterItemEventHandler(this.rptTopPosts_ItemCreated);

            List<Topic> topList = ClubForums.GetPostByStatus(query);
            rptTopPosts.DataSource = topList;
            rptTopPosts.DataBind();
        }

        /// <summary>
        /// Builds exactly the query BindTopPosts uses, so ClubForums.ClearCache drops the same
        /// cached top list. If one query changes, the other must change with it, or pin changes
        /// will show stale data.
        /// </summary>
        private void ClearTopPostCache()
        {
            ForumThreadQuery query = new ForumThreadQuery();

            query.ClubID = this.clubInfo.ClubID;
            if (this.blogContext.ForumID > 0)
                query.ForumID = this.blogContext.ForumID;
            else
                query.ForumID = -1;

            query.TotalRecords = 50;
            query.PostStatus = BbsPostStatus.Top;


            ClubForums.ClearCache(query);
        }

        /// <summary>
        /// Fills the title link and the cancel-pin button of each pinned row. Header, footer and
        /// separator rows are skipped. Rows recreated from view state have no DataItem and are left
        /// as they are.
        /// </summary>
        void rptTopPosts_ItemCreated(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType != ListItemType.Item && e.Item.ItemType != ListItemType.AlternatingItem)
            {
                return;
            }

            Topic post = e.Item.DataItem as Topic;
            if (post == null)
            {
                return;
            }


            HyperLink lnkTitle = e.Item.FindControl("lnkTitle") as HyperLink;
            if (lnkTitle != null)
            {
                lnkTitle.NavigateUrl = Globals.GetSiteUrls().ClubForumThreads(this.clubInfo.ClubID, post.ForumID, post.ID);
                lnkTitle.Text = post.Subject;
            }

            LinkButton lbtnCancelTop = e.Item.FindControl("lbtnCancelTop") as LinkButton;

            if (lbtnCancelTop != null)
            {
                // The topic ID travels as CommandArgument, and TopicsCommand parses it back with
                // Convert.ToInt32.
                lbtnCancelTop.CommandArgument = post.ID.ToString();
                lbtnCancelTop.Text = "消";
            }

        }

        /// <summary>
        /// Fetches one page of topics for the club and forum, narrowed by a tag when one is
        /// present. It also sets the forum title, description and meta tags, and feeds the total
        /// count to both pagers.
        /// </summary>
        private void BindTopics()
        {

            topicPager.CurrentPageIndex = SpacesContext.Current.Page;
            int pageIndex = SpacesContext.Current.Page;
            // A page of -1 is treated as the first page in the query; the pager itself keeps the
            // raw value set just above.
            if (pageIndex == -1)
            {
                pageIndex = 1;
            }

            ForumThreadQuery query = new ForumThreadQuery(this.clubInfo.ClubID, this.blogContext.ForumID, pageIndex, topicPager.PageSize);
            // Request["Tag"] searches the query string and the other request collections. The tag
            // is URL-decoded for the query, and the notice in phMsg shows it HTML-encoded.
            string tag = blogContext.Context.Request["Tag"];
            if (!string.IsNullOrEmpty(tag))
            {
                query.Tag = HttpUtility.UrlDecode(tag);
                phMsg.Controls.Clear();
                phMsg.Controls.Add(new LiteralControl(string.Format("当前标签: {0}", HttpUtility.HtmlEncode(tag))));
            }
            // BindMate runs before the fetch, so the page title and meta keywords use the tag
            // already set on the query.
            BindMate(query);

            List<Topic> topics = BbsPosts.Bbs_GetPostPaged(query);
            
            // TotalRecords is read after Bbs_GetPostPaged runs. The count the query holds after
            // the fetch sets the page count of both pagers.
            topicPager.RecordCount = query.TotalRecords;
            topicPager2.RecordCount = topicPager.RecordCount;
            topicPager2.CurrentPageIndex = topicPager.CurrentPageIndex;

            rptTopics.ItemCommand += new RepeaterCommandEventHandler(this.TopicsCommand);
            rptTopics.ItemCreated += new RepeaterItemEventHandler(this.rptTopics_ItemCreated);


            rptTopics.DataSource = topics;
            rptTopics.DataBind();
        }

        /// <summary>
        /// Rebinds the topic list for the new page, then the top list, so both reflect the current
        /// data.
        /// </summary>
        void topicPager_PageChanged(object sender, EventArgs e)
        {
            this.BindTopics();
            this.BindTopPosts();
        }

        /// <summary>
        /// Handles moderation commands from either repeater. Permissions are checked first, and a
        /// failing check ignores the command silently. "delete" needs Administer and Delete,
        /// "alltop" and "unalltop" need SystemAdminister, and every other command needs Administer
        /// and Moderate, matching the button visibility set in initManage.
        /// </summary>
        private void TopicsCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "delete" ? !(this.ClubPermission.Administer && this.ClubPermission.Delete)
                : (e.CommandName == "alltop" || e.CommandName == "unalltop") ? !this.ClubPermission.SystemAdminister
                : !(this.ClubPermission.Administer && this.ClubPermission.Moderate))
            {
                return;
            }

            // CommandArgument holds the topic ID; a non-numeric value makes Convert.ToInt32 throw.
            int topicID = Convert.ToInt32(e.CommandArgument);

            if (e.Item.ItemType != ListItemType.Item && e.Item.ItemType != ListItemType.AlternatingItem)
            {
                return;
            }

            // On a postback the item comes back without its DataItem. The topic is then taken from
            // the repeater's DataSource at the item's index, which works only because the repeater
            // was bound earlier in this request by InitializeSkin or a rebind.
            Topic post = e.Item.DataItem as Topic;
            if (post == null)
            {
                Repeater repeater = source as Repeater;
                post = ((List<Topic>)repeater.DataSource)[e.Item.ItemIndex];
            }

            // Flags are added with a bitwise OR on the current status. For example, a topic that
            // is Lock becomes Lock | Top on "top", and "untop" rebuilds it without Top through
            // RemoveStatus.
            BbsPostStatus postStatus = post.PostStatus;

            switch (e.CommandName)
            {
                case "delete":
                    BbsPosts.Bbs_DelTopic(topicID);
                    // Deleting a topic, or changing Top or GlobalTop, clears the cached top list
                    // so the rebind below reloads it.
                    ClearTopPostCache();
                    break;

                case "lock":
                    BbsPosts.Bbs_SetTopicStatus(topicID, postStatus | BbsPostStatus.Lock);
                    break;

                case "top":
                    BbsPosts.Bbs_SetTopicStatus(topicID, postStatus | BbsPostStatus.Top);
                    ClearTopPostCache();
                    break;

                case "untop":
                    BbsPosts.Bbs_SetTopicStatus(topicID, RemoveStatus(postStatus, BbsPostStatus.Top));
                    ClearTopPostCache();
                    break;

                case "alltop":
                    BbsPosts.Bbs_SetTopicStatus(topicID, postStatus | BbsPostStatus.GlobalTop);
                    ClearTopPostCache();
                    break;

                case "unalltop":
                    BbsPosts.Bbs_SetTopicStatus(topicID, RemoveStatus(postStatus, BbsPostStatus.GlobalTop));
                    ClearTopPostCache();
                    break;

                case "cp":
                    // "cp" replaces the whole status with Normal, dropping every flag at once,
                    // including Lock and Announce.
                    BbsPosts.Bbs_SetTopicStatus(topicID, BbsPostStatus.Normal);
                    break;

                case "announce":
                    BbsPosts.Bbs_SetTopicStatus(topicID, postStatus | BbsPostStatus.Announce);
                    break;

                case "unannounce":
                    BbsPosts.Bbs_SetTopicStatus(topicID, RemoveStatus(postStatus, BbsPostStatus.Announce));
                    break;

                case "unlock":
                    BbsPosts.Bbs_SetTopicStatus(topicID, RemoveStatus(postStatus, BbsPostStatus.Lock));
                    break;
			}
            
            // Both lists are rebound so the rows, button captions and top list show the new
            // status.
            this.BindTopics();
            this.BindTopPosts();
        }

        /// <summary>
        /// Rebuilds a status from Normal by adding back each defined flag that shares bits with the
        /// input, except the one being removed. For example, Top | Lock with item Top gives Normal
        /// | Lock. A combined value defined in the enum would also be copied if it overlaps the
        /// input.
        /// </summary>
        private BbsPostStatus RemoveStatus(BbsPostStatus status, BbsPostStatus item)
        {
            BbsPostStatus remaining = BbsPostStatus.Normal;
            foreach (BbsPostStatus flag in Enum.GetValues(typeof(BbsPostStatus)))
            {
                if (((status & flag) > 0) && (flag != item))
                {
                    remaining |= flag;
                }
            }
            return remaining;
        }

        /// <summary>
        /// Runs only under a master page. It picks the selected forum, or the root forum when none
        /// is selected. It writes the forum name, HTML-encoded, and the raw description into the
        /// skin, and sets the master page's title, keywords and description.
        /// </summary>
        private void BindMate(ForumThreadQuery query)
        {
            if (this.Page.Master != null)
            {
                ClubForum forum = this.clubInfo.GetClubForum(this.blogContext.ForumID > 0 ? this.blogContext.ForumID : this.clubInfo.ForumRootID);
               
                if (forum != null)
                {
                    if (ltlTitle != null)
                    {
                        ltlTitle.Text = HttpUtility.HtmlEncode(forum.Name);
                    }

                    if (ltlDesc != null)
                    {
                        ltlDesc.Text = forum.Description;
                    }

                    Literal pageTitle = this.Page.Master.FindControl("PageTitle") as Literal;
                    if (pageTitle != null)
                    {
                        pageTitle.Text = string.Format("{0} {1}", HttpUtility.HtmlEncode(this.clubInfo.Catchword), HttpUtility.HtmlEncode(forum.Name));

                        // The tag part is added to the title only when the query's tag is anything
                        // other than "*".
                        if (query.Tag != "*")
                        {
                            pageTitle.Text += string.Format(" 搜索标签:{0}", HttpUtility.HtmlEncode(query.Tag));
                        }
                    }

                    HtmlGenericControl metaKey = this.Page.Master.FindControl("metaKey") as HtmlGenericControl;
                    if (metaKey != null)
                    {
                        metaKey.Attributes.Add("content", forum.Name + " " + query.Tag); 
                    }

                    HtmlGenericControl metaDesc = this.Page.Master.FindControl("metaDesc") as HtmlGenericControl;
                    if (metaDesc != null)
                    {
                        // The meta description takes the forum description after
                        // Formatter.FilterHtml, while ltlDesc above shows it unfiltered.
                        metaDesc.Attributes.Add("content", Formatter.FilterHtml(forum.Description));
                    }
                }
            } 
        }

        /// <summary>
        /// Fills one topic row. lnkTitle, ltlReplyCount, ltlHitCount and AvatarImage are used
        /// without null checks, so the row template must contain them. Rows without a DataItem,
        /// such as those rebuilt from view state, are skipped.
        /// </summary>
        void rptTopics_ItemCreated(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType != ListItemType.Item && e.Item.ItemType != ListItemType.AlternatingItem)
            {
                return;
            }

            Topic post = e.Item.DataItem as Topic;
            if (post == null)
            {
                return;
            }

            HyperLink lnkTitle = e.Item.FindControl("lnkTitle") as HyperLink;

            // The subject is shortened through Utils.FormatLength with a limit of 32, and the full
            // thread URL below is shared by the title and view-threads links.
            lnkTitle.Text = Utils.FormatLength(post.Subject, 32);


            string url = Globals.GetSiteUrls().ClubForumThreads(this.clubInfo.ClubID, post.ForumID, post.ID);
            lnkTitle.NavigateUrl = url;

            HyperLink lnkViewThreads = e.Item.FindControl("lnkViewThreads") as HyperLink;
            if (lnkViewThreads != null)
            {
                lnkViewThreads.NavigateUrl = url;
            }

            HyperLink lnkReply = e.Item.FindControl("lnkReply") as HyperLink;

            if (lnkReply != null)
            {
                // A locked topic gets a script alert instead of the reply URL, so the reply link
                // cannot reach the reply page.
                if (post.IsLock)
                {
                    lnkReply.NavigateUrl = "javascript:alert('主题已锁！');";
                }
                else
                {
                    lnkReply.NavigateUrl = Globals.GetSiteUrls().ClubForumReply(this.clubInfo.ClubID, post.ForumID, post.ID);
                }
            }


            PlaceHolder phPublish = e.Item.FindControl("phPublish") as PlaceHolder;
            if (phPublish != null)
            {
                phPublish.Controls.Clear();

                HyperLink author = new HyperLink();
                // The author's nickname is HTML-encoded and links, in a new window, to the
                // account's default page, followed by " @ " and the publish date.
                author.Text = HttpUtility.HtmlEncode(post.NickName);
                author.NavigateUrl = Globals.GetSiteUrls().Default(post.Account);
                author.Target = "_blank";

                phPublish.Controls.Add(author);
                phPublish.Controls.Add(new LiteralControl(string.Format(" @ {0}", post.PublishDate)));
            }

            PlaceHolder palStatus = e.Item.FindControl("palStatus") as PlaceHolder;

            if (palStatus != null)
            {
                palStatus.Controls.Clear();
                // One icon is drawn per defined flag whose bits are all in the post's status. The
                // Normal icon is drawn only when the status value is not above Normal, so a
                // flagged post gets no extra plain icon.
                foreach (BbsPostStatus status in Enum.GetValues(typeof(BbsPostStatus)))
                {
                    if ((post.PostStatus & status) == status)
                    {
                        if ((status != BbsPostStatus.Normal) || (post.PostStatus <= BbsPostStatus.Normal))
                        {
                            Image child = new Image();
                            child.AlternateText = status.ToString();
                            child.ImageUrl = this.GetPostStaticIcon(status);
                            palStatus.Controls.Add(child);
                        }
                    }
                }
            }

            Literal replyCount = e.Item.FindControl("ltlReplyCount") as Literal;
            replyCount.Text = post.ReplyCount.ToString();

            Literal hitCount = e.Item.FindControl("ltlHitCount") as Literal;
            hitCount.Text = post.ReadCount.ToString();

            PlaceHolder plReply = e.Item.FindControl("phLastReply") as PlaceHolder;
            if (plReply != null)
            {
                plReply.Controls.Clear();
                // Topics with replies show the last replier's link and date; the others show a
                // fixed caption followed by a full-width space.
                if (post.ReplyCount > 0)
                {
                    HyperLink item = new HyperLink();
                    item.Text = post.LastReplyUser;
                    item.NavigateUrl = Globals.GetSiteUrls().Default(post.LastReplyAccount);
                    plReply.Controls.Add(item);
                    plReply.Controls.Add(new LiteralControl(string.Format(" @ {0}", post.LastReplyDate)));
                }
                else
                {
                    plReply.Controls.Add(new LiteralControl(" 无回复" + '　'));
                }
            }

            Image AvatarImage = e.Item.FindControl("AvatarImage") as Image;
            // With no avatar file the default image is used; otherwise the URL is built from the
            // album root, the account and the file name.
            AvatarImage.ImageUrl = this.getAvatrImage(post.Account, post.AvatarImage);

            Literal summary = e.Item.FindControl("ltlSummary") as Literal;
            if (summary != null)
            {
                summary.Text = Formatter.FilterHtml(post.Summary);
            }

            PlaceHolder plh = e.Item.FindControl("palTags") as PlaceHolder;
            // A template without palTags returns here, which also skips the moderation table
            // below, so both placeholders must be present for the buttons to appear.
            if (plh == null)
            {
                return;
            }

            plh.Controls.Clear();
            // A topic with no tags hides the tag area. Otherwise each tag links to the club's tag
            // listing with the tag URL-encoded and trimmed, and a space follows each link.
            if (post.Tags.Count < 1)
            {
                plh.Visible = false;
            }
            else
            {
                foreach (string item in post.Tags)
                {
                    HyperLink hlItem = new HyperLink();
                    hlItem.Text = item;
                    hlItem.NavigateUrl = Globals.GetSiteUrls().ClubShowForumByTag(this.clubInfo.ClubID, HttpUtility.UrlEncode(item).Trim());
                    plh.Controls.Add(hlItem);
                    plh.Controls.Add(new LiteralControl(" "));
                }
            }


            HtmlTable ControlTable = e.Item.FindControl("ControlTable") as HtmlTable;
            if (ControlTable != null)
            {
                this.initManage(post, ControlTable);
            }

        }

        /// <summary>
        /// Shows the moderation table and sets up each button. Each button's command name and
        /// caption follow whether its flag is set, and buttons the user may not use are hidden. All
        /// six buttons are used without null checks, so the table must contain them.
        /// </summary>
        private void initManage(Topic bp, HtmlTable table)
        {
            table.Visible = true;
            LinkButton lbtnDel = table.FindControl("lbtnDel") as LinkButton;
            lbtnDel.CommandArgument = bp.ID.ToString();
            lbtnDel.CommandName = "delete";

            if (!this.ClubPermission.Administer || !this.ClubPermission.Delete)
            {
                //没有删除权限
                lbtnDel.Visible = false;
            }

            LinkButton btnLock = table.FindControl("lbtnLock") as LinkButton;
            btnLock.CommandArgument = bp.ID.ToString();
            
            // A set Lock bit makes the button send "unlock"; otherwise it sends "lock". Top,
            // GlobalTop and Announce below follow the same pattern.
            if ((bp.PostStatus & BbsPostStatus.Lock) > 0)
            {
                btnLock.CommandName = "unlock";
                btnLock.Text = "解锁";
            }
            else
            {
                btnLock.Text = "锁帖";
                btnLock.CommandName = "lock";
            }

            if (!this.ClubPermission.Administer || !this.ClubPermission.Moderate)
            {
                btnLock.Visible = false;
            }

            LinkButton btnTop = table.FindControl("lbtnTop") as LinkButton;
            btnTop.CommandArgument = bp.ID.ToString();

            if ((bp.PostStatus & BbsPostStatus.Top) > 0)
            {
                btnTop.CommandName = "untop";
                btnTop.Text = "消顶";
            }
            else
            {
                btnTop.Text = "置顶";
                btnTop.CommandName = "top";
            }

            if (!this.ClubPermission.Administer || !this.ClubPermission.Moderate)
            {
                btnTop.Visible = false;
            }

            LinkButton btnNor = table.FindControl("lbtnCancelTop") as LinkButton;
            btnNor.CommandArgument = bp.ID.ToString();
            btnNor.CommandName = "cp";
            // The reset-status button gets its "cp" command but is always hidden here, whatever
            // the permissions.
            btnNor.Visible = false;

            if (!this.ClubPermission.Administer || !this.ClubPermission.Moderate)
            {
                btnNor.Visible = false;
            }

            LinkButton btnAllTop = table.FindControl("lbtnAllTop") as LinkButton;
            btnAllTop.CommandArgument = bp.ID.ToString();

            if ((bp.PostStatus & BbsPostStatus.GlobalTop) > 0)
            {
                btnAllTop.CommandName = "unalltop";
                btnAllTop.Text = "消总";
            }
            else
            {
                btnAllTop.Text = "总顶";
                btnAllTop.CommandName = "alltop";
            }

            // Only SystemAdminister sees the global pin button, the same check TopicsCommand
            // applies to "alltop" and "unalltop".
            if (!this.ClubPermission.SystemAdminister)
            {
                btnAllTop.Visible = false;
            }

            LinkButton btnAnnounce = table.FindControl("lbtnAnnounce") as LinkButton;
            btnAnnounce.CommandArgument = bp.ID.ToString();

            if ((bp.PostStatus & BbsPostStatus.Announce) > 0)
            {
                btnAnnounce.CommandName = "unannounce";
                btnAnnounce.Text = "消精";
            }
            else
            {
                btnAnnounce.Text = "精华";
                btnAnnounce.CommandName = "announce";
            }

            if (!this.ClubPermission.Administer || !this.ClubPermission.Moderate)
            {
                btnAnnounce.Visible = false;
            }
        }

        /// <summary>
        /// Maps one status flag to an icon under the club skin's images folder. Normal and any
        /// value without its own case get folder.gif. For example, Top gives "{skin
        /// path}/images/folder_sticky.gif".
        /// </summary>
        private string GetPostStaticIcon(BbsPostStatus status)
        {
            string result = "";
            string skinpath = Globals.GetClubSkinPath();


            switch (status)
            {
                case BbsPostStatus.NewPost:
                    result = string.Format("{0}/images/folder_new.gif", skinpath);
                    break;
                case BbsPostStatus.Popular:
                    result = string.Format("{0}/images/folder_hot.gif", skinpath);
                    break;
                case BbsPostStatus.Announce:
                    result = string.Format("{0}/images/folder_announce.gif", skinpath);
                    break;
                case BbsPostStatus.Lock:
                    result = string.Format("{0}/images/folder_lock.gif", skinpath);
                    break;
                case BbsPostStatus.Top:
                    result = string.Format("{0}/images/folder_sticky.gif", skinpath);
                    break;
                case BbsPostStatus.GlobalTop:
                    result = string.Format("{0}/images/i_gotop.gif", skinpath);
                    break;
                default:
                    result = string.Format("{0}/images/folder.gif", skinpath);
                    break;
            }

            return result;
        }

        /// <summary>
        /// For example, account "bob" with image "a.jpg" gives "{BlogAlbumUrl}/bob/Avatar/a.jpg",
        /// while an empty or null image gives the shared AvatarImage.gif under the application
        /// path.
        /// </summary>
        private string getAvatrImage(string account, string img)
        { 
            if (string.IsNullOrEmpty(img))
            {
                return string.Format("{0}/images/AvatarImage.gif", Globals.ApplicationPath);
            }
            else
            {
                return string.Format("{0}/{1}/Avatar/{2}", Config.GetConfig().BlogAlbumUrl, account, img);
            }
        }
    }
}
