/*
 * Fills in a club page's master-page skin from the current club: a theme stylesheet link, optional
 * custom inline CSS and an HTML-encoded page title. InitializeSkin stores SpacesContext.Current in
 * blogContext and looks up the userStyle literal first. It then stops if no club is in context, so
 * the literals keep whatever the skin file holds.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using SpacesClub = Spaces.Club;

namespace Spaces.Controls
{
	public class ClubCommTemplate : MasterPageBase
	{
        private bool editMode;

        private string layout;
        private Literal ManageHelp;
        private Literal ManageCss;
        public bool IsAdministrator = false;

        public HttpCookie limitsCookie;
        public SpacesContext blogContext;
        private Literal userStyle;
        private Literal PageTitle;
        private Literal ManageJs;
        protected override void InitializeSkin(Control skin)
        {
            blogContext = SpacesContext.Current;

            this.userStyle = skin.FindControl("userStyle") as Literal;

            SpacesClub.ClubInfo club = SpacesContext.Current.ClubInfo;
            // With no club, the method returns here: blogContext and userStyle are already
            // assigned, but no literal has been written.
            if (club == null)
                return;

            if (userStyle != null)
            {
                // Falls back to "green" when the club has no layout. For example, Theme "blue"
                // gives href "{club skin path}/Style/blue/color.css" with title "blue".
                string skinName = "green";
                if (club.Layout != null)
                    skinName = club.Layout.Theme;
                userStyle.Text = string.Format("<link rel=\"stylesheet\" href=\"{0}/Style/{1}/color.css\" id=\"theme\" title=\"{1}\" type=\"text/css\">"
                    , Globals.GetClubSkinPath(), skinName);
            }


            Literal TweakUIStyle = skin.FindControl("TweakUIStyle") as Literal;
            if (TweakUIStyle != null && club.Layout != null && !string.IsNullOrEmpty(club.Layout.Style))
            {
                // Turning "</" into "<\/" stops the custom CSS from containing a closing tag such
                // as </style>, which would end the style block early.
                TweakUIStyle.Text = string.Format("<style>{0}</style>", club.Layout.Style.Replace("</", "<\\/"));
            }


            PageTitle = skin.FindControl("PageTitle") as Literal;
            if (PageTitle != null)
            {
                // The club name is HTML-encoded before it becomes the page title.
                PageTitle.Text = HttpUtility.HtmlEncode(club.Name);
            }

        }
    }
}
