/*
 * Writes the site's top advertisement HTML exactly as configured, and writes nothing at all when
 * EnableTopAD is off.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
namespace Spaces.Controls
{
	public class TopAd : WebControl
	{
		protected override void Render(HtmlTextWriter writer)
		{
			if(Globals.GetSiteSettings().EnableTopAD)
			{
				writer.Write(Globals.GetSiteSettings().TopAD);
			}
		}
	}
}
