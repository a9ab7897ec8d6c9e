namespace Spaces.Controls
{
    using System;
    using System.Web;
    using System.Web.UI;
    using Wellalix.WebUI;

    public class DiskPage : Page
    {
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            this.MasterPageFile = Globals.GetSkinPath() + "/DiskMaster.master";            
        }
    }
}
