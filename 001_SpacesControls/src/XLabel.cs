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
                object obj1 = this.ViewState["ResourceName"];
                if (obj1 != null)
                {
                    return (string) obj1;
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
                string info = Globals.Text[ResourceName];
                writer.Write(info);
            }
        }
    }
}
