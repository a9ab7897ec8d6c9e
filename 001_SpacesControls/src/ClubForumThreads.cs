/*
 * Displays one club forum topic with its replies in pages and lets signed-in members post a reply,
 * or delete one if they have the rights. InitializeSkin first checks the club's View permission
 * and redirects when it is missing. Otherwise it finds the skin controls, wires the pager, submit
 * and repeater events, and binds the posts and the breadcrumb. BindPostView is the shared bind
 * step: it fetches the current page, updates both pagers, loads the topic status that IsLock
 * reads, and runs again after page changes and repeater commands. rptPostList_ItemCreated fills
 * each row's author details, floor label and links.
 */
namespace Spaces.Controls
{
    using Spaces.BBS;
    using Spaces.Club;
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using Wellalix.WebUI;

    [Obsolete("还有双次帮定的问题")]
    public class ClubForumThreads : ClubSkinnedWebControl
    {
        private ClubInfo clubInfo;
        private bool isBind;
        private HyperLink LnkNewTopic;
        /// <summary>
        /// Both stay -1 until InitializeSkin copies them from the blog context; the submit handler
        /// and the per-row reply links read them afterwards.
        /// </summary>
        private int ForumID = -1;
        private int PostID = -1;
        private Literal clubFourmNav;
        private Button btnSumbit;
        private HtmlGenericControl divReply;
        private AspNetPager postPager;
        private AspNetPager postPager2;
        private Repeater rptPostList;
        /// <summary>
        /// Loaded by BindPostView, so IsLock and CheckStatus describe the topic only after the
        /// first bind; before that they test the enum's default value of zero.
        /// </summary>
        private BbsPostStatus Status;
        private string skinFilename = "ClubForumThreads.ascx";
        private TextBox txtContent;
        private TextBox txtTitle;

        public ClubForumThreads()
        {
            if (base.SkinFilename == null)
            {
                base.SkinFilename = this.skinFilename;
            }
            this.clubInfo = base.blogContext.ClubInfo;
        }

        protected override void InitializeSkin(Control skin)
        {
            // Without View permission the visitor is sent to the club message page;
            // Response.Redirect with one argument also ends the response, and the else branch
            // keeps the control setup from running.
            if (!this.ClubPermission.View)
            {
                string url = Globals.GetSiteUrls().ClubMessage(this.clubInfo.ClubID, ClubMessageType.CanNotViewClub);
                base.blogContext.Context.Response.Redirect(url);
            }
            else
            {
                this.PostID = base.blogContext.PostID;
                this.ForumID = base.blogContext.ForumID;
                this.rptPostList = skin.FindControl("rptPostList") as Repeater;
                this.postPager = skin.FindControl("postPager") as AspNetPager;
                this.postPager2 = skin.FindControl("postPager2") as AspNetPager;
                this.clubFourmNav = skin.FindControl("clubFourmNav") as Literal;
                this.divReply = skin.FindControl("divReply") as HtmlGenericControl;
                this.LnkNewTopic = skin.FindControl("LnkNewTopic") as HyperLink;
                // The new-topic link is optional in the skin; its club and forum come from the
                // blog context.
                if (this.LnkNewTopic != null)
                {
                    this.LnkNewTopic.NavigateUrl = Globals.GetSiteUrls().ClubForumAddPost(base.blogContext.ClubID, base.blogContext.ForumID);
                }
                // Anonymous visitors lose the reply box, and the reply controls are never looked
                // up, so the submit handler is wired only for signed-in users.
                if (!base.blogContext.Context.User.Identity.IsAuthenticated)
                {
                    this.divReply.Visible = false;
                }
                else
                {
                    this.txtTitle = skin.FindControl("txtTitle") as TextBox;
                    this.txtContent = skin.FindControl("txtContent") as TextBox;
                    this.btnSumbit = skin.FindControl("btnSumbit") as Button;
                    if (this.btnSumbit != null)
                    {
                        this.btnSumbit.Click += new EventHandler(this.btnSumbit_Click);
                    }
                }
                if (this.postPager != null)
                {
                    // Pager links are generated from this URL pattern, built from the club, forum
                    // and post IDs; BindPostView rebuilds the same pattern on every bind.
                    this.postPager.Pattern = Globals.GetSiteUrls().ClubForumThreads(this.clubInfo.ClubID, base.blogContext.ForumID, base.blogContext.PostID, -9999);
                    this.postPager.PageChanged += new EventHandler(this.postPager_PageChanged);
                }
                // The second pager copies the first one's pattern and names it in CloneFrom, so
                // both pagers page the same way.
                this.postPager2.Pattern = this.postPager.Pattern;
                this.postPager2.CloneFrom = this.postPager.ID;
                if (this.rptPostList != null)
                {
                    // Row handlers are attached before the first DataBind so that rows created
                    // during that bind get filled in. The breadcrumb is only built when the skin
                    // has the post list.
                    this.rptPostList.ItemCreated += new RepeaterItemEventHandler(this.rptPostList_ItemCreated);
                    this.rptPostList.ItemCommand += new RepeaterCommandEventHandler(this.rptPostList_ItemCommand);
                    this.BindPostView();
                    this.BindForumNav();
                }
            }
        }

        /// <summary>
        /// Rebinds from the pager's CurrentPageIndex, so the list follows the page the visitor
        /// chose.
        /// </summary>
        private void postPager_PageChanged(object sender, EventArgs e)
        {
            this.BindPostView();
        }

        /// <summary>
        /// Adds a reply to the current topic for the signed-in user and reloads the thread. An
        /// empty user name, or a topic with the Lock flag set, makes the click do nothing.
        /// </summary>
        private void btnSumbit_Click(object sender, EventArgs e)
        {
            if ((this.txtTitle != null) || (this.txtContent != null))
            {
                string name = base.blogContext.Context.User.Identity.Name;
                if (!(name == string.Empty))
                {
                    Topic topic = BbsPosts.Bbs_GetTopic(this.PostID);
                    if ((topic.PostStatus & BbsPostStatus.Lock) <= 0)
                    {
                        PostItem reply = new PostItem();
                        reply.Account = name;
                        // Row binding writes Content into the page as stored, so the formatting
                        // applied here is what readers later see.
                        reply.Content = Utils.ReplaceXYImg(Formatter.SafeFormatWithUrl(this.txtContent.Text));
                        reply.Title = this.txtTitle.Text;
                        reply.TopicID = this.PostID;
                        // PublishDate uses the server's local clock.
                        reply.PublishDate = DateTime.Now;
                        BbsPosts.Bbs_AddReply(reply);
                        // Redirecting after the add makes the browser load the thread with a fresh
                        // request instead of staying on the posted-back form. The URL carries no
                        // page number.
                        base.blogContext.Context.Response.Redirect(Globals.GetSiteUrls().ClubForumThreads(this.clubInfo.ClubID, base.blogContext.ForumID, this.PostID));
                    }
                }
            }
        }

        /// <summary>
        /// Sets the master page's title and meta tags from the topic and writes the breadcrumb into
        /// clubFourmNav. Nothing happens when the skin lacks that literal.
        /// </summary>
        private void BindForumNav()
        {
            if (this.clubFourmNav != null)
            {
                SiteUrls urls = Globals.GetSiteUrls();
                List<ClubForum> forums = this.clubInfo.Forums;
                Topic topic = BbsPosts.Bbs_GetTopic(base.blogContext.PostID);
                // Page metadata is only touched when both a master page and the topic exist, and
                // each of the three master controls is optional.
                if ((this.Page.Master != null) && (topic != null))
                {
                    Literal pageTitle = this.Page.Master.FindControl("PageTitle") as Literal;
                    if (pageTitle != null)
                    {
                        pageTitle.Text = topic.Subject;
                    }
                    HtmlGenericControl metaKey = this.Page.Master.FindControl("metaKey") as HtmlGenericControl;
                    if (metaKey != null)
                    {
                        // Keywords are the topic's tags joined by Utils.TagsToString, then a space
                        // and the subject.
                        metaKey.Attributes.Add("content", Utils.TagsToString(topic.Tags) + " " + topic.Subject);
                    }
                    HtmlGenericControl metaDesc = this.Page.Master.FindControl("metaDesc") as HtmlGenericControl;
                    if (metaDesc != null)
                    {
                        // The description is the topic content shortened by Utils.FormatLength
                        // with a limit of 300, then passed through Formatter.FilterHtml.
                        metaDesc.Attributes.Add("content", Formatter.FilterHtml(Utils.FormatLength(topic.Content, 300)));
                    }
                }
                // The breadcrumb is an ordered list with separator items between entries: club
                // home, forum home, the forum's name when GetClubForum finds it, and finally the
                // topic subject or a fixed fallback label.
                StringBuilder builder = new StringBuilder();
                builder.Append("<ol class=\"progressIndicator\">");
                builder.AppendFormat("<li class=\"completed\"><a href=\"{0}\" title=\"{1}\">{1}</a></li> ", urls.ClubHome(this.clubInfo.ClubID), "博客圈首页");
                builder.Append("<li class=\"listSeparator\">»</li>");
                builder.AppendFormat("<li class=\"completed\"><a href=\"{0}\" title=\"{1}\">{1}</a></li> ", urls.ClubShowForum(this.clubInfo.ClubID), "论坛首页");
                builder.Append("<li class=\"listSeparator\">»</li>");
                ClubForum forum = this.clubInfo.GetClubForum(base.blogContext.ForumID);
                if (forum != null)
                {
                    builder.AppendFormat("<li class=\"completed\"><a href=\"{0}\" title=\"{1}\">{1}</a></li> ", urls.ClubShowForum(this.clubInfo.ClubID, base.blogContext.ForumID), forum.Name);
                }
                // This separator is written even when the forum is not found, which leaves two
                // separators side by side.
                builder.Append("<li class=\"listSeparator\">»</li>");
                if (topic != null)
                {
                    builder.AppendFormat("<li class=\"completed\"><a name=\"nav\">{0}</a></li>", topic.Subject);
                }
                else
                {
                    builder.Append("<li class=\"completed\"><a name=\"nav\">查看主题</a></li>");
                }
                builder.Append("</ol>");
                this.clubFourmNav.Text = builder.ToString();
            }
        }

        /// <summary>
        /// Fetches the current page of posts for the topic and binds them. It is called from
        /// InitializeSkin, on page change and after every repeater command.
        /// </summary>
        private void BindPostView()
        {
            this.postPager.Pattern = Globals.GetSiteUrls().ClubForumThreads(this.clubInfo.ClubID, base.blogContext.ForumID, base.blogContext.PostID, -9999);
            // The query carries the topic ID, the first pager's page index and its page size. Its
            // TotalRecords is read only after the fetch.
            ForumThreadQuery searchCondition = new ForumThreadQuery(this.PostID, this.postPager.CurrentPageIndex, this.postPager.PageSize);
            this.Status = BbsPosts.GetPostStatus(this.PostID);
            List<PostItem> list = BbsPosts.Bbs_GetPostViewPaged(searchCondition);
            // The chained assignment gives both pagers the same record count, so they page in
            // step.
            this.postPager2.RecordCount = this.postPager.RecordCount = searchCondition.TotalRecords;
            this.rptPostList.DataSource = list;
            this.rptPostList.DataBind();
            // A locked topic hides the reply box even for signed-in users.
            if (this.IsLock)
            {
                this.divReply.Visible = false;
            }
            this.isBind = true;
        }

        /// <summary>
        /// True only when every bit of status is already set in Status. If Status holds Lock plus
        /// another flag, CheckStatus(Lock) is true. If Status is zero, any non-zero flag returns
        /// false, and passing zero always returns true.
        /// </summary>
        public bool CheckStatus(BbsPostStatus status)
        {
            return (this.Status == (this.Status | status));
        }

        public bool IsLock
        {
            get
            {
                return this.CheckStatus(BbsPostStatus.Lock);
            }
        }

        /// <summary>
        /// Handles row commands posted back from the list. Only the delete command, with both
        /// Administer and Delete permission, removes anything; CommandArgument holds the post ID
        /// written by rptPostList_ItemCreated.
        /// </summary>
        private void rptPostList_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            string commandName = e.CommandName;
            if ((commandName == "delete") && this.ClubPermission.Administer && this.ClubPermission.Delete)
            {
                // Convert.ToInt32 throws a FormatException if the argument is not a number.
                int postId = Convert.ToInt32(e.CommandArgument);
                BbsPosts.Bbs_DelReply(postId);
            }
            // The list is rebound after any command, so a deleted reply disappears from the
            // current page.
            this.BindPostView();
        }

        /// <summary>
        /// Fills one post row with its text, author details, floor label and action links.
        /// </summary>
        private void rptPostList_ItemCreated(object sender, RepeaterItemEventArgs e)
        {
            if ((e.Item.ItemType == ListItemType.Item) || (e.Item.ItemType == ListItemType.AlternatingItem))
            {
                PostItem dataItem = e.Item.DataItem as PostItem;
                // DataItem is only set while rows are built by DataBind. Rows recreated from view
                // state on postback have none and are skipped.
                if (dataItem != null)
                {
                    Literal subject = e.Item.FindControl("Subject") as Literal;
                    Literal content = e.Item.FindControl("Content") as Literal;
                    // Title and nickname are HTML-encoded, while Content is written as stored.
                    subject.Text = System.Web.HttpUtility.HtmlEncode(dataItem.Title);
                    content.Text = dataItem.Content;
                    SiteUrls urls = Globals.GetSiteUrls();
                    Literal nickName = e.Item.FindControl("lblNickName") as Literal;
                    nickName.Text = System.Web.HttpUtility.HtmlEncode(dataItem.NickName);
                    Literal postDate = e.Item.FindControl("LblPostDate") as Literal;
                    postDate.Text = dataItem.PublishDate.ToString("yy-MM-dd HH:mm");
                    Literal postCount = e.Item.FindControl("PostCount") as Literal;
                    postCount.Text = dataItem.PostCount.ToString();
                    Literal replyCount = e.Item.FindControl("ReplyCount") as Literal;
                    replyCount.Text = dataItem.ReplyCount.ToString();
                    Literal exp = e.Item.FindControl("Exp") as Literal;
                    exp.Text = dataItem.Exp.ToString();
                    Literal floorInfo = e.Item.FindControl("FloorInfo") as Literal;
                    Image genderImage = e.Item.FindControl("imgGender") as Image;
                    if (genderImage != null)
                    {
                        // Only Female and Male get a tooltip; any other gender shows the image
                        // with no tooltip.
                        genderImage.ImageUrl = this.GetGenderPic(dataItem.Gender);
                        if (dataItem.Gender == Gender.Female)
                        {
                            genderImage.ToolTip = "我是美眉";
                        }
                        if (dataItem.Gender == Gender.Male)
                        {
                            genderImage.ToolTip = "我是帅哥";
                        }
                    }
                    // The floor number adds the row index to the count of rows on earlier pages,
                    // plus one after the first page. With PageSize 10, row 3 on page 1 shows floor
                    // 3, and row 0 on page 2 shows floor 11.
                    int pageStart = (this.postPager.CurrentPageIndex - 1) * this.postPager.PageSize;
                    int floor = pageStart + e.Item.ItemIndex;
                    if (this.postPager.CurrentPageIndex > 1)
                    {
                        floor++;
                    }
                    // Rows that are not replies get the fixed opening-post label instead of a
                    // number.
                    if (dataItem.IsReply)
                    {
                        floorInfo.Text = string.Format("【{0}楼】", floor);
                    }
                    else
                    {
                        floorInfo.Text = "【楼主】";
                    }
                    Image avatar = e.Item.FindControl("AvatarImage") as Image;
                    // An empty avatar name falls back to the default image under the application
                    // path. Otherwise the path is the album URL, then the account, then the Avatar
                    // folder.
                    if (dataItem.AvatarImage == string.Empty)
                    {
                        avatar.ImageUrl = string.Format("{0}/images/AvatarImage.gif", Globals.ApplicationPath);
                    }
                    else
                    {
                        avatar.ImageUrl = string.Format("{0}/{1}/Avatar/{2}", Config.GetConfig().BlogAlbumUrl, dataItem.Account, dataItem.AvatarImage);
                    }
                    Image rankImage = e.Item.FindControl("RankImage") as Image;
                    // A null or empty rank image falls back to 1.gif in the club skin's rank
                    // folder.
                    if (string.IsNullOrEmpty(dataItem.RankImage))
                    {
                        rankImage.ImageUrl = string.Format("{0}/images/rank/1.gif", Globals.GetClubSkinPath());
                    }
                    else
                    {
                        rankImage.ImageUrl = string.Format("{0}/images/rank/{1}", Globals.GetClubSkinPath(), dataItem.RankImage);
                    }
                    HyperLink userBlog = e.Item.FindControl("LnkUserBlog") as HyperLink;
                    // DefaultDomain is used as a format string, with the account filling its {0}
                    // slot.
                    userBlog.NavigateUrl = string.Format(Config.GetConfig().DefaultDomain, dataItem.Account);
                    userBlog.Target = "_Blank";
                    Literal rankName = e.Item.FindControl("RankName") as Literal;
                    rankName.Text = dataItem.RankName;
                    Literal regDate = e.Item.FindControl("RegDate") as Literal;
                    regDate.Text = dataItem.Created.ToString("yyyy年MM月dd日");
                    // The signature block, a divider image above the text, is only written for a
                    // non-empty signature; otherwise the literal keeps its skin content.
                    if (dataItem.Signature != string.Empty)
                    {
                        Literal signature = e.Item.FindControl("Signature") as Literal;
                        string sigLine = string.Format("<img src=\"{0}/images/sigline.gif\" />", Globals.GetClubSkinPath());
                        signature.Text = string.Format("{0}<br>{1}", sigLine, dataItem.Signature);
                    }
                    HyperLink replyPost = e.Item.FindControl("LnkReplyPost") as HyperLink;
                    replyPost.NavigateUrl = urls.ClubForumReply(this.clubInfo.ClubID, this.ForumID, this.PostID);
                    HyperLink quoteReply = e.Item.FindControl("LnkQuoteReply") as HyperLink;
                    // The quote link adds this row's post ID to the same reply URL.
                    quoteReply.NavigateUrl = urls.ClubForumReply(this.clubInfo.ClubID, this.ForumID, this.PostID, dataItem.ID);
                    HyperLink delReply = e.Item.FindControl("LnkDelReply") as HyperLink;
                    // A locked topic hides both reply links on every row.
                    if (this.IsLock)
                    {
                        replyPost.Visible = false;
                        quoteReply.Visible = false;
                    }
                    LinkButton button = e.Item.FindControl("lbtnDeleteReply") as LinkButton;
                    // The command name and post ID set here are what rptPostList_ItemCommand
                    // matches and parses.
                    button.CommandName = "delete";
                    button.CommandArgument = dataItem.ID.ToString();
                    // The delete button shows only on reply rows, and only for users holding both
                    // Administer and Delete permission. ItemCommand checks the same permissions
                    // again on the server.
                    if (!dataItem.IsReply)
                    {
                        button.Visible = false;
                    }
                    if (!this.ClubPermission.Administer || !this.ClubPermission.Delete)
                    {
                        button.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Maps Male and Female to their icons in the club skin; any other value gets the neutral
        /// icon.
        /// </summary>
        private string GetGenderPic(Gender gender)
        {
            if (gender == Gender.Male)
            {
                return string.Format("{0}/images/i_male.gif", Globals.GetClubSkinPath());
            }
            if (gender == Gender.Female)
            {
                return string.Format("{0}/images/i_female.gif", Globals.GetClubSkinPath());
            }
            return string.Format("{0}/images/i_none.gif", Globals.GetClubSkinPath());
        }
    }
}
