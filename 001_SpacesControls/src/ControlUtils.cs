/*
 * Provides a static helper that hides one named child control.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Spaces.Controls
{
	public class ControlUtils
	{
		/// <summary>
		/// 隐藏指定的子控件
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="name"></param>
        public static void HideChildControl(Control parent, string name)
        {
            // A null parent or a missing child results in no action, so callers can hide optional
            // skin parts without checking first.
            if (parent == null)
                return;

            Control child = parent.FindControl(name);
            if (child != null)
            {
                child.Visible = false;
            }
        }
	}
}
