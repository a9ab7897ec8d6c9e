/*
 * Skinned club sidebar that shows the current club's name, description, creation date, member
 * count and logo. For signed-in visitors it also wires an apply link that opens the join page in a
 * popup through a client-side openWindow call. When there is no club, only the link logic runs and
 * the rest of the skin keeps its defaults.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Spaces;
using Spaces.Club;

namespace Spaces.Controls
{
	public class ClubDescPart : ClubSkinnedWebControl
	{

        private Literal ltlClubName;
        private Literal ltlClubDesc;
        private Literal ltlClubCreated;
        private Literal ltlMemberCount;
        private Literal ltlHits;
        private HyperLink lnkApply;
        private Image imgClubAvatar;

        private string skinFilename = "Layout/ClubDescPart.ascx";

		public ClubDescPart()
		{
            if (this.SkinFilename == null)
                this.SkinFilename = skinFilename;
        }

        protected override void InitializeSkin(Control skin)
        {
            ltlClubName = skin.FindControl("ltlClubName") as Literal;
            ltlClubDesc = skin.FindControl("ltlClubDesc") as Literal;
            ltlClubCreated = skin.FindControl("ltlClubCreated") as Literal;
            ltlMemberCount = skin.FindControl("ltlMemberCount") as Literal;
            ltlHits = skin.FindControl("ltlHits") as Literal;
            imgClubAvatar = skin.FindControl("imgClubAvatar") as Image;

            lnkApply = skin.FindControl("lnkApply") as HyperLink;
            if (lnkApply != null)
            {
                // The popup is wired only when a visitor is signed in and a club is known;
                // otherwise the link keeps the URL from the skin.
                if (this.IsAuthenticated && this.ClubInfo != null)
                {
                    string url = string.Format("{0}/System/JoinClub.aspx?ClubID={1}", Globals.ApplicationPath, ClubInfo.ClubID);
                    string js = "openWindow('{0}','{1}','{2}','{3}','{3}')";
                    // {3} appears twice, so the encoded club name fills both last arguments; e.g.
                    // club 12 named Go gives
                    // openWindow('<app>/System/JoinClub.aspx?ClubID=12','400','250','Go','Go').
                    string href = string.Format(js, url, 400, 250, HttpUtility.JavaScriptStringEncode(ClubInfo.Name));

                    // The href itself does nothing; the onclick script does the work.
                    lnkApply.NavigateUrl = "javascript://";
                    lnkApply.Attributes.Add("onclick", href);
                }
            }

            if (this.ClubInfo == null)
            {
                return;
            }

            // The club name is HTML-encoded before it is shown.
            ltlClubName.Text = HttpUtility.HtmlEncode(ClubInfo.Name);
            ltlClubDesc.Text= ClubInfo.Description;
            // The short date form follows the culture of the current thread.
            ltlClubCreated.Text = ClubInfo.Created.ToShortDateString();
            ltlMemberCount.Text = ClubInfo.MemberCount.ToString();
            // Hits always show this fixed text rather than a count.
            ltlHits.Text = "不详";
            imgClubAvatar.ImageUrl = ClubInfo.GetLogoUrl();
        }

        //申请加入群
        private void lnkApply_Click(object sender, EventArgs e)
        {
            if (!this.Page.User.Identity.IsAuthenticated)
            {
                SpacesContext.GoToLogin();
                return;
            }

            string username = this.Page.User.Identity.Name;
            Users.GetUserConfig(username);

            ClubMember member = new ClubMember();
            member.Account = username;
            member.MemberType = ClubMemberType.Member;
            member.ClubID = ClubInfo.ClubID;
            Clubs.Club_Join(member);
            SpacesContext.Current.Context.Response.Redirect(Globals.GetSiteUrls().ClubHome(ClubInfo.ClubID));
        }
    }
}
