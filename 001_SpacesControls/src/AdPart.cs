/*
 * Writes the site-wide ad markup from the site settings inside a frame chosen by the space's
 * theme, or writes nothing when the configured license type is 1 or more. The theme is lower-cased
 * once. A null or "msn" theme gets the table frame (BeginTag and EngTag), "newtheme" or "if2007"
 * gets the div frame (If2007BeginTag and If2007EndTag), and any other theme gets the ad markup
 * with no frame. Each theme test appears once before the ad and once after it, so the opening and
 * closing pieces must stay paired.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Spaces.Controls
{
    public class AdPart : WebControl
    {
        /// <summary>
        /// Format string: {0} takes the header text, which Render passes as an empty string.
        /// </summary>
        private const string BeginTag = @"<table cellspacing=""0"" class=""pheader"" border=""0"" style=""width: 100%"" height=""22"">
<tr>
<td class=""mod_tlc"" width=""6"" nowrap>
&nbsp;</td><td width=""100%"" class=""modhead"">
<table cellspacing=""0"" width=""100%"" class=""fixedTable partheader"" style=""width: 100%""><tr>
<td   class=""bold ellipse partDetail"" nowrap><div class='ellipse'>{0}</div>
</td><td class=""partBuffer"" align=""right"" nowrap></td></tr></table></td><td class=""mod_trc"" width=""6"" nowrap>&nbsp;</td></tr></table>
</div><table Class=""partsmb"" border=""0"" cellpadding=""0"" cellspacing=""0"" width=""100%"" ><tr><td class=""pad8"">
<table height=""6""><tr><td></td></tr></table>";

        private const string EngTag = @"<table width=""100%"" border=""0"" cellpadding=""0"" cellspacing=""0"">
<tr height=""10""><td></td></tr><tr height=""1px""><td></td></tr> </table></td></tr></table>";

        private const string If2007BeginTag = @"<div class=""modwrap"">
        <div class=""pheader"">
            <div class=""mod_trc"">
            </div>
            <div class=""mod_tlc"">
            </div>
            <div class=""modhead"">
                <div class=""partheader"">{0}</div></div></div> <div class=""partsmb userdefineclass"">
            <div class=""modulecontent""><div class=""modbody"">";

        /// <summary>
        /// Closes the four divs still open after If2007BeginTag: modwrap, partsmb, modulecontent
        /// and modbody.
        /// </summary>
        private const string If2007EndTag = @"</div></div></div></div>";

        public AdPart()
        {

        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (Config.GetConfig().LicenseType>=1)
            {
                return;
            }
            string theme = SpacesContext.Current.UserConfig.Theme;
            string head = "";

            if (theme != null)
            {
                theme = theme.ToLower();
            }

            if (theme == null || theme == "msn")
            {
                head = "";
                writer.Write(string.Format(BeginTag, head));
            }

            if (theme == "newtheme" || theme == "if2007")
            {
                writer.Write(string.Format(If2007BeginTag, head));
            }

            writer.Write(Globals.GetSiteSettings().PublicAD);


            if (theme == null || theme == "msn")
            {
                writer.Write(EngTag);
            }

            if (theme == "newtheme" || theme == "if2007")
            {
                writer.Write(If2007EndTag);
            }        

            // Runs after the ad output, so the control's own element and any children follow the
            // framed ad.
            base.Render(writer);
        }
    }
}
