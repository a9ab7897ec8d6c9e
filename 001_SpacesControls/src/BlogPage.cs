namespace Spaces.Controls
{
    using System;
    using System.Web.UI;

    public class BlogPage : Page
    {
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            base.MasterPageFile = Globals.GetSkinPath() + "/BlogMaster.master";
        }
    }
}
