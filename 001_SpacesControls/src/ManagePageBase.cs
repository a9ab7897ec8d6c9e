/*
 * Base page for management pages that holds a permission manager, an application type and a
 * permission mask, and asks the manager whether the abstract UserConfig's account has a given
 * permission.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Spaces.Controls {
	/// <summary>
	/// Summary description for ManagePageBase.
	/// </summary>
	public abstract class ManagePageBase : Page {

		#region Property
		Permission _allMask;
		public Permission AllMask {
			get {
				return _allMask;
			}
			set {
				_allMask = value;
			}
		}
		ApplicationType appType;
		public ApplicationType ApplicationType {
			get {
				return appType;
			}
			set {
				appType = value;
			}
		}
		PermissionManager pm;
		public PermissionManager PermissionManager {
			get {
				return pm;
			}
			set {
				pm = value;
			}
		}
		public abstract UserConfig UserConfig {
			get;
		}
		#endregion

		public bool CheckPermission( Permission p ) {
			// Without a stored manager or a user configuration the answer is false rather than an
			// exception.
			if ( this.pm == null || this.UserConfig == null ) {
				return false;
			}

			return pm.CheckPermession( UserConfig.Account, p );
		}

		/// <summary>
		/// Same check, but against a manager passed in; the stored manager is not used.
		/// </summary>
		public bool CheckPermission( PermissionManager pm, Permission p ) {
			if ( pm == null || this.UserConfig == null ) {
				return false;
			}

			return pm.CheckPermession( UserConfig.Account, p );
		}

		public PermissionBase RolePermission {
			get {
				return pm.ResolvePermission( UserConfig );
			}
		}
	}
}
