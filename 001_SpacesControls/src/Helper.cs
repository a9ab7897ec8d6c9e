/*
 * A skinned control whose only job is naming its skin file, "Helper.ascx". InitializeSkin does
 * nothing, so the skin renders exactly as written.
 */
using System.Web; 
using System.Data.OleDb; 
using System.Web.UI; 
using System.Web.UI.WebControls; 
using System.Web.UI.HtmlControls; 

using Spaces; 
using Spaces.Controls; 
using Spaces.Configuration; 

namespace Spaces.Controls
{
	public class Helper : SkinnedWebControl
	{
                 
        string skinFilename = @"Helper.ascx";


        /// <summary>
        /// SkinFilename is set only when nothing set it earlier.
        /// </summary>
        public Helper()
        {
            if (this.SkinFilename == null)
                this.SkinFilename = skinFilename;

        }


        protected override void InitializeSkin(Control skin)
        {
        }
    }
}
