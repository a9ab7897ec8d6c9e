/*
 * Layout part that lists the space owner's friend links. The constructor captures the owner's
 * configuration, and InitializeSkin binds the Friend-type links from it to the skin's repeater.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Spaces.Controls
{
    public class FriendLinkPart : SkinnedWebControl
    {
        public string ModuleName
        {
            get { return this.moduleName; }
        }

        #region private member

        private UserConfig UserConfig;
        private string moduleName = "FriendLinkPart";
        private string skinFilename = "Layout/FriendLinkPart.ascx";
        private Repeater rptLinks;

        #endregion

        #region Contruction

        public FriendLinkPart()
        {
            if (SkinFilename == null)
            {
                SkinFilename = this.skinFilename;
            }
            UserConfig = this.blogContext.UserConfig;
        }

        #endregion

        protected override void InitializeSkin(Control skin)
        {
            rptLinks = skin.FindControl("rptLinks") as Repeater;
            // A skin without this repeater renders no links, and the link lookup is skipped.
            if (rptLinks != null)
            {
                rptLinks.DataSource = UserLinks.GetLinks(this.UserConfig.Links, LinkType.Friend);
                rptLinks.DataBind();
            }
        }
    }
}
