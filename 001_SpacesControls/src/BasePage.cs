using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Wellalix;
using Spaces;

namespace Spaces.Controls
{
    /// <summary>
    /// PageBase 用来页面的显示。
    /// </summary>
    public class BasePage : Page
    {


        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // MasterPageBase sends an unknown account to this message from its constructor, where Mono can't end the response
            if (SpacesContext.Current.Account != string.Empty && SpacesContext.Current.UserConfig == null)
                SpacesContext.RedirectToMessage(MessageType.ConfigFileError);
            // The master page can only be assigned before or during PreInit; ASP.NET throws if it
            // is set later, so the skin path is applied here.
            MasterPageFile = Globals.GetSkinPath() + "/MasterPage.master";
        }
    }
}
