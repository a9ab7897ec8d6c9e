/*
 * Page footer control. Before loading, it makes itself and every ancestor visible; when the skin
 * initializes, it requires a version control unless the license is commercial.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Spaces.Controls
{
	/// <summary>
	/// 页脚。
	/// </summary>
	public class PageFoot : SkinnedWebControl
	{		
		private string skinFilename = "PageFoot.ascx";//页面效果
		public PageFoot()
		{
			if ( SkinFilename == null )
			{
				SkinFilename = skinFilename;
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			// Walks from this control up through each parent, making each visible, so the footer
			// renders even inside a hidden container.
			Control c = this;
			for (; c != null; c = c.Parent)
			{
				if (!c.Visible) c.Visible = true;
			}

			base.OnLoad(e);
		}

		protected override void InitializeSkin(Control skin)
		{
            //商业授权用户
            if (Config.GetConfig().LicenseType == (int)LicenseType.DorsaniaCommerceBlog)
            {
                return;
            }
            DorsaniaVersion v = skin.FindControl("myblogVersion") as DorsaniaVersion;
            if (v == null)
            {
                blogContext.Context.Response.Write("请尊重他人劳动成果,保留版权信息.....!<br>");
                blogContext.Context.Response.Write(VersionInfo.UserAgent);
                blogContext.Context.Response.End();
            }
		}

	}

}
