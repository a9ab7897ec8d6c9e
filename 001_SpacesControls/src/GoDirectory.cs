/*
 * Unlocks a password-protected directory. On the GO click, the entered password goes through
 * Utils.EncryptDir and is compared with the current directory's stored value. A mismatch registers
 * an alert script and returns. A match writes the stored value into a per-owner cookie under the
 * directory id, keeps it for two days, and redirects to the directory view.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;

namespace Spaces.Controls
{
	/// <summary>
	/// 切换到新目录。
	/// </summary>
	public class GoDirectory : SkinnedWebControl
	{
		private Button btnGO;
		private TextBox Password;

		private string skinFilename = "GoDirectory.ascx";//页面效果

		public GoDirectory()
		{
			if ( SkinFilename == null )
			{
				SkinFilename = skinFilename;
			}

		}

		protected override void InitializeSkin(Control skin)
		{
			btnGO	= skin.FindControl("btnGO") as Button;
			Password = skin.FindControl("Password") as TextBox;

			if (btnGO != null)
				btnGO.Click +=new EventHandler(btnGO_Click);

		}

		private void btnGO_Click(object sender, EventArgs e)
		{
			UserConfig uc = Users.GetCurrentUserConfig();
			UserDirectory ud = Tools.GetCurrentDirectory();
			string account = uc.Account;
			string pwd = Utils.EncryptDir(Password.Text);

			if(ud.Password != pwd)
			{
				//密码错误
				string errMsg = "<script>alert('" + Globals.Text["GoDir_Wrong_Msg"] + "')</script>";
				// The script key is fixed, so only one such alert block is registered per page.
				this.Page.RegisterClientScriptBlock("sdfsdf", errMsg);
				return;
			}

			//允许查看
			HttpCookie cookie = SpacesContext.Current.Context.Request.Cookies["dorsania_" + ud.Account];
			if(cookie == null)
				cookie = new HttpCookie("dorsania_" + ud.Account);

			cookie.Values[ud.DirectoryID.ToString()] = SpacesContext.Current.Context.Server.UrlEncode(ud.Password);
			cookie.Expires = DateTime.Now.AddDays(2);
			SpacesContext.Current.Context.Response.Cookies.Add(cookie);
			SpacesContext.Current.Context.Response.Redirect(Globals.GetSiteUrls().UserDisk(account, ud.DirectoryID));
		}

	}

}
