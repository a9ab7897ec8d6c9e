/*
 * Fills a profile summary skin with the owner's avatar, a title tooltip and a description. All
 * three are read from the user configuration captured from the context at construction.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Spaces.Controls
{
	/// <summary>
	/// 这个接口用于嵌套在摘要模块中,让摘要模块变得更加丰富,当然也可以当成一般控件来用
	/// </summary>
	public class MyProfilePart:SkinnedWebControl
	{
		/// <summary>
		/// Fixed to SummaryPart, since there is no setter.
		/// </summary>
		public string ModuleName
		{
			get
			{
				return moduleName;
			}
		}

		private UserConfig UserConfig;

		//控件属性
        private Image AvatarImage;
        private Literal Description;

		private string moduleName = "SummaryPart";
		private string skinFilename = @"Layout/MyProfilePart.ascx";

		public MyProfilePart()
		{
			if (SkinFilename == null)
			{
				SkinFilename = skinFilename;
			}
			UserConfig = blogContext.UserConfig;
		}

		protected override void InitializeSkin(Control skin)
		{
            AvatarImage = skin.FindControl("AvatarImage") as Image;
            Description = skin.FindControl("Description") as Literal;

			if (AvatarImage != null)
			{
                // A null or empty avatar name falls back to the default image. Otherwise the path
                // is the album base URL, the account and the file name, for example
                // base/acct/Avatar/face.png.
                if (UserConfig.AvatarImage == null || UserConfig.AvatarImage == string.Empty)
					AvatarImage.ImageUrl = string.Format("{0}/images/AvatarImage.gif", Globals.ApplicationPath);
				else
				{
					AvatarImage.ImageUrl = string.Format("{0}/{1}/Avatar/{2}", Config.GetConfig().BlogAlbumUrl, UserConfig.Account, UserConfig.AvatarImage);
				}
				AvatarImage.ToolTip = UserConfig.Title;
			}

			if (Description != null)
			{
				// The description is written into the literal as it is.
				Description.Text = UserConfig.Description;
			}
		}
	}
}
