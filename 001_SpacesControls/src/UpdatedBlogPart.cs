/*
 * Shows the ten spaces with the newest posts as links. The skin must contain a DataList named
 * dlstUpdatedBlog, or nothing is bound. The ItemCreated handler is attached before DataBind, so
 * each bound row fills its LnkUpdatedBlog link with the encoded title and the owner's home
 * address.
 */
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Spaces.Controls
{
    /// <summary>
    /// 最近更新的博客列表。
    /// </summary>
    public class UpdatedBlogPart : SkinnedWebControl
    {
        private DataList dlstUpdatedBlog;

        private string skinFilename = "Layout/UpdatedBlogPart.ascx";

        public UpdatedBlogPart()
        {
            // The base field is still null here, so this always sets the default skin. A value
            // assigned after construction replaces it.
            if (SkinFilename == null)
                SkinFilename = skinFilename;
        }

        protected override void InitializeSkin(Control skin)
        {
            dlstUpdatedBlog = skin.FindControl("dlstUpdatedBlog") as DataList;
            if (dlstUpdatedBlog != null)
            {
                dlstUpdatedBlog.ItemCreated += new DataListItemEventHandler(dlstUpdatedBlog_ItemCreated);
                dlstUpdatedBlog.DataSource = Cacher.GetNewUpdateBlog(10);
                dlstUpdatedBlog.DataBind();
            }
        }

        void dlstUpdatedBlog_ItemCreated(object sender, DataListItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                DataRowView row = e.Item.DataItem as DataRowView;
                // DataItem is not a DataRowView when items are rebuilt without binding, so those
                // items are left untouched.
                if (row != null)
                {
                    HyperLink lnkUpdatedBlog = e.Item.FindControl("LnkUpdatedBlog") as HyperLink;
                    // Encoded because Title comes from user data and is shown as link text.
                    lnkUpdatedBlog.Text = HttpUtility.HtmlEncode(string.Format("{0}", row["Title"]));
                    lnkUpdatedBlog.NavigateUrl = Globals.GetSiteUrls().Default(row["Account"].ToString());
                    lnkUpdatedBlog.Target = "_blank";
                }
            }
        }
    }
}
