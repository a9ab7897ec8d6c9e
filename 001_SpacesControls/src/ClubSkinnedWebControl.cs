/*
 * Base class for skinned club controls. The constructor checks the license domain, records the
 * signed-in account, and picks the skin name from the club theme or the global skin.
 * CreateChildControls refreshes the club info, computes IsAdministrator, loads the skin file,
 * passes it to the subclass's InitializeSkin, and then adds it as a child. Subclass constructors
 * must set SkinFilename before that point, or LoadSkin throws. ClubPermission is worked out on
 * first read and cached.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;
using System.Security.Principal;
using System.IO;
using Spaces;
using Spaces.Club;

namespace Spaces.Controls
{
	/// <summary>
	/// SkinnedWebControl 的摘要说明。
	/// </summary>
	[ParseChildren(true)]
	public abstract class ClubSkinnedWebControl : WebControl, INamingContainer
	{		
		private string skinFilename;
		/// <summary>
		/// Taken from SpacesContext.Current when the control is constructed; all derived controls
		/// read it.
		/// </summary>
		protected SpacesContext blogContext = SpacesContext.Current;

		private string skinName;
		private string returnURL;
		public bool IsAdministrator;
		private bool editMode = false;

		private string appKey = "club";
		private ClubInfo clubInfo;
		private string account;
		private bool isAuthenticated;

		/// <summary>
		/// 当前用户所对应的版块权限。
		/// </summary>
		private ClubPermission clubPermission;

		public ClubSkinnedWebControl()
		{	
			// When LicenseType is positive, the third '|'-separated field of the license is the
			// allowed domain. If the current Domain does not contain it, a notice is written and
			// the response ends.
			if(Config.GetConfig().LicenseType > 0)
			{
				string lic = Config.GetConfig().License;
				string validSite = lic.Split('|')[2];
				if(blogContext.Domain.IndexOf(validSite) == -1)
				{
					blogContext.Context.Response.Write("超出许可授权范围！<br>");
					blogContext.Context.Response.Write(string.Format("该授权只能在域{0}使用！<br>", validSite));
					blogContext.Context.Response.End();
				}
			}

			// Stays null for anonymous visitors, and ClubPermission treats that as a non-member.
			if(SpacesContext.Current.Context.User.Identity.IsAuthenticated)
			{
				this.account = SpacesContext.Current.Context.User.Identity.Name;
				this.isAuthenticated = true;
			}

			clubInfo = blogContext.ClubInfo;

			// Uses the global skin when there is no club or the club has no theme.
			if (clubInfo == null || string.IsNullOrEmpty( clubInfo.Theme))
				this.skinName = Globals.Skin;
			else
				skinName = clubInfo.Theme;		
		}

		/// <summary>
		/// 博客圈信息
		/// </summary>
		public ClubInfo ClubInfo
		{
			get 
			{ 
				return this.clubInfo ;
			}
		}

		/// <summary>
		/// 当前用户所对应的版块权限。
		/// </summary>
		public ClubPermission ClubPermission
		{
			get
			{
				// Computed once and then cached. Anonymous users get non-member permission.
				// Members get their per-account permission, falling back to non-member when none
				// exists. This requires clubInfo to be non-null.
				if (clubPermission == null)
				{
					if (string.IsNullOrEmpty(this.account))
					{
						clubPermission = Clubs.GetClubPermission(this.clubInfo.ClubID, ClubMemberType.Noclubmember);
					}
					else
					{
						clubPermission = this.clubInfo.GetClubPermissionByAccount(this.Account);
						if(clubPermission == null)
						{
							this.clubPermission = Clubs.GetClubPermission(this.clubInfo.ClubID, ClubMemberType.Noclubmember);
						}
					}
				}
				return clubPermission;
			}
		}

		public string Account
		{
			get
			{
				return this.account;
			}
		}

		public bool IsAuthenticated
		{
			get
			{
				return isAuthenticated;
			}
		}

		protected override void CreateChildControls()
		{
			clubInfo = blogContext.ClubInfo;
			if (clubInfo != null)
			{
				// The club owner and anyone with Administer permission count as administrators.
				IsAdministrator = clubInfo.IsOwner(this.Account) || ClubPermission.Administer;
			}

			Control skin = LoadSkin();

			InitializeSkin(skin);

			this.Controls.Add(skin);
		}

		protected abstract void InitializeSkin(Control skin);

		protected Control LoadSkin()
		{
			if (SkinFilename == null)
			{
				throw new Exception("You must specify a skin.");
			}
		
			Control skin = null;		
			// The club's skin path is tried first, then the fixed fallback theme under the
			// application path. Only a 404 HttpException moves on to the next path, and other
			// errors propagate. Leading slashes are trimmed, so "/X.ascx" and "X.ascx" resolve the
			// same.
			string siteSkin = Globals.GetClubSkinPath() + "/Skins/" + SkinFilename.TrimStart('/');
			string publicSkin = Globals.ApplicationPath + "/Club/Themes/msn/Skins/" + SkinFilename.TrimStart('/');
			try
			{    
				skin = Page.LoadControl(siteSkin);
			}
			catch( HttpException notFound ) when (notFound.GetHttpCode() == 404)
			{
				try
				{    
					skin = Page.LoadControl(publicSkin);
				}
				catch( HttpException notFound2 ) when (notFound2.GetHttpCode() == 404)
				{
					throw new Exception("Critical error: The skinfile " + siteSkin
						+ " could not be found. The skin must exist for this control to render." );
				}
			}

			return skin;
		}
		
		
		public string SkinFilename
		{
			get
			{
				return skinFilename;
			}
			set
			{
				skinFilename = value;
			}
		}

		protected string SkinName
		{
			get
			{
				return skinName;
			}
			set
			{
				skinName = value;
			}
		}
	}
}
