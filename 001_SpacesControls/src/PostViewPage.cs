using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Spaces.Controls
{
    public class PostViewPage : System.Web.UI.Page
    {
        /// <summary>
        /// MasterPageFile can only be changed this early, so the skin path here decides which
        /// PostViewMaster.master is used.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // MasterPageBase sends an unknown account to this message from its constructor, where Mono can't end the response
            if (SpacesContext.Current.Account != string.Empty && SpacesContext.Current.UserConfig == null)
                SpacesContext.RedirectToMessage(MessageType.ConfigFileError);
            MasterPageFile = Globals.GetSkinPath() + "/PostViewMaster.master";
        }
    }
}
