/*
 * Skinned club control that shows one club activity. The activity id comes from the current
 * SpacesContext, and the activity is loaded for the current club. Its fields fill the skin's
 * literals, an organiser link and the page title of a MasterPageBase master. When the skin has a
 * member repeater, each member row gets a home page link, a message target and an avatar while the
 * repeater binds.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Spaces;
using Spaces.Club;

namespace Spaces.Controls
{
	public class ClubActivitiydetail : ClubSkinnedWebControl
	{
        UserConfig curUser;

        Literal ltlTitle;
        Literal ltlLaction;
        Literal ltlTime;
        Literal ltlContact;
        Literal ltlCharge;
        Literal ltlContent;
        HyperLink lnkOrganiger;
        Repeater rptMembers;

        private string skinFilename = "ClubActivitiydetail.ascx";

        public ClubActivitiydetail()
		{
            // A skin file set before construction is kept; the default name is used only when none
            // is set.
            if (this.SkinFilename == null)
                this.SkinFilename = skinFilename;
            // The signed-in visitor's config is loaded only for authenticated requests and stays
            // null otherwise.
            if (blogContext.Context.User.Identity.IsAuthenticated)
            {
                curUser = Users.GetUserConfig(blogContext.Context.User.Identity.Name);
            }
        }

        protected override void InitializeSkin(Control skin)
        {
            ltlTitle = skin.FindControl("ltlTitle") as Literal;
            ltlLaction = skin.FindControl("ltlLaction") as Literal;
            ltlTime = skin.FindControl("ltlTime") as Literal;
            ltlContact = skin.FindControl("ltlContact") as Literal;
            ltlCharge = skin.FindControl("ltlCharge") as Literal;
            ltlContent = skin.FindControl("ltlContent") as Literal;
            lnkOrganiger = skin.FindControl("lnkOrganiger") as HyperLink;
            rptMembers = skin.FindControl("rptMembers") as Repeater;
            // Binding runs right after the lookups, so every control found above is used at once;
            // only rptMembers is checked for null, in BindInfo.
            BindInfo();
        }

        private void BindInfo()
        {
            int id = SpacesContext.Current.ActivityID;
            Activity activity = Activities.GetActivity(ClubInfo.ClubID, id, true);

            MasterPageBase master = this.Page.Master as MasterPageBase;
            if (master != null)
            {
                master.PageTitle = activity.Title;
            }

            ltlTitle.Text = activity.Title;
            ltlLaction.Text = activity.Location;
            ltlTime.Text = activity.ActionTime.ToString();
            ltlContact.Text = activity.Contact;
            ltlCharge.Text = activity.Charge;
            ltlContent.Text = activity.Content;
            lnkOrganiger.Text = activity.Organiger;
            // The organiser name links to the space home page built from the activity's account.
            lnkOrganiger.NavigateUrl = Globals.GetSiteUrls().Default(activity.Account);

            if (rptMembers != null && activity.Members != null)
            {
                // The handler is attached before DataBind, so ItemCreated fires with DataItem set
                // for every bound row.
                rptMembers.ItemCreated += new RepeaterItemEventHandler(rptMembers_ItemCreated);
                rptMembers.DataSource = activity.Members;
                rptMembers.DataBind();
            }
        }

        void rptMembers_ItemCreated(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                ActivityMember member = e.Item.DataItem as ActivityMember;
                // DataItem is null when rows are rebuilt from view state on postback, so such rows
                // are left as they are.
                if (member == null)
                    return;

                HyperLink lnkHomePage = e.Item.FindControl("LnkHomePage") as HyperLink;
                if (lnkHomePage != null)
                {
                    // The nickname is HTML-encoded, and the link opens the member's home page in a
                    // new window.
                    lnkHomePage.Text = HttpUtility.HtmlEncode(member.NickName);
                    lnkHomePage.NavigateUrl =member.HomePage;
                    lnkHomePage.Target = "_blank";
                }

                SendMessage sendMsg = e.Item.FindControl("sendMsg") as SendMessage;
                if (sendMsg != null)
                {
                    sendMsg.ToUser = member.Account;
                }

                Image imgAvatar = e.Item.FindControl("AvatarImage") as Image;
                if (imgAvatar != null)
                {
                    imgAvatar.ImageUrl = member.AvatarUrl;
                    imgAvatar.ToolTip = member.NickName;
                }
            }
        }
	}
}
