/*
 * Placeholder that loads a club skin file. Setting SkinName clears any earlier child and adds a
 * LoadAscx built from the club skin path plus "/Skins/" plus the name. The value must not be null.
 */
namespace Spaces.Controls
{
    using System;
    using System.Web.UI;
    using Wellalix;
    using Wellalix.WebUI;
    using System.Web.UI.WebControls;

    public class ClubLoadAscx : PlaceHolder
    {
        ApplicationType applicationType = ApplicationType.Club;
        public ApplicationType ApplicationType
        {
            get { return this.applicationType; }
        }
        private string skinName;
        public string SkinName
        {
            get
            {
                return this.skinName;
            }
            set
            {
                this.Controls.Clear();

                // Leading slashes are trimmed, so "/Home.ascx" and "Home.ascx" map to the same
                // path.
                string physicalPath = Globals.GetClubSkinPath() + "/Skins/" + value.TrimStart('/');
                Control colContainer = new LoadAscx(physicalPath);

                this.Controls.Add(colContainer);

                this.skinName = value;
            }
        }
    }
}
