/*
 * Web control that loads the user control at the constructor's path and adds it as its child when
 * child controls are created. A null path or a missing file raises an Exception carrying the same
 * message.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security.Permissions;

namespace Spaces.Controls
{
    [ParseChildren(true)]
    public class LoadAscx : WebControl, INamingContainer
    {
        string skinFilename;
        string skinPath;
        public LoadAscx(string _skinPath)
        {
            this.skinPath = _skinPath;
        }

        protected override void CreateChildControls()
        {
            Control control = LoadSkin();
            this.Controls.Add(control);
        }
        protected Control LoadSkin()
        {
            if (this.skinPath == null)
            {
                throw new Exception("You must specify a skin.");
            }
            else
            {
                try
                {
                    // Only FileNotFoundException is turned into that message. Any other load error
                    // propagates unchanged.
                    return this.Page.LoadControl(this.skinPath);
                }
                catch (System.IO.FileNotFoundException)
                {
                    throw new Exception("You must specify a skin.");
                }
            }
        }
    }
}
