/*
 * Loads the plug named by PlugID and adds it as a child when child controls are created. A null
 * PlugID adds nothing.
 */
using System;

using System.Web.UI;
using System.Web.UI.WebControls;

using System.Security.Permissions;

namespace Spaces.Controls
{
    public class PlugHolder : WebControl
    {
        private string plugID;

        public string PlugID
        {
            get { return this.plugID; }
            set { this.plugID = value; }
        }


        protected override void CreateChildControls()
        {
            if (this.plugID != null)
            {
                // With no colon, the whole value names the plug. Otherwise tmps[1] is the name and
                // every part after the first is a parameter, so "a:b:c" loads b with parameters b
                // and c.
                string[] tmps = this.plugID.Split(':');
                if (tmps.Length > 1)
                {
                    string[] parameter = new string[tmps.Length - 1];
                    Array.Copy(tmps, 1, parameter, 0, tmps.Length - 1);
                    Control control = UserPlug.LoadPlug(tmps[1], parameter);
                    this.Controls.Add(control);
                }
                else
                {
                    Control control = UserPlug.LoadPlug(tmps[0]);
                    this.Controls.Add(control);
                }
            }
        }
    }
}
