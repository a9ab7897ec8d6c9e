// A small replacement, written from its callers, of the maker's library that can't be had
// (Wellalix.WebUI.HtmlPart).
namespace Wellalix.WebUI
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    /// <summary>
    /// The frame of one layout module: a div around the module that Modules.LoadModule puts into it,
    /// carrying the module name as ID and the size class as CssClass. A part that is not
    /// MultiInstance occurs once on the page, so its element id is the module name itself
    /// (what the layout script finds it by); otherwise it is the page-unique ClientID.
    /// </summary>
    [ToolboxData("<{0}:HtmlPart runat=\"server\"></{0}:HtmlPart>")]
    public class HtmlPart : WebControl, INamingContainer
    {
        private bool multiInstance = true;

        public HtmlPart()
            : base(HtmlTextWriterTag.Div)
        {
        }

        public bool MultiInstance
        {
            get { return multiInstance; }
            set { multiInstance = value; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (ID != null)
                writer.AddAttribute(HtmlTextWriterAttribute.Id, multiInstance ? ClientID : ID);
            if (ControlStyleCreated)
                ControlStyle.AddAttributesToRender(writer, this);
            Attributes.AddAttributes(writer);
        }
    }
}
