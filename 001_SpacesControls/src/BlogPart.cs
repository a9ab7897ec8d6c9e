/*
 * Renders the first page of a blog's posts into a skin template. The constructor picks the default
 * skin file and captures the current user's config. InitializeSkin finds the repeater and the
 * "more" link, attaches the per-item handler, and then binds. BindBlog queries posts sized by
 * ShowPostCount. As the repeater creates each item, PostCreated fills in the title link, read
 * link, date, body (chosen by the config's show mode), the views and feedback summary, the rank
 * bar and the tag links. The handler has to be attached before DataBind, because ItemCreated fires
 * during binding, while DataItem is set.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Drawing.Design;
using System.Data.SqlClient;
using System.Security;
using System.Security.Principal;
using System.Web.Security;
namespace Spaces.Controls
{
	/// <summary>
	/// 博客列表。
	/// </summary>
	public class BlogPart : SkinnedWebControl
	{
		/// <summary>
		/// Format for the PostDesc literal: {0} is the localized view-count text and {1} is the
		/// feedback-count anchor.
		/// </summary>
		private const string postdescWithComments = "{0}  ┆ {1}";
		private const string postdescWithNoComments = "  {0}┆{1}┆{2}┆{3}";
		private HyperLink linkMorePosts;		
		private Repeater Entries;

		private UserConfig CurrentConfig;

		private string skinFilename = "Layout/BlogPart.ascx";//页面效果
		private string strEditLink = "";

		#region 构造函数
		public BlogPart()
		{
			if ( SkinFilename == null )
			{
				SkinFilename = skinFilename;
			}

			// Captured once at construction; every link, account and show-mode decision below
			// reads this config.
			this.CurrentConfig = blogContext.UserConfig;
		}
		#endregion

		#region 创建页面
		protected override void InitializeSkin(Control skin)
		{
			this.linkMorePosts = skin.FindControl("linkMorePosts") as HyperLink;
			Entries = skin.FindControl("Entries") as Repeater;
			if (Entries != null)
			{
				// Attached before BindBlog runs DataBind; otherwise no item would get its links
				// and text filled in.
				Entries.ItemCreated += new RepeaterItemEventHandler(this.PostCreated);
			}

			BindBlog();
		}

		//绑定模板
		public void PostCreated(object sender, RepeaterItemEventArgs e)
		{            
			// Only data rows carry a WeblogPost, so header, footer and separator items are
			// skipped.
			if( (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem) )
			{
				WeblogPost post = e.Item.DataItem as WeblogPost;
				if( post != null)
				{
                    HyperLink postLink = e.Item.FindControl("TitleUrl") as HyperLink;
                    // post.Link is overwritten with the account's view URL, so the title, read
                    // link and feedback anchor below all share it.
                    post.Link = Globals.GetSiteUrls().BlogView(CurrentConfig.Account, post.ID);
                    if (postLink != null)
                    {
                        postLink.NavigateUrl = post.Link;
                        postLink.Text = post.Title;
                        // A post awaiting checking gets an inert "#" link and the waiting text in
                        // place of its title.
                        if (post.PostType == PostType.CheckPost)
                        {
                            postLink.NavigateUrl = "#";
                            postLink.Text = Globals.Text["WaitForChecking"];
                        }
                    }

					 postLink = e.Item.FindControl("PostLink") as HyperLink;
					if (postLink != null)
					{
						postLink.NavigateUrl = post.Link;
						// In SHOW_DESC mode the body is not written out, so the link invites
						// reading the content; in every other mode it offers to view all.
						if (this.CurrentConfig.PostShowMode == PostShowMode.SHOW_DESC)
						{
							postLink.Text = Globals.Text["Blog_ReadContent"];
						}
						else
							postLink.Text = Globals.Text["Blog_ViewAll"];
					}

					Literal dt = e.Item.FindControl("PostCreated") as Literal;
					if (dt != null)
					{
						dt.Text = string.Format(Globals.Text["viewPost_PostedBy"], Formatter.FormatDateTime(post.DateAdded)); 
					}

					Literal strContetn = e.Item.FindControl("PostText") as Literal;
					if (strContetn != null)
					{
						// In edit mode the body literal is hidden outright and none of the text
						// rules below apply.
						if (blogContext.EditMode)
							strContetn.Visible = false;
						else
						{
							if (post.Hiding)							
								strContetn.Text = Globals.Text["Topic_HideTopic"];
							else
							{
								// NORMAL writes the raw text. SHOW_FORMAT strips HTML through
								// Formatter.StripHTML with a limit argument of 255. SHOW_DESC and
								// any unlisted value leave the literal's template text unchanged.
								switch(this.CurrentConfig.PostShowMode)
								{
									case PostShowMode.NORMAL:	strContetn.Text = post.Text;	break;
									case PostShowMode.SHOW_FORMAT:	
										string strText = Formatter.StripHTML(post.Text,255);	
										strContetn.Text = strText;
										break;
									default:
									case PostShowMode.SHOW_DESC: break;
								}
							}
							// Runs after the hiding and show-mode choice, so a pending post's
							// waiting text replaces whatever those produced.
							if (post.PostType == PostType.CheckPost)
							{
								strContetn.Text = Globals.Text["WaitForChecking"];
							}
						}
					}

					Literal descLiteral = e.Item.FindControl("PostDescription") as Literal;
					if (descLiteral != null)
					{
						string desclink = post.Link;
					}

					Literal descWholePost = e.Item.FindControl("PostDesc") as Literal;
                    // Example: ViewCount 12 and FeedBackCount 3 give the views text followed by an
                    // anchor to the post link plus "#FeedBack", joined by the postdescWithComments
                    // separator.
                    string strViewCountLink = string.Format(Globals.Text["Blog_Views"], post.ViewCount);
                    string strFeedBackCountLink = string.Format(@"<a href=""{0}#FeedBack"" Title = ""comments, pingbacks, trackbacks"">{1}</a> ", post.Link, string.Format(Globals.Text["Blog_Comments"], post.FeedBackCount)); 

					descWholePost.Text  = string.Format(postdescWithComments, strViewCountLink, strFeedBackCountLink);
					
                    HtmlGenericControl divRank = e.Item.FindControl("divRank") as HtmlGenericControl;
                    if (divRank != null)
                    {
                        // The bar width in pixels comes from Utils.RankToWidth of MaxRankNum, and
                        // the tooltip reads like "4star" for a rank of 4.
                        string rankStyle = string.Format("width:{0}px", Utils.RankToWidth(post.MaxRankNum));
                        divRank.Attributes.Add("style", rankStyle);
                        divRank.Attributes.Add("title", post.MaxRankNum + "star");
                    }

					// Each tag becomes a link followed by a space. The URL uses the tag trimmed of
					// spaces, while the link text keeps the tag as stored.
					if (post.Tags.Count > 0)
					{
						PlaceHolder phTags = e.Item.FindControl("phTags") as PlaceHolder;
						if (phTags != null)
						{
							phTags.Controls.Add(new LiteralControl(Globals.Text["Blog_KeyWord"]));
							foreach (string tag in post.Tags)
							{
								HyperLink link = new HyperLink();
								link.Text = tag;
								link.NavigateUrl = Globals.GetSiteUrls().TagPage(CurrentConfig.Account, tag.TrimStart(' ').TrimEnd(' '));
								phTags.Controls.Add(link);
								phTags.Controls.Add(new LiteralControl(" "));
							
							}
						}
					}
                }
			}
		}

		private void BindBlog()
		{
			// The query asks for Normal posts of this blog, sized by ShowPostCount; the request's
			// account is set on it before the call.
			BlogThreadQuery query = new BlogThreadQuery(CurrentConfig.BlogID, 0, 1, CurrentConfig.ShowPostCount, PostType.Normal);
			query.Account = blogContext.Account;
			Entries.DataSource = Blogs.GetWeblogPosts(query);
			Entries.DataBind();
			
			// The link appears only when the query reports more records than one page holds. For
			// example, 25 records with a page size of 10 show a link to page 2; otherwise the link
			// keeps its skin defaults.
			if (linkMorePosts != null  && query.TotalRecords > query.PageSize)
			{
				linkMorePosts.NavigateUrl = Globals.GetSiteUrls().BlogPage(CurrentConfig.Account, 2);
				linkMorePosts.Text = Globals.Text["Blog_More"];
			}
		}
		#endregion

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}
	}
}
