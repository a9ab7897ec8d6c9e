/*
 * Renders one blog post with its paged comments, rating breakdown, tags and trackback details, and
 * handles comment posting and comment deletion. When the skin loads, InitializeSkin fetches the
 * post together with the current page of comments, hides the control if nothing came back or the
 * post belongs to another blog, and then fills the page description, the post, the comment list
 * and the comment form, in that order. The fetched entry is shared by all of these steps.
 * Submitting a comment and deleting one both redirect back to the post view, so the page is
 * rebuilt from fresh data.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Spaces.Blog;
using Wellalix.WebUI;
namespace Spaces.Controls
{
    public class ViewTopic : SkinnedWebControl
    {
        /// <summary>
        /// Skin used when no SkinFilename was set before construction.
        /// </summary>
        string skinFilename = "ViewPost.ascx";
        private const string linktag = "<a title=\"permalink: {0}\" href=\"{1}\">#</a>";
        private const string anchortag = "<a name=\"{0}\"></a>";
        /// <summary>
        /// Permalink anchor: {0} is the comment ID shown in the title, {1} the URL and {2} the link
        /// text.
        /// </summary>
        private const string _link = "<a title=\"permalink: {0}\" href=\"{1}\">{2}</a>";
        string strFavoriteLink = "";
        string strEditLink = "";
        HyperLink TitleUrl;
        Literal Posted;
        Literal Body;
        Literal PostDescription;
        Literal PingBack, TrackBack;
        UserConfig UserConfig;
        BlogTopic entry;
        bool IsAdministrator;
        TextBox tbTitle, tbName, tbUrl, tbComment;
        CheckBox chkRemember;
        Button btnSubmit;
        HtmlGenericControl divComment;
        AspNetPager CommentPager;
        Repeater CommentList;
        PlaceHolder phTags;
        Literal TrackbackURL;
        HtmlGenericControl divTrackback;
        HtmlGenericControl curRank;
        private TextBox tbVC, tbPassword;
        Repeater rptRankInfo;
        HtmlGenericControl errMsg;
        /// <summary>
        /// Reads the blog's settings from the shared context and marks the viewer as administrator
        /// only when the signed-in name equals the blog's account name exactly.
        /// </summary>
        public ViewTopic()
        {
            if (SkinFilename == null)
            {
                SkinFilename = skinFilename;
            }
            UserConfig = blogContext.UserConfig;
            IsAdministrator = blogContext.Context.User.Identity.Name == UserConfig.Account;
        }

        /// <summary>
        /// Runs once the skin control tree exists; every later step relies on entry and UserConfig
        /// set here or in the constructor.
        /// </summary>
        protected override void InitializeSkin(Control skin)
        {
            CommentPager = (AspNetPager)skin.FindControl("CommentPager");
            divComment = skin.FindControl("divComment") as HtmlGenericControl;
            if (CommentPager != null)
            {
                CommentPager.PageChanged += new EventHandler(CommentPager_PageChanged);
                // Page size comes from the blog's comment count setting, so the first fetch below
                // already returns only one page of comments.
                CommentPager.PageSize = UserConfig.ShowCommentCount;
                {
                    // Loads the post plus the comments for the pager's current page in one call;
                    // the total comment count comes back through recordCount so the pager can work
                    // out its page links.
                    PagedFeedBack pb = new PagedFeedBack(blogContext.PostID, CommentPager.CurrentPageIndex, CommentPager.PageSize);
                    int recordCount;
                    entry = Blogs.GetBlogTopic(pb, out recordCount);
                    CommentPager.RecordCount = recordCount;
                }
            }
            // entry is only loaded when the skin has a CommentPager, so a skin without one always
            // leaves the control hidden.
            if (entry == null || entry.Topic == null || UserConfig == null)
            {
                this.Visible = false;
                return;
            }
            // A post ID from another blog is not shown under this blog's address.
            if (entry.Topic.BlogID != UserConfig.BlogID)
            {
                this.Visible = false;
                return;
            }
            // Looked up before the other steps because SetMsg writes into it during a comment
            // submit.
            errMsg = skin.FindControl("errMsg") as HtmlGenericControl;
            this.InitPageDesc();
            this.InitPostSkin(skin);
            this.InitCommentSkin(skin);
            this.InitPostCommentSkin(skin);
        }
        private void InitPageDesc()
        {
            // Title, keywords and description only apply when the page uses the site's
            // MasterPageBase master.
            MasterPageBase master = this.Page.Master as MasterPageBase;
            if (master == null || entry == null)
                return;
            // Example: a post titled "Hello" on a blog titled "Notes" gives the title
            // "Hello-Notes", each part stripped of HTML and limited to 50 characters.
            master.PageTitle = Formatter.StripHTML(entry.Topic.Title, 50) + "-" + Formatter.StripHTML(UserConfig.Title, 50);
            master.PageKeywords = Utils.TagsToString(entry.Topic.Tags);
            master.PageDescription = Formatter.StripHTML(entry.Topic.Title, 200);

        }
        /// <summary>
        /// Rebinds the list for the newly chosen page; BindComments refetches the data itself when
        /// the page is beyond the first.
        /// </summary>
        void CommentPager_PageChanged(object sender, EventArgs e)
        {
            BindComments();
        }
        void InitCommentSkin(Control skin)
        {
            CommentList = skin.FindControl("CommentList") as Repeater;
            if (CommentList != null)
            {
                // Handlers are attached before any binding so every created row is filled and
                // delete commands are caught on postback.
                CommentList.ItemCreated += new RepeaterItemEventHandler(this.CommentsCreated);
                CommentList.ItemCommand += new RepeaterCommandEventHandler(CommentList_ItemCommand);
            }
            // With no comments the list is hidden and no binding happens.
            if (entry == null || entry.NumComments < 1)
            {
                CommentList.Visible = false;
                return;
            }
            if (divComment != null)
            {
                // Comments already posted stay hidden when the post no longer accepts comments.
                if (!entry.Topic.EnableComment)
                {
                    divComment.Visible = false;
                }
            }

            this.BindComments();
        }

        /// <summary>
        /// ItemCreated also fires when rows are rebuilt on postback, when DataItem is null, so rows
        /// are filled only while they are being bound to data.
        /// </summary>
        protected void CommentsCreated(object sender, RepeaterItemEventArgs e)
        {
            if ((e.Item.ItemType == ListItemType.Item) || (e.Item.ItemType == ListItemType.AlternatingItem))
            {
                BlogComment item = (BlogComment)e.Item.DataItem;
                if (item != null)
                {
                    Literal lt = e.Item.FindControl("Title") as Literal;
                    if (lt != null)
                    {
                        // Numbers comments downward across pages. Example: 25 comments, page size
                        // 10, page 2, first row (index 0) gives 25 - (10*1 + 0) = 15.
                        lt.Text = string.Format("  <a name=\"Post\">" + Globals.Text["Topic_Upstaris"] + "</a>", CommentPager.RecordCount - (CommentPager.PageSize * (CommentPager.CurrentPageIndex - 1) + +e.Item.ItemIndex));

                        if (item.PostType == PostType.TrackBack)
                            lt.Text += "【TrackBack】 ";
                        // Appends the comment's permalink, pointing at the post view with the
                        // comment ID as the fragment, with script stripped from the title.
                        lt.Text += string.Format(_link, item.ID,
                                       Globals.GetSiteUrls().BlogView(UserConfig.Account, item.ParentID) + "#" + item.ID,
                                       Formatter.FilterScript(item.Title));
                    }
                    HyperLink name = e.Item.FindControl("NameLink") as HyperLink;
                    if (name != null)
                    {
                        // The author name links to the author's URL only when one was given, after
                        // passing it through Utils.CheckForUrl.
                        if (item.HasTitleUrl)
                            name.NavigateUrl = Utils.CheckForUrl(item.TitleUrl);
                        if (item.PostType == PostType.Comment)
                        {
                            name.Text = HttpUtility.HtmlEncode(item.Author);
                        }
                        else if (item.PostType == PostType.TrackBack)
                        {
                            name.Text = HttpUtility.HtmlEncode(item.Author);
                        }
                    }

                    Literal date = e.Item.FindControl("PostDate") as Literal;
                    if (date != null)
                    {
                        date.Text = Formatter.FormatDateTime(item.DateAdded);
                    }
                    Literal text = (Literal)e.Item.FindControl("PostText");
                    if (text != null)
                    {
                        // Content is written as stored; comments are formatted when they are saved
                        // in btnSubmit_Click.
                        text.Text = item.Content;
                        if (item.PostType == PostType.TrackBack)
                        {
                            // A line break separates the attribution only when the content is
                            // longer than five characters.
                            if (text.Text.Length > 5)
                                text.Text += "<br>";
                            // Appends an attribution naming the encoded author and a link to the
                            // source URL; the URL is attribute-encoded because it is used both as
                            // href and link text.
                            text.Text += string.Format(Globals.Text["Topic_Used"], HttpUtility.HtmlEncode(item.Author), string.Format("<a href='{0}'>{0}</a>", HttpUtility.HtmlAttributeEncode(Utils.CheckForUrl(item.TitleUrl))));
                        }
                        if (item.PostType == PostType.PrivateMessageReply)
                        {
                            // Replies of this type show only the waiting-for-checking text, never
                            // their content.
                            text.Text = Globals.Text["WaitForChecking"];
                        }
                    }
                    // Only the blog owner gets a delete button for each comment.
                    if (this.IsAdministrator)
                    {
                        LinkButton _editLink = (LinkButton)e.Item.FindControl("EditLink");
                        if (_editLink != null)
                        {
                            // The edit link is turned into a delete button whose command name
                            // matches the check in CommentList_ItemCommand and whose argument
                            // carries the comment ID.
                            _editLink.CommandName = "remove";
                            _editLink.Text = Globals.Text["Topic_DeleteReply"];
                            _editLink.Attributes.Add("onclick", "return confirm(\"" + Globals.Text["Topic_DeleteConfirm"] + "\");");
                            _editLink.Visible = true;
                            _editLink.CommandArgument = item.ID.ToString();
                        }
                    }

                }
            }
        }
        /// <summary>
        /// Deletes the comment with the ID from the button and redirects to the post view, which
        /// ends the request and reloads the list without the deleted comment.
        /// </summary>
        protected void CommentList_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "remove")
            {
                int postid = Convert.ToInt32(e.CommandArgument);
                Blogs.DelPost(postid);
                blogContext.Context.Response.Redirect(Globals.GetSiteUrls().BlogView(UserConfig.Account, SpacesContext.Current.PostID));
            }
        }

        /// <summary>
        /// Binds the current page of comments; any exception is caught and ignored, leaving the
        /// list as it was.
        /// </summary>
        protected void BindComments()
        {
            try
            {
                string vStr = blogContext.Context.Request.QueryString["Pending"];
                // Page 1 reuses the entry loaded in InitializeSkin; later pages are fetched again
                // with the pager's current index.
                if (CommentPager.CurrentPageIndex > 1)
                {
                    PagedFeedBack pb = new PagedFeedBack(blogContext.PostID, CommentPager.CurrentPageIndex, CommentPager.PageSize);
                    int recordCount;
                    entry = Blogs.GetBlogTopic(pb, out recordCount);
                    CommentPager.RecordCount = recordCount;
                }
                // Builds the URL pattern the pager uses for its page links, pointing at the
                // comments anchor of this post.
                CommentPager.Pattern = Globals.GetSiteUrls().BlogView2(blogContext.Account, entry.Topic.ID, -9999) + "#comments";
                if (entry == null)
                    return;
                CommentList.DataSource = entry.Comments;
                CommentList.DataBind();
                // A page that binds no rows hides the list.
                if (CommentList.Items.Count == 0)
                    CommentList.Visible = false;
            }
            catch { }
        }

        /// <summary>
        /// Finds the post's controls in the skin, then fills them through BindPost; InitializeSkin
        /// has already made sure entry is not null.
        /// </summary>
        void InitPostSkin(Control skin)
        {
            curRank = skin.FindControl("curRank") as HtmlGenericControl;
            TitleUrl = (HyperLink)skin.FindControl("TitleUrl");
            Posted = (Literal)skin.FindControl("Posted");
            Body = (Literal)skin.FindControl("Body");
            PostDescription = (Literal)skin.FindControl("PostDescription");
            PingBack = (Literal)skin.FindControl("PingBack");
            TrackBack = (Literal)skin.FindControl("TrackBack");
            TrackbackURL = skin.FindControl("TrackbackURL") as Literal;
            tbVC = skin.FindControl("tbVC") as TextBox;
            tbPassword = skin.FindControl("tbPassword") as TextBox;
            phTags = skin.FindControl("phTags") as PlaceHolder;
            divTrackback = skin.FindControl("divTrackback") as HtmlGenericControl;
            this.rptRankInfo = skin.FindControl("rptRankInfo") as Repeater;
            HyperLink hlTotalRank = skin.FindControl("RankDetail") as HyperLink;
            // The ratings link appears only when the post has received points.
            if (hlTotalRank != null && entry.TotalPoint > 0)
            {
                hlTotalRank.NavigateUrl = Globals.GetSiteUrls().RankDetail(blogContext.Account, blogContext.PostID);
                hlTotalRank.Text = string.Format(Globals.Text["ViewPost_Ratings"], entry.TotalPoint);
            }
            BindPost();
        }
        /// <summary>
        /// Returns exactly five entries ordered from rank 5 down to 1. For each rank the first
        /// matching entry is kept, so duplicates are dropped, and a missing rank gets a zero-count
        /// entry. Example: input ranks {3, 5} gives 5 (input), 4 (0 people), 3 (input), 2 (0), 1
        /// (0). Ranks outside 1 to 5 are ignored.
        /// </summary>
        private List<RankInfo> initRanks(List<RankInfo> infos)
        {
            List<RankInfo> infosNew = new List<RankInfo>();
            for (int i = 5; i > 0; i--)
            {
                bool hasrank = false;
                foreach (RankInfo info in infos)
                {
                    if (info.Rank == i)
                    {
                        hasrank = true;
                        infosNew.Add(info);
                        break;
                    }
                    else
                    {
                        hasrank = false;
                    }
                }
                if (!hasrank)
                {
                    infosNew.Add(new RankInfo(i, 0));
                }
            }
            return infosNew;
        }
        /// <summary>
        /// Fills the title, body, rating bars, views and comment count, trackback data and tags; if
        /// entry is null, the control's children are replaced with a not-found message.
        /// </summary>
        protected void BindPost()
        {
            if (entry != null)
            {
                string strEditLink = string.Format(" <a href='{1}/Admin/editPost.aspx?postid={0}'>{2}</a>", entry.Topic.ID, Globals.ApplicationPath, Globals.Text["Blog_EditLink"]);
                // The trackback section is hidden when trackbacks are disabled for the whole site.
                if (divTrackback != null&&Globals.GetSiteSettings().DisabledTrackBack)
                    divTrackback.Visible = false;
                string blogUrl = string.Format("http://{0}/", blogContext.Domain);
                TitleUrl.Text = blogContext.Context.Server.HtmlEncode(entry.Topic.Title);
                TitleUrl.NavigateUrl = entry.Topic.TitleUrl;

                string widht;
                // The current-rating bar's width comes from Utils.RankToWidth of the post's best
                // rank; the old style is removed first so only one style attribute remains.
                if (curRank != null)
                {
                    widht = string.Format("width:{0}px", Utils.RankToWidth(entry.BestMaxOfRank));
                    curRank.Attributes.Remove("style");
                    curRank.Attributes.Add("style", widht);
                }
                // A hidden post shows only the hidden notice, and the return skips the ratings,
                // description, trackback and tags below.
                if (entry.Topic.Hiding)
                {
                    Body.Text = Globals.Text["Topic_HideTopic"];
                    if (divComment != null)
                    {
                        divComment.Visible = false;
                    }
                    return;
                }
                if (entry.Topic.PostType == PostType.Draft)
                {
                    // A draft shows its body only when the query string has a Verify key, whatever
                    // its value; otherwise the waiting-for-checking text is shown.
                    if (blogContext.Context.Request.QueryString["Verify"] == null)
                    {
                        Body.Text = Globals.Text["WaitForChecking"];
                    }
                    else
                    {
                        Body.Text = Formatter.FilterScript(entry.Topic.Text);
                    }
                }
                else
                {
                    Body.Text = Formatter.FilterScript(entry.Topic.Text);
                }
                if (rptRankInfo!=null)
                {
                    // The handler is attached before DataBind so each rank row gets its width and
                    // count while it is created.
                    this.rptRankInfo.ItemCreated += new RepeaterItemEventHandler(rptRankInfo_ItemCreated);
                    this.rptRankInfo.DataSource = initRanks(entry.Ranks);
                    this.rptRankInfo.DataBind();                    
                }
                Posted.Text = string.Format(Globals.Text["viewPost_PostedBy"], Formatter.FormatDateTime(entry.Topic.DateAdded));
                string Views = string.Format(Globals.Text["Blog_Views"], entry.Topic.ViewCount);
                // The comment link points at the FeedBack anchor of the post's own link and shows
                // the combined feedback count.
                string comments = string.Format("<a href=\"{0}#FeedBack\" Title = \"comments, pingbacks, trackbacks\">{1}</a> ", entry.Topic.Link, string.Format(Globals.Text["Blog_Comments"], entry.Topic.FeedBackCount));
                PostDescription.Text = string.Format("{0} {1}", Views, comments);
                // The edit link is added only for the blog owner and only when the post is in this
                // blog.
                if (IsAdministrator && UserConfig.BlogID == entry.Topic.BlogID)
                {
                    PostDescription.Text += strEditLink;
                }
                PingBack.Text = TrackHelpers.PingPackTag;
                TrackBack.Text = TrackHelpers.TrackBackTag(entry.Topic, UserConfig.Account);
                if (TrackbackURL != null)
                {
                    string s = Globals.FullyQualifiedUrl;
                    // When the request did not arrive on the blog owner's own domain, the account
                    // name is added to the trackback path.
                    if (SpacesContext.Current.UserByDomain != UserConfig.Account)
                        TrackbackURL.Text = string.Format("{0}{1}/Trackback.aspx?postID={2}", s, UserConfig.Account, entry.Topic.ID);
                    else
                        TrackbackURL.Text = string.Format("{0}Trackback.aspx?postID={1}", s, entry.Topic.ID);
                }
                if (entry.Topic.Tags.Count > 0 && phTags != null)
                {
                    phTags.Controls.Add(new LiteralControl(Globals.Text["Topic_Tags"]));
                    foreach (string tag in entry.Topic.Tags)
                    {
                        HyperLink lnk = new HyperLink();
                        lnk.Text = tag;
                        // The tag page URL uses the tag with surrounding spaces trimmed, while the
                        // link text keeps the tag as stored; each link is followed by a space.
                        lnk.NavigateUrl = Globals.GetSiteUrls().TagPage(UserConfig.Account, tag.TrimStart(' ').TrimEnd(' '));
                        phTags.Controls.Add(lnk);
                        phTags.Controls.Add(new LiteralControl(" "));
                    }
                }

            }
            else
            {
                this.Controls.Clear();
                this.Controls.Add(new LiteralControl(string.Format("<p><strong>{0}</strong></p>", Globals.Text["Topic_NotFond"])));
            }
        }

        /// <summary>
        /// Sets each rating bar's width from its rank, a title such as "4Star", and the number of
        /// people who gave that rank.
        /// </summary>
        private void rptRankInfo_ItemCreated(object sender, RepeaterItemEventArgs e)
        {
            if ((e.Item.ItemType == ListItemType.Item) || (e.Item.ItemType == ListItemType.AlternatingItem))
            {
                HtmlGenericControl divRank = e.Item.FindControl("divRank") as HtmlGenericControl;
                Literal ltlNumOfPeople = e.Item.FindControl("ltlNumOfPeople") as Literal;
                if (divRank != null && ltlNumOfPeople != null)
                {
                    RankInfo info = (RankInfo)e.Item.DataItem;
                    string widht = string.Format("width:{0}px", Utils.RankToWidth(info.Rank));
                    divRank.Attributes.Add("style", widht);
                    divRank.Attributes.Add("title", info.Rank + "Star");
                    ltlNumOfPeople.Text = info.NumOfPeople.ToString();
                }
            }
        }

        /// <summary>
        /// Sets up the comment form; it is hidden along with the comment area when the post is
        /// hidden, does not allow comments, or the blog has comments disabled.
        /// </summary>
        void InitPostCommentSkin(Control skin)
        {
            HtmlGenericControl divCom = skin.FindControl("divCommentform") as HtmlGenericControl;
            if (entry.Topic.Hiding || !entry.Topic.EnableComment || UserConfig.DisabledComment)
            {
                if (divCom != null)
                {
                    divCom.Visible = false;
                }
                if (divComment != null)
                {
                    divComment.Visible = false;
                }
                return;
            }

            HtmlGenericControl _divVC = skin.FindControl("divVC") as HtmlGenericControl;
            if (_divVC != null)
            {
                // The verification code field is shown only when the site setting requires a code.
                if (!Globals.GetSiteSettings().EnableVerifyCode)
                {
                    _divVC.Visible = false;
                }
            }
            tbTitle = (TextBox)skin.FindControl("tbTitle");
            tbName = (TextBox)skin.FindControl("tbName");
            tbUrl = (TextBox)skin.FindControl("tbUrl");
            tbComment = (TextBox)skin.FindControl("tbComment");
            chkRemember = (CheckBox)skin.FindControl("chkRemember");

            btnSubmit = (Button)skin.FindControl("btnSubmit");
            if (btnSubmit != null)
            {
                btnSubmit.Click += new EventHandler(this.btnSubmit_Click);
                btnSubmit.Text = Globals.Text["viewPost_SubmitComments"];
            }

            // A signed-in user does not need the password field; name and URL are prefilled from
            // that user's settings, the URL formed by putting the user name into the site's
            // DefaultDomain format.
            string username = blogContext.Context.User.Identity.Name;
            if (username != string.Empty)
            {
                HtmlGenericControl divPw = skin.FindControl("divPassword") as HtmlGenericControl;
                divPw.Visible = false;
                UserConfig conf = Users.GetUserConfig(username);
                if (conf != null)
                {
                    tbName.Text = conf.NickName;
                    tbUrl.Text = string.Format(Config.GetConfig().DefaultDomain, username);
                }
            }
            if (entry != null)
            {
                // The reply title starts with the reply prefix text followed by the post title.
                tbTitle.Text = Globals.Text["Topic_Reply"] + entry.Topic.Title;
            }
            else
            {
                this.Visible = false;
            }
        }
        /// <summary>
        /// Shows the general error heading followed by msg, replacing any earlier message and any
        /// earlier style with a padding style.
        /// </summary>
        private void SetMsg(string msg)
        {
            msg = Globals.Text["Topic_ErrorMsg"] + "<br />" + msg;
            errMsg.Controls.Clear();
            errMsg.Attributes.Remove("style");
            errMsg.Attributes.Add("style", "padding: 4px;");
            errMsg.Controls.Add(new LiteralControl(msg));
        }
        /// <summary>
        /// Checks the verification code, optionally signs in an anonymous commenter by password,
        /// builds and saves the comment, then redirects.
        /// </summary>
        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            string vc = tbVC.Text;
            if (Globals.GetSiteSettings().EnableVerifyCode)
            {
                // The code is compared case-insensitively with the one stored in session; a
                // missing session value also fails.
                if (blogContext.Context.Session["Verify"] == null || vc.ToLower() != blogContext.Context.Session["Verify"].ToString().ToLower())
                {
                    SetMsg(Globals.Text["Verifiedcode"]);
                    return;
                }
                // The stored code is removed after one successful use, so each code is accepted
                // only once.
                blogContext.Context.Session.Remove("Verify");
            }
            string username = blogContext.Context.User.Identity.Name;
            bool ischecked = false;
            // An anonymous visitor who enters a password must match an account; a wrong password
            // stops here with the message already set by CheckUser. With an empty password the
            // comment is saved anonymously under the entered name.
            if (username == string.Empty)
            {
                string pw = tbPassword.Text;
                if (pw.Trim() != string.Empty)
                {
                    ischecked = CheckUser(tbName.Text, pw);
                    if (!ischecked)
                        return;
                    username = tbName.Text.ToLower();
                }
            }
            WeblogPost parent = entry.Topic;
            WeblogPost comment = new WeblogPost(PostType.Comment);
            // The author name is reduced to 18 characters and the URL to 255, both with HTML
            // stripped.
            comment.Author = Formatter.StripHTML(tbName.Text, 18);
            comment.TitleUrl = Formatter.StripHTML(Utils.CheckForUrl(tbUrl.Text), 255);
            // The text is formatted with URL handling first, then smilies and image markers are
            // replaced.
            comment.Text = Utils.ReplaceXYImg(Utils.ReplaceSmilies(Formatter.SafeFormatWithUrl(tbComment.Text)));
            comment.Title = Formatter.SafeFormatWithUrl(tbTitle.Text);
            comment.ParentID = parent.ID;
            comment.SourceName = SpacesContext.Current.UserIpAddress;
            comment.PostType = PostType.Comment;
            comment.DateAdded = System.DateTime.Now;
            comment.BlogID = entry.Topic.BlogID;

            // Only a visitor who signed in through the password field gets the author and URL
            // replaced from the account's settings; an already signed-in user keeps what is in the
            // form.
            if (ischecked && username != string.Empty)
            {
                UserConfig conf = Users.GetUserConfig(username);
                if (conf != null)
                {
                    comment.Author = conf.NickName;
                    comment.TitleUrl = string.Format(Config.GetConfig().DefaultDomain, conf.Account);
                }
            }
            Blogs.CreatePost(comment);
            // The redirect ends the request, so refreshing the page loads the post again rather
            // than sending the comment twice.
            blogContext.Context.Response.Redirect(Globals.GetSiteUrls().BlogView(UserConfig.Account, SpacesContext.Current.PostID));
        }
        /// <summary>
        /// Looks up the account by lowercase name and compares the formatted password
        /// case-insensitively with the stored one; on success it signs the user in with a
        /// persistent ticket and records the login IP and time.
        /// </summary>
        private bool CheckUser(string username, string password)
        {
            password = Utils.PasswordFormat(password).ToLower();
            User user = Users.GetUser(username.ToLower());
            if (user == null)
            {
                SetMsg(Globals.Text["UserError"]);
                return false;
            }
            if (user.Password.ToLower() != password)
            {
                SetMsg(Globals.Text["PasswordError"]);
                return false;
            }
            Users.SetTicket(user.Account, true);
            user.LastIP = blogContext.Context.Request.UserHostAddress;
            user.DateLastLogin = System.DateTime.Now;
            Users.UpdateUser(user);
            return true;
        }
    }
}
