/*
 * Shows one RSS feed from the current user's list. When RssID is set, it writes the ID into the
 * skin, finds the user list entry with that ID, and fills its title and a proxy address for the
 * feed.
 */
using System.Web;
using System.Web.UI.WebControls;

namespace Spaces.Controls {
	/// <summary>
	/// Summary description for rssPart.
	/// </summary>
	public class RssPart : SkinnedWebControl {
        private int rssID;
		public string ModuleName {
			get {
				return moduleName;
			}
		}
		public int RssID {
			get {
				return rssID;
			}
			set {
				rssID = value;
			}
		}
		private string moduleName = "RssPart";
		private string skinFilename = "Layout/RssPart.ascx";

		private Literal RssUrlAddress;
		private Literal modRssID;
		private Literal modTitle;

		public RssPart() {
			if ( this.SkinFilename == null ) {
				this.SkinFilename = this.skinFilename;
			}			
		}
		public RssPart( int _rssID ) {
			if ( this.SkinFilename == null ) {
				this.SkinFilename = this.skinFilename;
			}
			rssID = _rssID;
		}
		protected override void InitializeSkin( System.Web.UI.Control skin ) {
			// An RssID of 0, the value left by the parameterless constructor, leaves the skin
			// unfilled.
			if ( rssID == 0 ) {
				return;
			}
			UserConfig userConfig = this.blogContext.UserConfig;

			modRssID = skin.FindControl( "modRssID" ) as Literal;
            modTitle = skin.FindControl( "modTitle" ) as Literal;
			RssUrlAddress = skin.FindControl( "RssUrlAddress" ) as Literal;
			modRssID.Text = rssID.ToString();

            System.Collections.Generic.List<UserList> rss = UserLists.GetUserListByAccount( userConfig.Account );
			foreach ( UserList rs in rss ) {
				if ( rs.ID == rssID ) {
				    this.modTitle.Text = rs.Title;
					// UrlEncode keeps any '&' and '?' of the source address inside the url value,
					// so they cannot split the proxy's own query. If no entry matches, the title
					// and address keep their skin contents.
					RssUrlAddress.Text = string.Format("{0}/RssProxy.aspx?url={1}&n={2}", Globals.ApplicationPath, System.Web.HttpUtility.UrlEncode(rs.SourceUrl), rs.Parameter );
					
					break;
				}
			}
		}
	}
}
