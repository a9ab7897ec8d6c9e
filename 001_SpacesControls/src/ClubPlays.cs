/*
 * Lists one club's activities in the skin's rptActivity repeater, one page at a time as set by the
 * ActivitiyPager control. InitializeSkin hooks ItemCreated before BindPlays calls DataBind, so
 * each bound row fills its title link, organiser link, status text and time from its Activity. The
 * query takes the club ID from ClubInfo and the page index and size from the pager.
 */
namespace Spaces.Controls
{
    using System.Collections.Generic;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using Spaces.Club;
    using Wellalix.WebUI;
    
    public class ClubPlays : ClubSkinnedWebControl
    {
        private UserConfig curUser;
        public ClubPlays()
        {
            if (this.SkinFilename == null)
            {
                this.SkinFilename = this.skinFilename;
            }
            if (blogContext.Context.User.Identity.IsAuthenticated)
            {
                curUser = Users.GetUserConfig(blogContext.Context.User.Identity.Name);
            }
        }

        string skinFilename = "ClubPlays.ascx";
        private Repeater rptPlays;
        private AspNetPager aPager;

        /// <summary>
        /// 初始化Skin
        /// </summary>
        /// <param name="skin"></param>
        protected override void InitializeSkin(Control skin)
        {
            rptPlays = skin.FindControl("rptActivity") as Repeater;
            aPager = skin.FindControl("ActivitiyPager") as AspNetPager;

            if (rptPlays != null)
            {
                // Attached before DataBind so the handler runs for every row created during
                // binding.
                rptPlays.ItemCreated += new RepeaterItemEventHandler(rptPlays_ItemCreated);
                BindPlays();
            }
        }

        void rptPlays_ItemCreated(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item ||
                e.Item.ItemType == ListItemType.AlternatingItem)
            {
                Spaces.Club.Activity activity = e.Item.DataItem as Spaces.Club.Activity;
                // DataItem is set only during data binding, so rows rebuilt from view state on
                // postback return here unchanged.
                if (activity == null)
                    return;
                Image imgStatus = e.Item.FindControl("imgStatus") as Image;
                Literal ltlStatus = e.Item.FindControl("ltlStatus") as Literal;
                HyperLink hlkTitle = e.Item.FindControl("lnkTitle") as HyperLink;
                HyperLink hlkOrganiger = e.Item.FindControl("lnkOrganiger") as HyperLink;
                Literal ltlTime = e.Item.FindControl("lnkTime") as Literal;
                // All five controls are used without null checks, so the repeater item template
                // must define each of them.
                imgStatus.Visible = false;
                ltlStatus.Text = GetStatusDesc(activity.Status);
                hlkTitle.Text = Utils.FormatLength(activity.Title, 30);
                hlkTitle.NavigateUrl = Globals.GetSiteUrls().ClubAcivityDetail(activity.ClubID, activity.ID);
                hlkOrganiger.Text = activity.Organiger;
                hlkOrganiger.NavigateUrl = Globals.GetSiteUrls().Default(activity.Account);
                // Two-digit year and a 24-hour clock.
                ltlTime.Text = activity.ActionTime.ToString("yy-MM-dd HH:mm");
            }
        }

        /// <summary>
        /// Maps three statuses to display text; any other status yields an empty string.
        /// </summary>
        private string GetStatusDesc(ActivityStatus activityStatus)
        {
            string desc = string.Empty;
            switch (activityStatus)
            {
                case ActivityStatus.Waiting:
                    desc = "进行中";
                    break;
                case ActivityStatus.WaitforRegStart:
                    desc = "报名中";
                    break;
                case ActivityStatus.End:
                    desc = "已结束";
                    break;
            }

            return desc;
        }

        private void BindPlays()
        { 
            ActivtiyQuery query = new ActivtiyQuery();
            query.ClubID = ClubInfo.ClubID;
            // The pager must exist in the skin; its current page index and page size drive the
            // query.
            query.PageIndex = aPager.CurrentPageIndex;
            query.PageSize = aPager.PageSize;
            List<Activity> list = Spaces.Club.Activities.SearchActivity(query);
            rptPlays.DataSource = list;
            rptPlays.DataBind();
        }
    }
}
