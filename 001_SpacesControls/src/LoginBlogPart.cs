/*
 * Skinned control listing up to ten new login blogs from Cacher.GetNewLoginBlogs(10) in a control
 * named dlstNewLoginBlog, which may be a DataList or, in the compatibility path, a Repeater. An
 * ItemCreated handler on either one turns each bound row's Title and Account into a link that
 * opens the account's default site page in a new window.
 */
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Spaces;
using Wellalix.WebUI;
using Wellalix.Security;

namespace Spaces.Controls
{
    public class LoginBlogPart : SkinnedWebControl
    {
        DataList dlstUpdatedBlog;
        Repeater updateBlog;
        private string moduleName = "LoginBlogPart";
        public string ModuleName
        {
            get { return moduleName; }
        }
        private string skinFilename = "Layout/LoginBlogPart.ascx";

        public LoginBlogPart()
        {
            if (SkinFilename == null)
                SkinFilename = skinFilename;
        }
        /// <summary>
        /// The DataList is tried first and the method returns after binding it; the handler is
        /// attached before DataBind because items are created during binding.
        /// </summary>
        protected override void InitializeSkin(Control skin)
        {
            dlstUpdatedBlog = skin.FindControl("dlstNewLoginBlog") as DataList;
            if (dlstUpdatedBlog != null)
            {
                dlstUpdatedBlog.ItemCreated += new DataListItemEventHandler(dlstUpdatedBlog_ItemCreated);
                dlstUpdatedBlog.DataSource = Cacher.GetNewLoginBlogs(10);
                dlstUpdatedBlog.DataBind();
                return;
            }
            //兼容模式
            updateBlog = skin.FindControl("dlstNewLoginBlog") as Repeater;
            updateBlog.ItemCreated +=new RepeaterItemEventHandler(updateBlog_ItemCreated);
            updateBlog.DataSource = Cacher.GetNewLoginBlogs(10);
            updateBlog.DataBind();
        }

        void updateBlog_ItemCreated(object sender, RepeaterItemEventArgs e)
        {
            // Header, footer and separator items carry no data row, so only Item and
            // AlternatingItem are filled; the null check skips items created without a bound
            // DataRowView.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                DataRowView row = e.Item.DataItem as DataRowView;
                if (row != null)
                {
                    HyperLink lnkNewBlog = e.Item.FindControl("LnkNewBlog") as HyperLink;
                    // Formatting with {0} turns a null or DBNull title into an empty string before
                    // HTML encoding.
                    lnkNewBlog.Text = HttpUtility.HtmlEncode(string.Format("{0}", row["Title"]));
                    lnkNewBlog.NavigateUrl = Globals.GetSiteUrls().Default(row["Account"].ToString());
                    lnkNewBlog.Target = "_blank";

                }
            }
        }

        void dlstUpdatedBlog_ItemCreated(object sender, DataListItemEventArgs e)
        {
            // Same steps as the Repeater handler, for the DataList form of the skin.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                DataRowView row = e.Item.DataItem as DataRowView;
                if (row != null)
                {
                    HyperLink lnkNewBlog = e.Item.FindControl("LnkNewBlog") as HyperLink;
                    lnkNewBlog.Text = HttpUtility.HtmlEncode(string.Format("{0}", row["Title"]));
                    lnkNewBlog.NavigateUrl = Globals.GetSiteUrls().Default(row["Account"].ToString());
                    lnkNewBlog.Target = "_blank";

                }
            }
        }
    }

}
