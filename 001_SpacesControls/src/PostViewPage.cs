using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Spaces.Controls
{
    public class PostViewPage : System.Web.UI.Page
    {
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            MasterPageFile = Globals.GetSkinPath() + "/PostViewMaster.master";
        }
    }
}
