/*
 * Layout part that binds the user configuration's NewComments collection to the skin's NewComment
 * repeater, if the skin has one.
 */
namespace Spaces.Controls {
	/// <summary>
	/// Summary description for NewCommentPart.
	/// </summary>
	public class NewCommentPart : SkinnedWebControl {
        private System.Web.UI.WebControls.Repeater NewComment;
        private UserConfig UserConfig;
        public string ModuleName {
			get {
				return moduleName;
			}
		}
		private string moduleName = "NewCommentPart";
		private string skinFilename = "Layout/NewCommentPart.ascx";
		
		public NewCommentPart() {
			if ( this.SkinFilename == null ) {
				this.SkinFilename = this.skinFilename;
			}
			// The configuration is read from the blog context once, at construction, and
			// InitializeSkin later binds from this field.
			this.UserConfig = this.blogContext.UserConfig;
		}

		protected override void InitializeSkin( System.Web.UI.Control skin ) {
            this.NewComment = skin.FindControl( "NewComment" ) as System.Web.UI.WebControls.Repeater;

            if ( this.NewComment != null ) {
                this.NewComment.DataSource = this.UserConfig.NewComments;
                this.NewComment.DataBind();
			}
		}
	}
}
