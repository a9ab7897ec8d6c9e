/*
 * Fills the disk toolbar skin: the up-directory link points at the disk page for the current
 * directory's parent, and when the Limits string does not grant 'L' the directory description is
 * replaced by a fixed notice.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Spaces.Controls {
	/// <summary>
	/// Summary description for DiskTools.
	/// </summary>
	public class DiskTools : DiskSkinnedWebControl {
		#region UI
		private HtmlAnchor UpDirLink;
		private Literal LimitsDes;
		private Literal Dirdesc;
		private Literal spaceSizeDesc;
		private Literal spaceStatus;
		#endregion

		private string skinFilename = "DiskTools.ascx";

		/// <summary>
		/// Constructor
		/// </summary>
		public DiskTools() {
			// A skin file assigned before this runs is kept; the default applies only when none is
			// set.
			if ( this.SkinFilename == null ) {
				this.SkinFilename = this.skinFilename;
			}
		}

		protected override void InitializeSkin( Control skin ) {
			this.UpDirLink = skin.FindControl( "UpDirLink" ) as HtmlAnchor;
			this.Dirdesc = skin.FindControl( "DirDesc" ) as Literal;

			if ( this.UpDirLink != null ) {
                this.UpDirLink.HRef = Globals.GetSiteUrls().UserDisk( CurrentDir.Account, CurrentDir.ParentID );
			}

			if ( this.Dirdesc != null && !Utils.VerifyLimit( this.Limits, 'L' ) ) {
				this.Dirdesc.Text = "该空间主人已关闭游客溜览的权限！";
			}
		}
	}
}
