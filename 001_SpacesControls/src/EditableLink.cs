/*
 * LiteralOrLink subclass holding two plain string properties, AjaxFunction and AjaxClientID; its
 * Render override is empty, so the control writes no markup at all, neither text nor link.
 */
using System.Web.UI.HtmlControls;
using System.Web.UI;
using Spaces;

namespace Spaces.Controls
{
    public class EditableLink:LiteralOrLink
    {
        private string _updateFunction;
        private string _ajaxID;

        public string AjaxFunction
        {
            get { return _updateFunction; }
            set { _updateFunction = value; }
        }

        public string AjaxClientID
        {
            get { return _ajaxID; }
            set { _ajaxID = value; }
        }


        protected override void Render(HtmlTextWriter writer)
        {
        }
    }
}
