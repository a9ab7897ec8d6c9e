/*
 * Layout part that emits the same album script as the album page. It builds a JS array
 * spa_aaImageData with one entry per photo category of the space account, or one placeholder entry
 * when there are none, plus the album-data and full-view URL templates. It binds no list and does
 * no owner check.
 */
namespace Spaces.Controls
{
	using System.Collections.Generic;
	using System.Text;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;

	public class AlbumPart : SkinnedWebControl
	{

		/// <summary>
		/// 模块名称
		/// </summary>
		public string ModuleName
		{
			get
			{
				return this.moduleName;
			}
		}

		#region 父类方法实现

		private string moduleName = "AlbumPart";

		string skinFilename = "Layout/AlbumPart.ascx";
		public AlbumPart()
		{
			if (this.SkinFilename == null)
			{
				this.SkinFilename = this.skinFilename;
			}
		}


		private Literal AlbumScript;

		/// <summary>
		/// 初始化Skin
		/// </summary>
		/// <param name="skin"></param>
		protected override void InitializeSkin(Control skin)
		{

			// The skin must contain an AlbumScript literal, since BindJsAlbum assigns its Text
			// without a null check.
			this.AlbumScript = skin.FindControl("AlbumScript") as Literal;
			this.BindJsAlbum();
		}
		private void BindJsAlbum()
		{

			string account = this.blogContext.Account;

            List<PhotoCategory> albumList = Photos.GetCategories(account);
			StringBuilder sb = new StringBuilder();
			sb.Append("<script>");
			sb.Append("var spa_aaImageData =[ ");
			if (albumList.Count > 0)
			{
				foreach (PhotoCategory pc in albumList)
				{
					string image = string.Empty;
					// MainPhotoID -1 marks a category with no cover photo, which gets NoPhoto.gif.
					// Otherwise the small image under PhotosUrl/account/categoryID is used.
					if (pc.MainPhotoID != -1)
					{
						image = string.Format("{0}/{1}/{2}/small/{3}", Config.GetConfig().PhotosUrl, account, pc.ID, pc.Image);

					}
					else
					{
						image = string.Format("{0}/images/NoPhoto.gif", Globals.ApplicationPath);
					}

					sb.AppendFormat("['{0}','{1}',{2},{3},'{4}','{5}','{6}'],", pc.ID, JsString(image), 96, 96, JsString(pc.Name), string.Format(Globals.Text["Photos_Conut"], pc.NumPhotos), string.Format(Globals.Text["Photos_Updated"], Formatter.FormatDateTime(pc.Updated)));

				}
				// Removes the comma after the last entry so the array literal ends cleanly.
				sb.Remove(sb.Length - 1, 1);
			}
			else
			{
				sb.AppendFormat("['0','{0}/images/nopic.gif',96,96,'{1}','{2}','{3}']",
					Globals.ApplicationPath, Globals.Text["Photos_DefaultAlbum"], string.Format(Globals.Text["Photos_Conut"], 0), Globals.Text["Photos_NoPhoto"]);
			}
			sb.Append("];\n");

			// {1} is the application path and {0} the account; ALBUMIDURLTOKEN stays in the URL as
			// literal text.
			sb.AppendFormat("var spa_strAlbumDataTemplateUrl = '{1}/Photoxml.aspx?Account={0}&classID=ALBUMIDURLTOKEN';\n", account, Globals.ApplicationPath);
			sb.AppendFormat("var spa_strFullViewTemplateUrl = '{0}';\n", Globals.GetSiteUrls().Album(account));
			sb.Append("</script>");


			this.AlbumScript.Text = sb.ToString();
		}

		private static string JsString(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return string.Empty;
			}
			StringBuilder sb = new StringBuilder(value.Length);
			foreach (char c in value)
			{
				switch (c)
				{
					case '\\': sb.Append("\\\\"); break;
					case '\'': sb.Append("\\'"); break;
					case '"': sb.Append("\\\""); break;
					case '<': sb.Append("\\u003c"); break;
					case '>': sb.Append("\\u003e"); break;
					case '&': sb.Append("\\u0026"); break;
					default:
						if (c < ' ' || c == '\u2028' || c == '\u2029')
						{
							sb.AppendFormat("\\u{0:x4}", (int)c);
						}
						else
						{
							sb.Append(c);
						}
						break;
				}
			}
			return sb.ToString();
		}


		#endregion
	}
}
