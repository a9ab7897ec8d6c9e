/*
 * A skinned club part that loads its layout file and captures the context's club but binds
 * nothing, because InitializeSkin leaves the loaded skin as it is.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Spaces.Club;

namespace Spaces.Controls
{
    public class ClubPlayPart : ClubSkinnedWebControl
    {
        private ClubInfo clubInfo;
        private string skinFilename = @"Layout/ClubPlayPart.ascx";

        public ClubPlayPart()
        {
            if (SkinFilename == null)
            {
                SkinFilename = skinFilename;
            }

            clubInfo = blogContext.ClubInfo;
        }

        /// <summary>
        /// Sets no control in the skin.
        /// </summary>
        protected override void InitializeSkin(Control skin)
        {
           
        }
       
    }
}
