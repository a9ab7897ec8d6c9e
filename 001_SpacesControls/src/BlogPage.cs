namespace Spaces.Controls
{
    using System;
    using System.Web.UI;

    public class BlogPage : Page
    {
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // MasterPageBase sends an unknown account to this message from its constructor, where Mono can't end the response
            if (SpacesContext.Current.Account != string.Empty && SpacesContext.Current.UserConfig == null)
                SpacesContext.RedirectToMessage(MessageType.ConfigFileError);
            // Chosen per request from the current skin path; ASP.NET only accepts a MasterPageFile
            // change up to PreInit.
            base.MasterPageFile = Globals.GetSkinPath() + "/BlogMaster.master";
        }
    }
}
