/*
 * Layout part that only supplies its default skin file and a fixed module name; InitializeSkin
 * leaves the loaded skin untouched.
 */
namespace Spaces.Controls {
	/// <summary>
	/// Summary description for MusicBoxPart.
	/// </summary>
	public class MusicBoxPart : SkinnedWebControl {
        public string ModuleName {
			get {
				return moduleName;
			}
		}
		private string moduleName = "MusicBoxPart";
		private string skinFilename = "Layout/MusicBoxPart.ascx";

		public MusicBoxPart() {
			if ( this.SkinFilename == null ) {
				this.SkinFilename = this.skinFilename;
			}
		}

		protected override void InitializeSkin( System.Web.UI.Control skin ) {
		}
	}
}
