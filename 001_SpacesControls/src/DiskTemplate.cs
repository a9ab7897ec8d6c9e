/*
 * Master page that always uses the DiskMaster.master skin; its InitializeSkin is empty, so the
 * skin loads without any controls being found or filled.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Wellalix.Security;
using Wellalix.WebUI;


namespace Spaces.Controls
{
    public class DiskTemplate : MasterPageBase
    {
        public DiskTemplate()
        {
            SkinFilename = "DiskMaster.master";
        }


        protected override void InitializeSkin(Control skin)
        {
        }
    }
}
