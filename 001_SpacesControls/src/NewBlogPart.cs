/*
 * Lists newly opened blogs. It binds Cacher.GetNewBlogs(10) to the DataList. For each data row,
 * the link shows the Account column and points to DefaultDomain formatted with that account,
 * opening in a new window.
 */
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Spaces.Controls
{
	/// <summary>
	/// 新开通的博客列表。
	/// </summary>
	public class NewBlogPart : SkinnedWebControl
	{
		private DataList dlstUpdatedBlog;

		/// <summary>
		/// A fixed module name that is exposed read-only.
		/// </summary>
		public string ModuleName{ get{ return moduleName; } }

		private string moduleName = "NewBlogPart";

		private string skinFilename = "Layout/NewBlogPart.ascx";//页面效果

		public  NewBlogPart() 
		{
			if ( SkinFilename == null )
			{
				SkinFilename = skinFilename;
			}
		}

		protected override void InitializeSkin(Control skin)
		{
			dlstUpdatedBlog = skin.FindControl("dlstNewBlog") as DataList;
			if (dlstUpdatedBlog != null)
			{
				dlstUpdatedBlog.ItemCreated += new DataListItemEventHandler(dlstUpdatedBlog_ItemCreated);
				dlstUpdatedBlog.DataSource = Cacher.GetNewBlogs(10);
				dlstUpdatedBlog.DataBind();
			}
		}

		private void dlstUpdatedBlog_ItemCreated(object sender, DataListItemEventArgs e)
		{
			if( (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem) )
			{
				// Rows arrive as DataRowView; other item types and other data shapes are skipped.
				DataRowView xmlNode = e.Item.DataItem as DataRowView;
				if( xmlNode != null)
				{
					HyperLink userLink = e.Item.FindControl("LnkNewBlog") as HyperLink;
					userLink.Text = xmlNode["Account"].ToString();
					// DefaultDomain is a format string whose {0} receives the account.
					userLink.NavigateUrl = string.Format(Config.GetConfig().DefaultDomain, xmlNode["Account"].ToString());
					userLink.Target = "_blank";
				}
			}
		}

	}
}
