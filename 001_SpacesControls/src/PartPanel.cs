/*
 * Panel that wraps its child controls in a titled box whose markup depends on the visitor's theme.
 * Render chooses between a nested-div layout and a nested-table layout. It writes the opening
 * markup with Title in its {0} slot, renders the children, then writes the matching closing
 * markup. Club pages, where ClubID is above zero, always get the div layout. GetSkinName works out
 * the theme from the current context.
 */
namespace Spaces.Controls
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    [ToolboxData("<{0}:PartPanel runat=\"server\"></{0}:PartPanel>")]
    public class PartPanel : Panel, INamingContainer
    {
        /// <summary>
        /// Empty by default, which leaves the header slot blank.
        /// </summary>
        private string title = "";
        /// <summary>
        /// Opening markup of the div layout; {0} takes the title, and the modwrap, partsmb and
        /// modulecontent divs stay open for the children.
        /// </summary>
        private const string If2007BeginTag = "<div class=\"modwrap\">\r\n        <div class=\"pheader\">\r\n            <div class=\"mod_trc\">\r\n            </div>\r\n            <div class=\"mod_tlc\">\r\n            </div>\r\n            <div class=\"modhead\">\r\n                <div class=\"partheader\">{0}</div></div></div> <div class=\"partsmb userdefineclass\">\r\n            <div class=\"modulecontent\">";
        /// <summary>
        /// Closes the three divs left open by If2007BeginTag.
        /// </summary>
        private const string If2007EndTag = "</div></div></div>";
        /// <summary>
        /// Closes the pad8 cell, its row and the partsmb table that msnStartTag leaves open.
        /// </summary>
        private const string msnEndTag = "<table width=\"100%\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\">\r\n<tr height=\"10\"><td></td></tr><tr height=\"1px\"><td></td></tr> </table></td></tr></table>";
        private const string msnStartTag = "<table cellspacing=\"0\" class=\"pheader\" border=\"0\" style=\"width: 100%\" height=\"22\">\r\n<tr>\r\n<td class=\"mod_tlc\" width=\"6\" nowrap>\r\n&nbsp;</td><td width=\"100%\" class=\"modhead\">\r\n<table cellspacing=\"0\" width=\"100%\" class=\"fixedTable partheader\" style=\"width: 100%\"><tr>\r\n<td id=\"\" class=\"bold ellipse partDetail\" nowrap><div class='ellipse'>{0}</div>\r\n</td><td class=\"partBuffer\" align=\"right\" nowrap></td></tr></table></td><td class=\"mod_trc\" width=\"6\" nowrap>&nbsp;</td></tr></table>\r\n<table Class=\"partsmb\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\" width=\"100%\" ><tr><td class=\"pad8\">\r\n<table height=\"6\"><tr><td></td></tr></table>";

        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                this.title = value;
            }
        }

        protected override void SetDesignModeState(System.Collections.IDictionary data)
        {
            base.SetDesignModeState(data);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // The theme name is lower-cased first, so a theme stored as IF2007 also selects the
            // div layout; every other theme gets the table layout.
            string skinName = this.GetSkinName().ToLower();
            string format;
            string closing;
            if (skinName == "if2007")
            {
                format = "<div class=\"modwrap\">\r\n        <div class=\"pheader\">\r\n            <div class=\"mod_trc\">\r\n            </div>\r\n            <div class=\"mod_tlc\">\r\n            </div>\r\n            <div class=\"modhead\">\r\n                <div class=\"partheader\">{0}</div></div></div> <div class=\"partsmb userdefineclass\">\r\n            <div class=\"modulecontent\">";
                closing = "</div></div></div>";
            }
            else
            {
                format = "<table cellspacing=\"0\" class=\"pheader\" border=\"0\" style=\"width: 100%\" height=\"22\">\r\n<tr>\r\n<td class=\"mod_tlc\" width=\"6\" nowrap>\r\n&nbsp;</td><td width=\"100%\" class=\"modhead\">\r\n<table cellspacing=\"0\" width=\"100%\" class=\"fixedTable partheader\" style=\"width: 100%\"><tr>\r\n<td id=\"\" class=\"bold ellipse partDetail\" nowrap><div class='ellipse'>{0}</div>\r\n</td><td class=\"partBuffer\" align=\"right\" nowrap></td></tr></table></td><td class=\"mod_trc\" width=\"6\" nowrap>&nbsp;</td></tr></table>\r\n<table Class=\"partsmb\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\" width=\"100%\" ><tr><td class=\"pad8\">\r\n<table height=\"6\"><tr><td></td></tr></table>";
                closing = "<table width=\"100%\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\">\r\n<tr height=\"10\"><td></td></tr><tr height=\"1px\"><td></td></tr> </table></td></tr></table>";
            }
            // This check runs after the theme choice, so on club pages it overrides whatever the
            // theme selected.
            if (SpacesContext.Current.ClubID > 0)
            {
                format = "<div class=\"modwrap\">\r\n        <div class=\"pheader\">\r\n            <div class=\"mod_trc\">\r\n            </div>\r\n            <div class=\"mod_tlc\">\r\n            </div>\r\n            <div class=\"modhead\">\r\n                <div class=\"partheader\">{0}</div></div></div> <div class=\"partsmb userdefineclass\">\r\n            <div class=\"modulecontent\">";
                closing = "</div></div></div>";
            }
            // Title is passed as an argument rather than as part of the format, so braces in it
            // print as they are.
            writer.Write(string.Format(format, this.title));
            // Only the children are rendered, not the panel's own tag, so the wrapper markup takes
            // the place of the panel's element.
            base.RenderChildren(writer);
            writer.Write(closing);
        }

        /// <summary>
        /// Starts from the default theme and takes the context's UserConfig theme when no account
        /// is set. A signed-in user's own session configuration overrides both.
        /// </summary>
        private string GetSkinName()
        {
            string theme = "default";
            SpacesContext current = SpacesContext.Current;
            if (string.IsNullOrEmpty(current.Account))
            {
                theme = current.UserConfig.Theme;
            }
            if (current.Context.User.Identity.IsAuthenticated)
            {
                theme = Users.GetUserConfigBySession().Theme;
            }
            return theme;
        }
    }
}
