/*
 * Posts either a new topic or a reply in a club forum. InitializeSkin sends anonymous users to
 * login and users without post permission to a message page, then finds the form controls. A
 * positive PostID from the context means reply mode: the blog-copy checkbox and the tags area are
 * hidden, and __Bind__ pre-fills the quote and the title. The Post button applies the same PostID
 * test to choose SaveReply or SavePost, and each saves and then redirects. BindForumNav builds the
 * breadcrumb and, in reply mode, loads the topic.
 */
using System;
using System.Text;

using System.Web.UI;
using System.Web.UI.WebControls;
using Spaces.Club;
using Spaces.BBS;

namespace Spaces.Controls
{
	public class ClubForumAddPost : ClubSkinnedWebControl
	{
		/// <summary>
		/// Write is only the starting value; InitializeSkin replaces it with NewPost or Reply.
		/// </summary>
		private enum PostAction { Write, NewPost, Reply }

		private ClubInfo clubInfo;

		#region 控件
		private Literal clubFourmNav;
		private Literal ImagesPath;
		private Topic topic;
		private TextBox txtTitle;
		private TextBox txtTags;
		private TextBox PostEditor;
		private CheckBox chkToMyBlog;
		private PostAction postAction = PostAction.Write;
		private Button btn_Post;

		private Control TagHolder;

		private string skinFilename = "ForumAddPost.ascx";//页面效果
		#endregion
		/// <summary>
		/// Holds -1 until InitializeSkin copies the context's forum id; SavePost stores this value
		/// on the new topic.
		/// </summary>
		private int ForumID = -1;

		public ClubForumAddPost()
		{
			if (SkinFilename == null)
				SkinFilename = skinFilename;
			clubInfo = blogContext.ClubInfo;
		}


		protected override void InitializeSkin(Control skin)
		{
			if (!blogContext.Context.User.Identity.IsAuthenticated)
			{
				// The raw URL is passed as backurl so the login page can return here.
				blogContext.Context.Response.Redirect(Globals.GetSiteUrls().Login() + "?backurl=" + blogContext.Context.Request.RawUrl);
			}

			if (!this.ClubPermission.Post)
			{
				string url = Globals.GetSiteUrls().ClubMessage(clubInfo.ClubID, ClubMessageType.NoPostPermission);
				blogContext.Context.Response.Redirect(url);
				return;
			}
			ImagesPath = skin.FindControl("ImagesPath") as Literal;
			ImagesPath.Text = Config.GetConfig().ClubConfig.ImagesUrl;
			txtTitle = skin.FindControl("txtTitle") as TextBox;
			txtTags = skin.FindControl("txtTags") as TextBox;
			PostEditor = skin.FindControl("PostEditor") as TextBox;
			chkToMyBlog = skin.FindControl("chkToMyBlog") as CheckBox;
			clubFourmNav = skin.FindControl("clubFourmNav") as Literal;

			//bind them...
			postAction = blogContext.PostID > 0 ? PostAction.Reply : PostAction.NewPost;

			TagHolder = skin.FindControl("TagHolder");

			if (postAction == PostAction.Reply)
			{
				chkToMyBlog.Visible = false;
				TagHolder.Visible = false;
				// Runs after PostEditor and txtTitle are found, because it writes into both.
				this.__Bind__();
			}

			ForumID = blogContext.ForumID;						

			btn_Post = skin.FindControl("btn_Post") as Button;
			// The click handler is attached while child controls are created, so the postback's
			// click event reaches it.
			if (btn_Post != null) btn_Post.Click += new EventHandler(btn_Post_Click);

			this.BindForumNav();
		}

		void btn_Post_Click(object sender, EventArgs e)
		{
			// Uses the same PostID test as InitializeSkin, so the save path matches the mode the
			// form was rendered in.
			if (blogContext.PostID > 0)
				SaveReply();			
			else
				SavePost();
		}

		/// <summary>
		/// 发表新的主题
		/// </summary>
		void SavePost()
		{
			// Title and body pass through Formatter.FilterScript, and the body also goes through
			// Utils.ReplaceXYImg. Tags are parsed by Utils.GetTags.
			string title = Formatter.FilterScript(txtTitle.Text);
			string tags = txtTags.Text;

			Topic topic = new Topic();
			topic.Subject       = title;
			topic.Content       = Utils.ReplaceXYImg(Formatter.FilterScript(PostEditor.Text));
			topic.Account       = blogContext.Context.User.Identity.Name;
			topic.PublishDate = DateTime.Now;
			topic.ForumID       = this.ForumID;
			topic.PersonalForumID   = 0; 
			topic.PostStatus    = BbsPostStatus.Normal; 
			topic.Tags = Utils.GetTags(txtTags.Text); ;

			// The topic is created before the optional blog copy, which reuses its Subject,
			// Content, Tags and PublishDate.
			BbsPosts.Bbs_CreateTopic(topic);

			if (chkToMyBlog.Checked)
				CreateBlogPost(topic);

			blogContext.Context.Response.Redirect(Globals.GetSiteUrls().ClubShowForum(this.clubInfo.ClubID, blogContext.ForumID));

		}

		/// <summary>
		/// Copies the topic to the author's blog. The BlogID comes from the author's user config,
		/// ParentID is -1, the type is Normal, comments are on and hiding is off, and both dates
		/// equal the topic's publish date.
		/// </summary>
		void CreateBlogPost(Topic t)
		{
			UserConfig user = Users.GetUserConfig(t.Account);

			WeblogPost post = new WeblogPost();
			post.Author = t.Account;
			post.Account = t.Account;
			post.BlogID = user.BlogID;
			post.DateAdded = t.PublishDate;
			post.Tags = t.Tags;
			post.ParentID = -1;
			post.PostType = PostType.Normal;
			post.TitleUrl = string.Empty;
			post.SourceName = SpacesContext.Current.UserIpAddress;
			post.Text = t.Content;
			post.Title = t.Subject;
			post.EnableComment = true;
			post.Hiding = false;
			post.DateUpdated = t.PublishDate;

			Blogs.CreatePost(post);
		}

		/// <summary>
		/// 回复
		/// </summary>
		void SaveReply()
		{
			string account = blogContext.Context.User.Identity.Name;
			PostItem post = new PostItem();
			post.Account = account;
			// The reply body is filtered the same way as a topic body; the title is stored as
			// entered.
			post.Content = Utils.ReplaceXYImg(Formatter.FilterScript(PostEditor.Text));
			post.Title = txtTitle.Text;
			post.TopicID = blogContext.PostID;
			post.PublishDate = DateTime.Now;
			BbsPosts.Bbs_AddReply(post);
			blogContext.Context.Response.Redirect(Globals.GetSiteUrls().ClubForumThreads(this.clubInfo.ClubID, blogContext.ForumID, blogContext.PostID));
		}

		private PostAction GetPostAction()
		{
			return PostAction.Write;
		}

		/// <summary>
		/// Pre-fills a reply form. An optional QuoteID in the query string wraps the quoted post in
		/// a quote block. The second argument to bbs_GetPostItem is true only when the quoted post
		/// is not the topic itself.
		/// </summary>
		private void __Bind__()
		{
			//绑定回复
			int quoteID = SpacesContext.GetIntFromQueryString(this.blogContext.Context, "QuoteID");
			if (quoteID > 0)
			{
				PostItem quote = BbsPosts.bbs_GetPostItem(quoteID, quoteID != blogContext.PostID);
				if (quote == null)
					return;

				string content = null;
				// Quotes longer than 200 characters are cut. For example, a 350-character body
				// keeps its first 200 characters plus "...".
				if (quote.Content.Length > 200)
					content = quote.Content.Substring(0, 200) + "...";
				else
					content = quote.Content;

				// DefaultDomain is used as a format string, with the quoted author's account
				// filling {0}, to build the author's link.
				string name = string.Format("<a href=\"{1}\" target=\"_blank\" title=\"{2}\">{0}</a>", quote.NickName, string.Format(Config.GetConfig().DefaultDomain, quote.Account), quote.Signature);
				string text = string.Format("<div class=\"quote\"><img src=\"{2}/images/icon-quote.gif\"> <strong>{1}:</strong><br />{0}</div><br/>",
					content, name, Globals.GetClubSkinPath());
				PostEditor.Text = text;
			}
			// This title pre-fill is skipped when a requested quote is not found, because of the
			// early return above.
			PostItem reply = BbsPosts.bbs_GetPostItem(blogContext.PostID, false);
			if (reply != null)
			{
				this.txtTitle.Text = string.Format("re:{0}", reply.Title);
			}
		}

		/// <summary>
		/// Builds the breadcrumb: club home » forum home » current forum (if found) » either a
		/// new-topic marker or a link to the topic being answered. The separator after the forum is
		/// added even when the forum is missing.
		/// </summary>
		void BindForumNav()
		{
			if (this.clubFourmNav == null)
				return;
			SiteUrls site = Globals.GetSiteUrls();
			System.Collections.Generic.List<ClubForum> f = this.clubInfo.Forums;

			StringBuilder sb = new StringBuilder();
			sb.Append("<ol class=\"progressIndicator\">");
			//博客圈
			sb.AppendFormat("<li class=\"completed\"><a href=\"{0}\" title=\"{1}\">{1}</a></li> ", site.ClubHome(this.clubInfo.ClubID), "博客圈首页");
			sb.Append("<li class=\"listSeparator\">»</li>");
			//论坛
			sb.AppendFormat("<li class=\"completed\"><a href=\"{0}\" title=\"{1}\">{1}</a></li> ", site.ClubShowForum(this.clubInfo.ClubID), "论坛首页");
			sb.Append("<li class=\"listSeparator\">»</li>");
			ClubForum forum = this.clubInfo.GetClubForum(blogContext.ForumID);
			if (forum != null)
			{
				sb.AppendFormat("<li class=\"completed\"><a href=\"{0}\" title=\"{1}\">{1}</a></li> ", site.ClubShowForum(this.clubInfo.ClubID, blogContext.ForumID), forum.Name);
			}
			sb.Append("<li class=\"listSeparator\">»</li>");
			if (blogContext.PostID < 1)
				sb.Append("<li class=\"completed\"><a name=\"nav\">发布新主题</a></li>");
			else
			{
				// Only reply mode loads and stores the topic, for the breadcrumb link.
				this.topic = BbsPosts.Bbs_GetTopic(blogContext.PostID);
				if (topic != null)
				{
					string name = string.Format("<a href=\"{1}\">{0}</a>", topic.Subject, site.ClubForumThreads(this.clubInfo.ClubID, topic.ForumID, topic.ID));
					sb.AppendFormat("<li class=\"completed\"><a name=\"nav\">{0}</a></li>", name);
				}
			}
			sb.Append("</ol>");
			this.clubFourmNav.Text = sb.ToString();
		}
	}
}
