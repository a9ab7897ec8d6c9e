/*
 * Control that renders a site text resource chosen by ResourceName and writes nothing when the
 * name is empty.
 */
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Spaces.Controls
{
    public class XLabel : WebControl
    {
        [DefaultValue("")]
        [Bindable(true)]
        [Category("Appearance")]
        [Description("Gets or sets the name of the resource to dispaly.")]
        public virtual string ResourceName
        {
            get
            {
                // Stored in ViewState so that a name set in code persists across postbacks. An
                // unset name reads as "".
                object name = this.ViewState["ResourceName"];
                if (name != null)
                {
                    return (string) name;
                }
                return "";
            }
            set
            {
                this.ViewState["ResourceName"] = value;
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(ResourceName))
            {
                // The resource text is written as it is, without HTML encoding.
                string info = Globals.Text[ResourceName];
                writer.Write(info);
            }
        }
    }
}
