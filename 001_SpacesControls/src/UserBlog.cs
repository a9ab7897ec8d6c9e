/*
 * Renders a user's blog posts one page at a time, with links to re-sort them. InitializeSkin finds
 * the controls, sets the pager's page size from the user configuration, attaches the page-change
 * and item-created handlers, then calls BindBlog and InitPageDesc in that order. BindBlog turns
 * the request's query string into a BlogThreadQuery via GetCurQuery, loads either an ordinary page
 * of posts or the posts for one tag, and sets the pager's URL pattern and record count;
 * PostCreated fills each bound post. BindSortOrder and getNameValues share one encoding of the
 * sort state as 'by', 'order' and 'key' parameters, which GetCurQuery reads back.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using Wellalix.WebUI;

namespace Spaces.Controls {
	/// <summary>
	/// Summary description for UserBlog.
	/// </summary>
	public class UserBlog : SkinnedWebControl {
		private AspNetPager PostPager;
		private Repeater Entries;
        private HyperLink lnkByDate;
        private HyperLink lnkByReply;
        private HyperLink lnkByView;
        private HyperLink lnkOrderUp;
        private HyperLink lnkOrderByDown;
        /// <summary>
        /// Post footer format: {0} is the view count text and {1} is the comments link.
        /// </summary>
        private const string postdescWithComments = "{0}  ┆ {1}";
		private const string postdescWithNoComments = "  {0}┆{1}┆{2}┆{3}";
		private UserConfig CurrentConfig;
		private string strEditLink = " ┆ <a href='{1}/Admin/editPost.aspx?postid={0}'>" + Globals.Text["Edit"] + "</a> ";
		private string skinFilename = "UserBlog.ascx";

		public UserBlog() {
			if ( this.SkinFilename == null ) {
				this.SkinFilename = this.skinFilename;
			}
			// Captured once from the blog context; every later method reads the account, blog ID
			// and display settings from this field.
			CurrentConfig = this.blogContext.UserConfig;

		}
		protected override void InitializeSkin( System.Web.UI.Control skin ) {
            lnkByDate = skin.FindControl("lnkByDate") as HyperLink;
            lnkByReply = skin.FindControl("lnkByReply") as HyperLink;
            lnkByView = skin.FindControl("lnkByView") as HyperLink;
            lnkOrderUp = skin.FindControl("lnkOrderUp") as HyperLink;
            lnkOrderByDown = skin.FindControl("lnkOrderByDown") as HyperLink;
            PostPager = skin.FindControl("PostPager") as AspNetPager;
            Entries = skin.FindControl("Entries") as Repeater;

			if ( this.PostPager != null ) {
				// Must be set before BindBlog, because GetCurQuery reads PostPager.PageSize into
				// the query.
				this.PostPager.PageSize = CurrentConfig.ShowPostCount;
				this.PostPager.PageChanged += new EventHandler(PostPager_PageChanged);
			}
			if ( this.Entries != null ) {
				// Attached before BindBlog's DataBind, because the repeater raises ItemCreated
				// during binding.
				this.Entries.ItemCreated += new RepeaterItemEventHandler(PostCreated);
			}

			BindBlog();
			// Runs after binding so the title shows the pager's current page index.
			InitPageDesc();
		}		

		private void InitPageDesc() {
			MasterPageBase masterPageBase = this.Page.Master as MasterPageBase;
			if ( masterPageBase == null ) {
				return;
			}
			
			// The title is the blog title with HTML stripped and cut to 50, then three spaces,
			// then the localized page index text. The description is cut to 100.
			masterPageBase.PageTitle = Formatter.StripHTML(CurrentConfig.Title, 50) + "   " + string.Format(Globals.Text["CurrentPageIndex"], this.PostPager.CurrentPageIndex);
			masterPageBase.PageKeywords = "I-Favourite";
			masterPageBase.PageDescription = Formatter.StripHTML(CurrentConfig.Description, 100);
		}

		private void PostPager_PageChanged( object sender, EventArgs e ) {
			BindBlog();
		}

		public void PostCreated(object sender, RepeaterItemEventArgs e)
		{
			// Only data rows carry a WeblogPost; header, footer and separator items are skipped.
			if (e.Item.ItemType == ListItemType.Item ||
				e.Item.ItemType == ListItemType.AlternatingItem)
			{

				WeblogPost post = e.Item.DataItem as WeblogPost;
				if (post != null)
				{
					HyperLink TitleUrl = e.Item.FindControl("TitleUrl") as HyperLink;
					// The view URL is stored on the post so the title, 'view all' and comments
					// links below all use the same address.
					post.Link = Globals.GetSiteUrls().BlogView(CurrentConfig.Account, post.ID);
					if (TitleUrl != null)
					{
						TitleUrl.NavigateUrl = post.Link;
						TitleUrl.Text = post.Title;
						// An unchecked post gets a '#' link and the waiting text instead of its
						// title.
						if (post.PostType == PostType.Unchecked)
						{
							TitleUrl.NavigateUrl = "#";
							TitleUrl.Text = Globals.Text["WaitForChecking"];
						}
					}
					HyperLink PostLink = e.Item.FindControl("PostLink") as HyperLink;
					
					if (PostLink != null)
					{
					     PostLink.NavigateUrl = post.Link;
                         PostLink.Text = Globals.Text["Blog_ViewAll"];
					}
					
					Literal PostCreated = e.Item.FindControl("PostCreated") as Literal;
					if (PostCreated != null)
					{
						PostCreated.Text = String.Format(Globals.Text["viewPost_PostedBy"] , Formatter.FormatDateTime(post.DateAdded));
					}
					Literal PostText = e.Item.FindControl("PostText") as Literal;
					if (PostText != null) {
						if(post.Hiding) {
							PostText.Text = Globals.Text["Topic_HideTopic"];
						}
						else {
							// TrimComments and unknown modes leave PostText as the skin set it;
							// TrimAll strips HTML and limits the text to 255.
							switch (CurrentConfig.PostShowMode) {
								case PostShowMode.TrimComments:
									break;
								case PostShowMode.ShowAll:
									PostText.Text = post.Text;
									break;
								case PostShowMode.TrimAll:
									PostText.Text = Formatter.StripHTML(post.Text, 255);
									break;
								default:
									break;
							}
						}

						// Tested after the show mode, so an unchecked post's body is replaced
						// whatever mode or hiding flag applies.
						if (post.PostType == PostType.Unchecked)
						{
							PostText.Text = Globals.Text["WaitForChecking"];
						}
					}
					Literal PostDesc = e.Item.FindControl("PostDesc") as Literal;
					
					if ( post.PostType == PostType.Normal ) {
					     strEditLink = String.Format( strEditLink, post.ID, Globals.ApplicationPath );
					}
                    System.Web.UI.HtmlControls.HtmlGenericControl divRank = e.Item.FindControl("divRank") as System.Web.UI.HtmlControls.HtmlGenericControl;
				    if (divRank != null)
				    {
					    // The bar width comes from Utils.RankToWidth of MaxRankNum, with a tooltip
					    // such as '4 star' for a rank of 4.
					    string css = string.Format("width:{0}px", Utils.RankToWidth(post.MaxRankNum));
					    divRank.Attributes.Add("style", css);
					    divRank.Attributes.Add("title", post.MaxRankNum + " star");
					}
					
				    string views = String.Format(Globals.Text["Blog_Views"], post.ViewCount);
				    // The comments link points to the #FeedBack anchor on the post's view page.
				    string comments = String.Format("<a href=\"{0}#FeedBack\" Title = \"comments, pingbacks, trackbacks\">{1}</a> ", post.Link, String.Format(Globals.Text["Blog_Comments"], post.FeedBackCount)); 
					
				    PostDesc.Text = String.Format( postdescWithComments,views,comments);
				    if (post.Tags.Count > 0) {
					     PlaceHolder phTags = e.Item.FindControl("phTags") as PlaceHolder;
					     if (phTags !=null) {
					          phTags.Controls.Add(new System.Web.UI.LiteralControl(Globals.Text["Blog_KeyWord"]));			     
					          foreach (string tag in post.Tags) {
						         HyperLink lnkTag = new HyperLink();
						         lnkTag.Text = tag;
						         // The link text keeps the tag as stored, while the tag URL uses
						         // it with leading and trailing spaces trimmed. Each link is
						         // followed by a space.
						         lnkTag.NavigateUrl = Globals.GetSiteUrls().TagPage(CurrentConfig.Account, tag.TrimStart(' ').TrimEnd(' '));
						         phTags.Controls.Add(lnkTag);
						         phTags.Controls.Add(new System.Web.UI.LiteralControl(" "));
					          }
					     }
				    }

				}
			}
		}

		private void BindBlog()
		{
			BlogThreadQuery query = GetCurQuery();
			int total;
			// A tag of '*' or no tag lists posts normally; any other tag switches to the tag
			// query.
			if (query.Tag == "*" || string.IsNullOrEmpty(query.Tag)) {
				PostPager.Pattern = Globals.GetSiteUrls().BlogPage(CurrentConfig.Account, -9999);
				if (query.CategoryID > 0) {
					// A positive CategoryID replaces the blog pattern with the category pattern.
					PostPager.Pattern = Globals.GetSiteUrls().BlogCategoryPage(CurrentConfig.Account, query.CategoryID, -9999);
				}
				string pram = getpram(query);
				// The current sort and key parameters are added to the pager pattern so paging
				// keeps them. They join with '&' when a language is set and with '?' otherwise,
				// the same rule BindSortOrder uses.
				if (pram.Length> 0 ) {
				    if (!string.IsNullOrEmpty(blogContext.Language)) {
					PostPager.Pattern += "&" + pram;
				    }
				    else {
					PostPager.Pattern += "?" + pram;
				    }
				}
				Entries.DataSource = Blogs.GetWeblogPosts(query);
				// TotalRecords is read only after GetWeblogPosts has run on the same query object.
				total = query.TotalRecords;
			} else {
				// The tag is URL-decoded for the lookup but passed undecoded to the tag page
				// pattern; the count comes back through total.
				Spaces.Blog.PagedTag paged = new Spaces.Blog.PagedTag(CurrentConfig.BlogID, blogContext.Context.Server.UrlDecode(query.Tag), PostPager.CurrentPageIndex,
						PostPager.PageSize);
				Entries.DataSource = Blogs.GetPagedPostsByTag(paged, out total);
				PostPager.Pattern = Globals.GetSiteUrls().TagPage2(CurrentConfig.Account, query.Tag, -9999);
			}
			this.PostPager.RecordCount = total;
			this.Entries.DataBind();
			BindSortOrder(query);
		}
		/// <summary>
		/// Builds the five sort links from the current values. Each link starts from its own copy
		/// of them, so a change made for one link never reaches another.
		/// </summary>
		private void BindSortOrder(BlogThreadQuery q) {
            string url = Globals.GetSiteUrls().BlogHome(blogContext.Account);
			string amp = string.IsNullOrEmpty(blogContext.Language) ? "?" : "&";
            
			NameValueCollection ns = getNameValues(q);
            NameValueCollection nsToUse = null;
            if ( lnkByDate != null ) {
                nsToUse = new NameValueCollection(ns);
                // Set replaces an existing 'by' or appends it. For example, current values
                // 'by=reply&order=asc' give 'by=date&order=asc' for this link.
                nsToUse.Set("by", "date" );
                lnkByDate.NavigateUrl = string.Format( "{0}{1}{2}", url, amp, NameValuesToParam(nsToUse));
                this.lnkByDate.Text = Globals.Text["UserBlog_ByDate"];
            }

            if ( lnkByReply != null ) {
                nsToUse = new NameValueCollection(ns);
                nsToUse.Set("by", "reply" );
                this.lnkByReply.NavigateUrl = string.Format( "{0}{1}{2}", url, amp, NameValuesToParam(nsToUse));
                this.lnkByReply.Text = Globals.Text["UserBlog_ByComments"];
            }

            if ( lnkByView != null ) {
                nsToUse = new NameValueCollection(ns);
                nsToUse.Set("by", "view");
                this.lnkByView.NavigateUrl = string.Format( "{0}{1}{2}", url, amp, NameValuesToParam(nsToUse));
                this.lnkByView.Text = Globals.Text["UserBlog_ByViews"];
            }

            if ( lnkOrderUp != null ) {
                nsToUse = new NameValueCollection(ns);
                nsToUse.Set("order", "asc" );
                this.lnkOrderUp.NavigateUrl = string.Format( "{0}{1}{2}", url, amp, NameValuesToParam(nsToUse));
                this.lnkOrderUp.Text = Globals.Text["UserBlog_SortAsc"];
            }
            if ( lnkOrderByDown != null ) {
                nsToUse = new NameValueCollection(ns);
                // Descending is encoded as the absence of 'order', matching getNameValues, which
                // only ever emits order=asc.
                nsToUse.Remove("order" );
                this.lnkOrderByDown.NavigateUrl = string.Format( "{0}{1}{2}", url, amp , NameValuesToParam(nsToUse));
                this.lnkOrderByDown.Text = Globals.Text["UserBlog_SortDesc"];
            }
		}

		/// <summary>
		/// Joins pairs as k=v separated by '&amp;', without URL encoding. For example, by=view and
		/// key=abc give 'by=view&amp;key=abc'; an empty collection gives an empty string.
		/// </summary>
		public string NameValuesToParam( NameValueCollection values ) {
            StringBuilder sb = new StringBuilder();
			foreach ( string k in values.AllKeys ) {
                sb.AppendFormat("{0}={1}&", k, values[k]);
			}
			if ( sb.Length > 0 ) {
				sb.Remove(sb.Length-1,1);
			}
			return sb.ToString();
		}

		public string getpram(BlogThreadQuery query) {
			NameValueCollection items = getNameValues(query);
			return NameValuesToParam(items); 
		}

		private NameValueCollection getNameValues(BlogThreadQuery query) {
			NameValueCollection items = new NameValueCollection();
			// Date sorting and descending order add no parameter, so a query with both and no
			// keyword yields no values at all.
			switch (query.BlogThreadSortBy) {
				case BlogThreadSortBy.TotalReplies:
					items.Add("by","reply");
					break;
				case BlogThreadSortBy.TotalViews:
					items.Add("by","view");
					break;
				default:
					break;
			}
			if (query.Order != SortOrder.Descending) {
				items.Add("order","asc");
			}
			if (!string.IsNullOrEmpty(query.KeyWord) ) {
				items.Add("key",query.KeyWord);
			}
			return items;
		}
		
		private BlogThreadQuery GetCurQuery() {
            NameValueCollection coll = blogContext.Context.Request.QueryString;

			BlogThreadQuery q = new BlogThreadQuery(CurrentConfig.BlogID, SpacesContext.Current.CategoryID, this.PostPager.CurrentPageIndex, this.PostPager.PageSize, PostType.Normal );
			q.Account = CurrentConfig.Account;
			string strTag = coll["tagName"];
			if (strTag!=null) {
				q.Tag = strTag;
			}
			// Exactly 'asc' means ascending and any other present value means descending; without
			// the parameter, Order is not assigned here.
			string order1 = coll["order"];
			if (order1 != null) {
				if (order1 == "asc") {
					q.Order = SortOrder.Ascending;
				} else {
					q.Order = SortOrder.Descending;
				}
			}
			string by = coll["by"];
			if (by != null) {
				// The sort key is matched case-insensitively; unknown values leave the sort field
				// unassigned.
				switch (by.ToLower()) {
					case "reply":
						q.BlogThreadSortBy = BlogThreadSortBy.TotalReplies;
						break;
					case "view":
						q.BlogThreadSortBy = BlogThreadSortBy.TotalViews;
						break;
					default:
						break;
				}
			}
			string key = coll["key"];
			if (!string.IsNullOrEmpty(key)) {
				// The keyword goes through Utils.SqlInput before it is stored on the query.
				q.KeyWord = Utils.SqlInput(key);
			}
			return q;
		}

		protected override void OnLoad( EventArgs e ) {
			base.OnLoad( e );
		}
	}
}
