/*
 * Hyperlink that writes only its Text, with no anchor tag, when NavigateUrl is null or empty;
 * Control returns the instance itself for IText.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using Spaces;

namespace Spaces.Controls
{
    public class LiteralOrLink : HyperLink, IText
    {
        public Control Control
        {
            get { return this; }
        }
        protected override void Render(HtmlTextWriter writer)
        {
            if (Globals.IsNullorEmpty(this.NavigateUrl))
            {
                writer.Write(Text);
                return;
            }
            base.Render(writer);
        }
    }
}
