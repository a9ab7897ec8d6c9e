/*
 * Master page for club pages; its skin setup adds nothing to what MasterPageBase does.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Spaces;
using Spaces.Club;

namespace Spaces.Controls.Group
{
    public class ClubMaster : MasterPageBase
    {
        protected override void InitializeSkin(Control skin)
        {
        }
    }
}
