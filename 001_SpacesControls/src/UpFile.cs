/*
 * Skinned control defaulting to UpFile.ascx that attaches an upload progress bar to the skin's
 * btnUpload button when the skin has one.
 */
namespace Spaces.Controls
{
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
    using Wellalix.Upload;

	public class UpFile : SkinnedWebControl
	{
		string skinFilename = "UpFile.ascx";
		public UpFile()
		{
			if (this.SkinFilename == null)
			{
				this.SkinFilename = this.skinFilename;
			}
		}

        private Button btnUpload;
        private Literal Msg;

		/// <summary>
		/// 初始化Skin
		/// </summary>
		/// <param name="skin"></param>
		protected override void InitializeSkin(Control skin)
		{

			this.btnUpload = skin.FindControl("btnUpload") as Button;
			// A skin without btnUpload gets no progress bar and raises no error.
			if (this.btnUpload != null)
			{
                UploadHelper upload = new UploadHelper();
                upload.RegisterProgressBar(btnUpload, false);
			}


		}

	}


}
