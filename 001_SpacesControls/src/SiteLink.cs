/*
 * Two site-branding controls: SpacesLogo writes the site's logo setting directly into the page,
 * and SiteLink is a hyperlink preset to the site name and URL from the site settings.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Spaces.Controls
{
    public class SpacesLogo : System.Web.UI.WebControls.WebControl 
    {
         protected override void Render(HtmlTextWriter writer)
        {
            writer.Write(Globals.GetSiteSettings().SpacesLogo);
        }
    }

    public class SiteLink : HyperLink
    {
        public SiteLink()
        {
            this.Text = Globals.GetSiteSettings().SiteName;
            this.NavigateUrl=Globals.GetSiteSettings().SiteUrl;
        }
    }
}
