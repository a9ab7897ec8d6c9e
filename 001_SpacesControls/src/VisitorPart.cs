/*
 * Layout part that binds the space account's visitor list to the skin's rptVisitorList repeater,
 * passing 15 to Users.GetVisitorList.
 */
namespace Spaces.Controls
{
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	public class VisitorPart : SkinnedWebControl
	{
		string skinFilename = "Layout/VisitorPart.ascx";
		public VisitorPart()
		{
			if (this.SkinFilename == null)
			{
				this.SkinFilename = this.skinFilename;
			}
		}
        private Repeater rptVisitorList;
        /// <summary>
		/// 初始化Skin
		/// </summary>
		/// <param name="skin"></param>
		protected override void InitializeSkin(Control skin)
		{

            rptVisitorList = skin.FindControl("rptVisitorList") as Repeater;
            // A skin without the repeater renders no visitor list, and no lookup is made.
            if (rptVisitorList == null)
                return;

            rptVisitorList.DataSource = Users.GetVisitorList(this.blogContext.Account, 15);
            rptVisitorList.DataBind();
		}

	}
}
