/*
 * Shows the category list from the blog context's user configuration through a skin control. The
 * constructor keeps any skin file already assigned and otherwise falls back to the layout skin,
 * and it caches the configuration; InitializeSkin then binds that configuration's BlogCategories
 * to the UserBlogCategory repeater.
 */
namespace Spaces.Controls
{
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class BlogCategoryPart : SkinnedWebControl
    {
        private string moduleName = "BlogCategoryPart";
        private string skinFilename = "Layout/BlogCategoryPart.ascx";
        private Repeater UserBlogCategory;
        private UserConfig UserConfig;

        public BlogCategoryPart()
        {
            if (base.SkinFilename == null)
            {
                base.SkinFilename = this.skinFilename;
            }
            this.UserConfig = base.blogContext.UserConfig;
        }

        protected override void InitializeSkin(Control skin)
        {
            this.UserBlogCategory = skin.FindControl("UserBlogCategory") as Repeater;
            // A skin without this repeater renders no category list and raises no error.
            if (this.UserBlogCategory != null)
            {
                this.UserBlogCategory.DataSource = this.UserConfig.BlogCategories;
                this.UserBlogCategory.DataBind();
            }
        }

        public string ModuleName
        {
            get
            {
                return this.moduleName;
            }
        }
    }
}
