/*
 * Builds the page that plays one video: its description, title, hit and reply counts, encoded URL,
 * a list of the owner's videos, a paged comment list and a comment form. InitializeSkin fills
 * these in order and raises the hit count. If the video or the video repeater is missing it
 * returns early, so comments and the form are never set up. InitCommentSkin runs before
 * InitPostCommentSkin, which may hide the comment area that the first one found. A posted comment
 * goes through btnSubmit_Click, which checks the verify code, can sign a guest in with a password,
 * stores the comment and redirects back.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using Wellalix.WebUI;
using System.Web.Security;

namespace Spaces.Controls
{
    public class PlayVideo : SkinnedWebControl
    {
        /// <summary>
        /// _link is used for each comment heading and takes the comment ID, its URL and its title.
        /// </summary>
        private const string linktag = "<a title=\"permalink: {0}\" href=\"{1}\">#</a>";
        private const string anchortag = "<a name=\"{0}\"></a>";
        private const string _link = "<a title=\"permalink: {0}\" href=\"{1}\">{2}</a>";

        #region Skins
        private string skinFilename = "PlayVideo.ascx";
        private System.Web.UI.WebControls.Literal ltlDesc;
        private System.Web.UI.WebControls.Literal ltlTitle;
        private System.Web.UI.WebControls.Literal ltlCount;
        private System.Web.UI.WebControls.Literal ltlVideoUrl;
        private System.Web.UI.WebControls.Repeater rptVideos;
        private System.Web.UI.WebControls.TextBox tbTitle;
        private System.Web.UI.WebControls.TextBox tbName;
        private System.Web.UI.WebControls.TextBox tbUrl;
        private System.Web.UI.WebControls.TextBox tbComment;
        private System.Web.UI.WebControls.CheckBox chkRemember;
        private System.Web.UI.WebControls.Button btnSubmit;
        private System.Web.UI.WebControls.TextBox tbPassword;
        private System.Web.UI.HtmlControls.HtmlGenericControl divComment;

        private AspNetPager CommentPager;
        private System.Web.UI.WebControls.Repeater CommentList;

        private List<Comment> Entity;

        private Spaces.Video.Video curVideo;
        private System.Web.UI.WebControls.TextBox tbVC;

        #endregion
        private SiteUrls urls = Globals.GetSiteUrls();

        private bool IsAdministrator;
        private HtmlGenericControl errMsg;
        
        public PlayVideo()
        {
            if (SkinFilename == null)
                SkinFilename = skinFilename;

        }



        /// <summary>
        /// 初始化模板
        /// </summary>
        /// <param name="skin"></param>
        protected override void InitializeSkin(Control skin)
        {
            // True when the signed-in name matches the owner of the space; it gates the delete
            // links and the remove command on comments.
            IsAdministrator = this.blogContext.Context.User.Identity.Name == this.blogContext.UserConfig.Account;

            this.errMsg = skin.FindControl("errMsg") as HtmlGenericControl;

            this.tbVC = skin.FindControl("tbVC") as TextBox;
            this.tbPassword = skin.FindControl("tbPassword") as TextBox;

            // The video is loaded into a local variable here, while the curVideo field is filled
            // separately by btnSubmit_Click.
            Video.Video curVideo = Video.Videos.GetVideo(blogContext.VideoID);

            if (curVideo == null) return;

            ltlDesc = skin.FindControl("ltlDesc") as Literal;

            if (ltlDesc != null)
                ltlDesc.Text = curVideo.Content;

            ltlTitle = skin.FindControl("ltlTitle") as Literal;
            if (ltlTitle != null)
                ltlTitle.Text = curVideo.Title;


            ltlCount = skin.FindControl("ltlCount") as Literal;
            if (ltlCount != null)
                ltlCount.Text = string.Format(Globals.Text["PlayVideo_Status_Format"], curVideo.Hits, curVideo.ReplyCount);

            ltlVideoUrl = skin.FindControl("ltlVideoUrl") as Literal;
            // The skin receives the video address as a Base64 string rather than as the raw URL.
            ltlVideoUrl.Text = Utils.EncodeBase64(curVideo.VideoUrl);

            


            rptVideos = skin.FindControl("rptVideos") as Repeater;
            // Without the video list in the skin, the hit count is not raised and neither comment
            // section is initialized.
            if (rptVideos == null)
                return;

            this.rptVideos.ItemCreated += new RepeaterItemEventHandler(rptVideos_ItemCreated);
            // Binds the account's videos, passing 50 to GetVideosByAccount, and each row is built
            // by rptVideos_ItemCreated.
            this.rptVideos.DataSource = Video.Videos.GetVideosByAccount(blogContext.Account, 50) ;
            this.rptVideos.DataBind();

            // A hit is added on every pass through InitializeSkin that reaches this point.
            Video.Videos.AddHits(curVideo.VideoID);

            InitCommentSkin(skin);
            InitPostCommentSkin(skin);
        }

        private void InitPostCommentSkin(Control skin)
        {
            // When the owner has turned comments off, the form and the comment list are both
            // hidden and nothing else is set up; divComment was found by InitCommentSkin, which
            // must run first.
            HtmlGenericControl divCommentform = skin.FindControl("divCommentform") as HtmlGenericControl;

            // IsCloseComment
            if (this.blogContext.UserConfig.DisabledComment)
          
            {
                if (divCommentform != null)
                    divCommentform.Visible = false;

                if (divComment != null)
                    divComment.Visible =false;
                return;
            }


            HtmlGenericControl divVC = skin.FindControl("divVC") as HtmlGenericControl;
            // The verify-code block is hidden when site settings turn verify codes off.
            if (divVC != null && !Globals.GetSiteSettings().EnableVerifyCode)
            {
                divVC.Visible = false;
            }

            tbTitle = (TextBox)skin.FindControl("tbTitle");
            tbName = (TextBox)skin.FindControl("tbName");
            tbUrl = (TextBox)skin.FindControl("tbUrl");
            tbComment = (TextBox)skin.FindControl("tbComment");
            chkRemember = (CheckBox)skin.FindControl("chkRemember");
            btnSubmit = (Button)skin.FindControl("btnSubmit");

            if (this.btnSubmit != null)
            {
                this.btnSubmit.Click += new EventHandler(this.btnSubmit_Click);
                this.btnSubmit.Text = Globals.Text["viewPost_SubmitComments"];
            }
            string currentName = this.blogContext.Context.User.Identity.Name;
            // For a signed-in visitor the password row is hidden, the name box is locked to the
            // account's nickname and the URL box is filled with DefaultDomain formatted with the
            // account name.
            if (currentName != string.Empty)
            {

                HtmlGenericControl divPassword = skin.FindControl("divPassword") as HtmlGenericControl;
                divPassword.Visible = false;

                UserConfig uc = Users.GetUserConfig(currentName);
                if (uc != null)
                {
                    this.tbName.Text = uc.NickName;
                    this.tbName.Enabled = false;
                    this.tbUrl.Text = string.Format(Config.GetConfig().DefaultDomain, currentName);
                }
            }
            // The reply title is prefilled only when the curVideo field already holds a video.
            if (curVideo != null)
            {
                tbTitle.Text = Globals.Text["Topic_Reply"] + curVideo.Title;
            }

        }


        


        /// <summary>
        /// 初始化模板上面的评论内容
        /// </summary>
        /// <param name="skin"></param>
        private void InitCommentSkin(Control skin)
        {
            CommentPager = (AspNetPager)skin.FindControl("CommentPager");
            divComment = skin.FindControl("divComment") as HtmlGenericControl;

            if (CommentPager != null)
            {
               
                CommentPager.PageChanged += new EventHandler(this.CommentPager_PageChanged);
                CommentPager.PageSize = this.blogContext.UserConfig.ShowCommentCount;
                // Page 1 is fetched here and BindComments fetches later pages itself, so each page
                // is read once; the total count sets RecordCount, which also drives comment
                // numbering.
                if (CommentPager.CurrentPageIndex <= 1)
                {
                    int TotalCount = 0;
                    Entity = Comments.GetVideoCommentPaged(blogContext.VideoID, CommentPager.CurrentPageIndex, CommentPager.PageSize, out TotalCount);
                    CommentPager.RecordCount = TotalCount;
                }
                
            }
            CommentList = (Repeater)skin.FindControl("CommentList");
            if (CommentList != null)
            {
                // Handlers are attached before BindComments so that ItemCreated runs for every row
                // as it binds.
                CommentList.ItemCreated += new RepeaterItemEventHandler(this.CommentsCreated);
                CommentList.ItemCommand += new RepeaterCommandEventHandler(this.CommentList_ItemCommand);
            }
            BindComments();
        }

        

        #region 数据绑定
        /// <summary>
        /// 将留言绑定到页面上
        /// </summary>
        protected void BindComments()
        {
            // Any exception while fetching or binding is caught and ignored, leaving the list as
            // it was.
            try
            {
                // Only pages after the first are fetched here, using the pager's current index and
                // size.
                if (CommentPager.CurrentPageIndex > 1)
                {
                    int TotalCount = 0;
                    Entity = Comments.GetVideoCommentPaged(blogContext.VideoID, CommentPager.CurrentPageIndex, CommentPager.PageSize, out TotalCount);
                    CommentPager.RecordCount = TotalCount;
                }

                this.CommentList.DataSource = Entity;


                this.CommentList.DataBind();
            }
            catch
            {

            }
        }

        #endregion


        
        
       

        #region 列表事件
        /// <summary>
        /// 处理程序
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        protected void CommentList_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            // Deletes only on the remove command from the owner; the comment ID comes from the
            // CommandArgument set in CommentsCreated, and the redirect reloads the video page so
            // the list is rebuilt without that comment.
            if (e.CommandName == "remove" && IsAdministrator)
            {
                int commentID = Convert.ToInt32(e.CommandArgument);
                Comments.DelComment(commentID);
                this.blogContext.Context.Response.Redirect(Globals.GetSiteUrls().PlayVideo(this.blogContext.UserConfig.Account, SpacesContext.Current.VideoID));
            }
        }


        protected void CommentsCreated(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                Comment Item = (Comment)e.Item.DataItem;
                if (Item != null)
                {
                    Literal Title1 = e.Item.FindControl("Title") as Literal;
                    if (Title1 != null)
                    {
                        // Comments are numbered downward from the total: RecordCount - (PageSize *
                        // (page - 1) + ItemIndex); with 25 comments and 10 per page, the first row
                        // of page 2 gets 25 - (10 + 0) = 15.
                        Title1.Text = string.Format("  <a name=\"Post\">" +
                                Globals.Text["Topic_Upstaris"] +
                                "</a>",
                                (CommentPager.RecordCount - (CommentPager.PageSize * (CommentPager.CurrentPageIndex - 1) + e.Item.ItemIndex)));

                        // The heading links to the video page with the comment ID as the fragment,
                        // such as ...#42.
                        Title1.Text += string.Format(_link,
                                Item.ID,
                                Globals.GetSiteUrls().PlayVideo(this.blogContext.UserConfig.Account, Item.EntityID) + "#" + Item.ID,
                                Item.Title
                            );
                    }

                    HyperLink NameLink = e.Item.FindControl("NameLink") as HyperLink;
                    if (NameLink != null)
                    {
                        // A supplied author link is normalized by CheckForUrl, and for a
                        // registered commenter it is then replaced by DefaultDomain formatted with
                        // the author's account.
                        if (Item.HasAuthorLink)
                            NameLink.NavigateUrl = Utils.CheckForUrl(Item.AuthorLink);
                        if (Item.IdentityType == Spaces.IdentityType.Registe)
                            NameLink.NavigateUrl = string.Format(Config.GetConfig().DefaultDomain, Item.AuthorAccount);
                        NameLink.Text = Item.Author;

                    }
                    Literal PostDate1 = e.Item.FindControl("PostDate") as Literal;
                    if (PostDate1 != null)
                    {
                        PostDate1.Text = Formatter.FormatDateTime(Item.DateAdded);
                    }

                    Literal lit = (Literal)e.Item.FindControl("PostText");
                    if (lit != null)
                    {
                        // Normal comments show their content and comments waiting for approval
                        // show a placeholder; any other status leaves the literal as the skin set
                        // it.
                        if (Item.CommentStatus == Spaces.CommentStatus.Normal)
                       {

                            lit.Text = Item.Content;
                       }
                        if (Item.CommentStatus == Spaces.CommentStatus.WaitingApproval)
                       {
                             lit.Text = "等待审核 ..";
                       }
                    }

                    // Only the owner gets a visible delete link, which carries the remove command,
                    // a confirm prompt and the comment ID.
                    if (IsAdministrator)
                    {
                        LinkButton EditLink1 = (LinkButton)e.Item.FindControl("EditLink");
                        if (EditLink1 != null)
                        {
                            EditLink1.CommandName = "remove";
                            EditLink1.Text = Globals.Text["Topic_DeleteReply"];
                            EditLink1.Attributes.Add("onclick", "return confirm(\"" + Globals.Text["Topic_DeleteConfirm"] + "\");");
                            EditLink1.Visible = true;
                            EditLink1.CommandArgument = Item.ID.ToString();
                        }
                        else
                        {
                            EditLink1.Visible = false;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// 分页相关
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommentPager_PageChanged(Object sender, EventArgs e)
        {
            // Rebinds the list for the new page index; BindComments fetches that page itself when
            // the index is above 1.
            BindComments();
        }
        #endregion







        #region 我的流言
        /// <summary>
        /// Shows an error under the localized heading: the message control's children are replaced
        /// and its style is reset to a padding rule, so only one message shows at a time.
        /// </summary>
        private void SetMsg(string msg)
        {
            msg = Globals.Text["Topic_ErrorMsg"] + "<br />" + msg;



            this.errMsg.Controls.Clear();
            this.errMsg.Attributes.Remove("style");
            this.errMsg.Attributes.Add("style", "padding: 4px;");
            this.errMsg.Controls.Add(new LiteralControl(msg));
        }



        #endregion

        private void rptVideos_ItemCreated(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType != ListItemType.Item &&
               e.Item.ItemType != ListItemType.AlternatingItem)
                return;

            // Each video row gets a 150 by 120 pixel thumbnail inside the title link, a name link
            // wrapped in Video_Name_Format, and reply and hit counts, with each literal filled
            // only when the skin has it.
            Video.Video o = e.Item.DataItem as Video.Video;

            string NavUrl = Globals.GetSiteUrls().PlayVideo(blogContext.Account,o.VideoID);

            System.Web.UI.WebControls.HyperLink lnkTitle = e.Item.FindControl("lnkTitle") as System.Web.UI.WebControls.HyperLink;
            System.Web.UI.WebControls.Image Image1 = new System.Web.UI.WebControls.Image();

            Image1.ImageUrl = o.ImageUrl.Trim();
            Image1.AlternateText = o.Title;

            Image1.Attributes.Add("style", "width:150px;height:120px");
            lnkTitle.Controls.Add(Image1);
            lnkTitle.NavigateUrl = NavUrl;


            Literal ltlName = e.Item.FindControl("ltlName") as Literal;
            if (ltlName != null)
            {
                string format;
                format = string.Format("<a href=\"{1}\">{0}</a>",o.Title, NavUrl);
                ltlName.Text = string.Format(Globals.Text["Video_Name_Format"], format);
            }
            Literal ltlReplyCount = e.Item.FindControl("ltlReplyCount") as Literal;
            if (ltlReplyCount != null)
                ltlReplyCount.Text = string.Format(Globals.Text["Video_Comments_Format"], o.ReplyCount);

            Literal ltlHits = e.Item.FindControl("ltlHits") as Literal;
            if (ltlHits != null)
                ltlHits.Text = string.Format(Globals.Text["Video_Hits_Format"], o.Hits);
        }

        protected void btnSubmit_Click(object sender, EventArgs e)
        {

            //防止机器人
            string vc = tbVC.Text;
            // With verify codes on, the typed code must match the session value
            // case-insensitively; on a match the value is removed from the session so the same
            // code cannot be used again.
            if (Globals.GetSiteSettings().EnableVerifyCode)
            {
                if (blogContext.Context.Session["Verify"] == null ||
                    vc.ToLower() != blogContext.Context.Session["Verify"].ToString().ToLower())
                {
                    SetMsg(Globals.Text["Verifiedcode"]);
                    return;
                }
                blogContext.Context.Session.Remove("Verify");
            }

            Comment comment = new Comment(Spaces.CommentType.PlayVideo, blogContext.Account);

            string currentName = this.blogContext.Context.User.Identity.Name;

            bool validated = false;

            // The video is reloaded when the field is empty, and with no video the post is dropped
            // without a message.
            if (curVideo == null)
            {
                curVideo = Spaces.Video.Videos.GetVideo(blogContext.VideoID);
            }

            if (curVideo == null) return;

            comment.EntityID = curVideo.VideoID;

            comment.IdentityType = IdentityType.Guest;

            // An anonymous visitor who types a password is checked by CheckUser, which signs them
            // in on success, and the comment then records the lowercased name as a registered
            // author. A blank password keeps the guest identity, and a failed check returns with
            // the message that CheckUser set.
            if (currentName == string.Empty)
            {
                string password = tbPassword.Text;

                if (password.Trim() != string.Empty)
                {
                    validated = CheckUser(tbName.Text, password);

                    if (!validated)
                    {
                        return;
                    }
                    comment.AuthorAccount = tbName.Text.ToLower();
                    comment.IdentityType = IdentityType.Registe;
                }
            }

            // Name and link are stripped of HTML and cut to 18 and 255 characters; the content is
            // URL-formatted and then passed through ReplaceSmilies and ReplaceXYImg.
            comment.Author = Formatter.StripHTML(tbName.Text, 18);
            comment.AuthorLink = Formatter.StripHTML(Utils.CheckForUrl(tbUrl.Text), 255);
            comment.Content = Utils.ReplaceXYImg(Utils.ReplaceSmilies(Formatter.SafeFormatWithUrl(tbComment.Text)));
            comment.Title = Formatter.SafeFormatWithUrl(tbTitle.Text);
            comment.IPAddress = SpacesContext.Current.UserIpAddress;
            comment.DateAdded = DateTime.Now;


            //登录了直接使用帐户信息
            if (currentName != string.Empty)
            {

                // When the signed-in account is found, the comment takes its nickname and its
                // DefaultDomain address, overriding what the form sent.
                UserConfig uc = Users.GetUserConfig(currentName);
                if (uc != null)
                {
                    comment.Author = uc.NickName;
                    comment.AuthorLink = string.Format(Config.GetConfig().DefaultDomain, uc.Account);
                }
            }

            // CommentCount 自动保存，不用操作了
            Spaces.Comments.CreateComment(comment);
           

            // Redirecting after saving makes a browser refresh reload the page instead of posting
            // the comment again.
            this.blogContext.Context.Response.Redirect(Globals.GetSiteUrls().PlayVideo(this.blogContext.Account,curVideo.VideoID));

        }

        private bool CheckUser(string username, string password)
        {
            // The typed password goes through Utils.PasswordFormat, and both sides are lowercased
            // before it is compared with the stored value.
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
            // On success the visitor is signed in with the persistent flag set, and the user's
            // last IP and login time are saved.
            SetTicket(user.Account, true);
            user.LastIP = this.blogContext.Context.Request.UserHostAddress;
            user.DateLastLogin = DateTime.Now;
            Users.UpdateUser(user);


            return true;
        }





        /// <summary>
        /// Issues the forms authentication cookie twice: first through SetAuthCookie, then as a
        /// hand-built ticket that expires seven days after creation, carries a fixed user data
        /// string and is encrypted into a cookie named FormsCookieName for the set domain.
        /// </summary>
        public void SetTicket(string name, bool isPersistent)
        {
            FormsAuthentication.SetAuthCookie(name, isPersistent);

            string UserData = "username|userid|userdepart";
            FormsAuthenticationTicket authTicket = new FormsAuthenticationTicket(
                 1,                             // version
                 name,                      // user name
                 System.DateTime.Now,             // creation
                 System.DateTime.Now.AddDays(7),  // Expiration
               isPersistent, //是不是cookies
                 UserData,   // 要加密的信息
                 FormsAuthentication.FormsCookiePath);// path

            // encrypt the ticket.
            string encTicket = FormsAuthentication.Encrypt(authTicket);

            // create the cookie.
            HttpCookie ck = new HttpCookie(FormsAuthentication.FormsCookieName, encTicket);

            ck.Domain = "blogsite.example";

            // Add the cookie.
            this.blogContext.Context.Response.Cookies.Add(ck);
        }


    }
}
