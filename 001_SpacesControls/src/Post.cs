/*
 * Skinned control that defaults to Post.ascx. Its InitializeSkin is empty, so the skin renders
 * with nothing bound or wired.
 */
namespace Spaces.Controls
{
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	public class Post : SkinnedWebControl
	{
		string skinFilename = "Post.ascx";
		public Post()
		{
			if (this.SkinFilename == null)
			{
				this.SkinFilename = this.skinFilename;
			}
		}


		/// <summary>
		/// 初始化Skin
		/// </summary>
		/// <param name="skin"></param>
		protected override void InitializeSkin(Control skin)
		{



		}
	}
}
