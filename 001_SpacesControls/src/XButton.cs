/*
 * Button whose caption comes from the site's text resources. ResourceName picks the entry and
 * defaults to "Button", and OnPreRender copies that entry into Text.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Spaces.Controls
{
    public class XButton : Button
    {
        private string resourceName="Button";

        [DefaultValue("")]
        [Bindable(true)]
        [Category("Appearance")]
        [Description("Gets or sets the name of the resource to display.")]
        public virtual string ResourceName
        {
            get
            {
                return this.resourceName;
            }
            set
            {
                this.resourceName = value;
            }
        }


        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Runs late in the page cycle, so it replaces any Text set earlier in markup or code
            // during the request.
            this.Text = Globals.Text[resourceName];
        }
    }
}
