/*
 * Shows the rating detail of the current post: its title link, date, total score, a width-scaled
 * bar for its best rank, a list of raters and a per-rank count of people. InitializeSkin looks up
 * the skin controls and loads one page of detail through Blogs.GetRankDetail, using the pager's
 * page index and size. It then sets up the pager and calls BindRanks to fill the controls, while
 * the two ItemCreated handlers format each repeater row.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Wellalix.WebUI;
using Spaces;

namespace Spaces.Controls
{
    public class EntityRating : SkinnedWebControl
    {
        private string skinFilename = "EntityRating.ascx";

        private UserConfig UserConfig;

        //判断是否为管理员
        private bool IsAdministrator;
        private Repeater rptRatings;
        private HtmlGenericControl curRank;
        private Repeater rptRankInfo;
        private Label lblTotalPoint;
        private HyperLink TitleUrl;
        private Literal Posted;
        private AspNetPager RankPager;

        private RankDetail entry;

        public EntityRating()
        {
            if (SkinFilename == null)
                SkinFilename = skinFilename;

            this.UserConfig = this.blogContext.UserConfig;
            // True when the signed-in name equals the account that owns the current space.
            IsAdministrator = this.blogContext.Context.User.Identity.Name == this.UserConfig.Account;
        }

        protected override void InitializeSkin(Control skin)
        {
            rptRatings = skin.FindControl("rptRatings") as Repeater;
            rptRankInfo = skin.FindControl("rptRankInfo") as Repeater;

            curRank = skin.FindControl("curRank") as HtmlGenericControl;
            lblTotalPoint = skin.FindControl("lblTotalPoint") as Label;
            TitleUrl = skin.FindControl("TitleUrl") as HyperLink;
            Posted = skin.FindControl("Posted") as Literal;
            RankPager = skin.FindControl("RankPager") as AspNetPager;
            RankQuery query = new RankQuery();

            // The query is built from the pager's state before the fetch, and TotalRecords is read
            // back after Blogs.GetRankDetail so the pager can work out its page count.
            query.PageIndex = RankPager.CurrentPageIndex;
            query.PageSize = RankPager.PageSize;
            query.EntityID = this.blogContext.PostID; 

            this.entry = Blogs.GetRankDetail(query);
            RankPager.RecordCount = query.TotalRecords;
            // The pager's URL pattern is the post's rank-detail address with a Page query
            // parameter appended.
            RankPager.Pattern = Globals.GetSiteUrls().RankDetail(this.blogContext.Account, this.blogContext.PostID) + "?Page=-9999";

            BindRanks();
        }

        private void BindRanks()
        {
            TitleUrl.Text = entry.Title;
            TitleUrl.NavigateUrl = Globals.GetSiteUrls().BlogView(this.blogContext.Account, entry.EntityID);

            Posted.Text = entry.DateAdded.ToString("yyyy-MM-dd HH:mm");

            lblTotalPoint.Text = string.Format("总分:{0}", entry.TotalPoint);
            // Utils.RankToWidth turns the best rank into a pixel width for the bar, giving a style
            // of the form width:Npx.
            string strStyle = string.Format("width:{0}px", Utils.RankToWidth(entry.BestMaxOfRank));

            // Any existing style is removed first so that the attribute collection holds a single
            // style entry.
            curRank.Attributes.Remove("style");
            curRank.Attributes.Add("style", strStyle);
            if (rptRatings != null)
            {
                // Handlers are attached before DataBind because ItemCreated fires during binding,
                // which is the only point where each row's DataItem is set.
                this.rptRatings.ItemCreated += new RepeaterItemEventHandler(rptRatings_ItemCreated);

                this.rptRatings.DataSource = entry.Items;
                this.rptRatings.DataBind();
            }


            if (rptRankInfo != null)
            {
                this.rptRankInfo.ItemCreated += new RepeaterItemEventHandler(rptRankInfo_ItemCreated);

                this.rptRankInfo.DataSource = entry.Ranks;
                this.rptRankInfo.DataBind();
            }
        }

        private void rptRatings_ItemCreated(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item ||
                e.Item.ItemType == ListItemType.AlternatingItem)
            {
                RankItem item = e.Item.DataItem as RankItem;
                if (item == null)
                    return;
                HyperLink lnkName = e.Item.FindControl("lnkName") as HyperLink;
                // The nickname is HTML-encoded before it becomes link text, and the link opens the
                // rater's default page in a new window.
                lnkName.Text = HttpUtility.HtmlEncode(item.NickName);
                lnkName.NavigateUrl = Globals.GetSiteUrls().Default(item.Account);
                lnkName.Target = "_blank";
                System.Web.UI.WebControls.Image imgAvatar = e.Item.FindControl("imgAvatar") as System.Web.UI.WebControls.Image;
                // Raters without an avatar get the site's default image; otherwise the path is
                // BlogAlbumUrl/account/Avatar/file.
                if (string.IsNullOrEmpty(item.AvatarImage))
                {
                    imgAvatar.ImageUrl = string.Format("{0}/images/AvatarImage.gif", Globals.ApplicationPath);
                }
                else
                {
                    imgAvatar.ImageUrl = string.Format("{0}/{1}/Avatar/{2}", Config.GetConfig().BlogAlbumUrl, item.Account, item.AvatarImage);
                }
                imgAvatar.AlternateText = item.NickName;
                Literal DateUpdated = e.Item.FindControl("DateUpdated") as Literal;
                DateUpdated.Text = item.DateUpdated.ToString("yyyy-MM-dd HH:mm");
                HtmlGenericControl divRank = e.Item.FindControl("divRank") as HtmlGenericControl;

                // Each rater's own rank is drawn as a bar RankToWidth pixels wide, with a tooltip
                // of the rank followed by 星.
                string strStyle = string.Format("width:{0}px", Utils.RankToWidth(item.Rank));
                divRank.Attributes.Add("style", strStyle);
                divRank.Attributes.Add("title", item.Rank + "星");
            }
        }

        private void rptRankInfo_ItemCreated(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                HtmlGenericControl divRank = e.Item.FindControl("divRank") as HtmlGenericControl;
                Literal ltlNumOfPeople = e.Item.FindControl("ltlNumOfPeople") as Literal;
                // Rows whose skin lacks either control are left untouched, and the DataItem is
                // cast directly, so each bound item must be a RankInfo.
                if (divRank != null && ltlNumOfPeople != null)
                {
                    RankInfo info = (RankInfo)e.Item.DataItem;
                    string strStyle = string.Format("width:{0}px", Utils.RankToWidth(info.Rank));

                    divRank.Attributes.Add("style", strStyle);
                    divRank.Attributes.Add("title", info.Rank + "星");
                    ltlNumOfPeople.Text = info.NumOfPeople.ToString();
                }
            }
        }

    }
}
