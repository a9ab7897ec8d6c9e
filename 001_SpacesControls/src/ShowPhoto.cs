/*
 * Shows one photo chosen by the PhotoID query parameter. When the helper returns -1 or
 * Photos.GetPhoto finds nothing, the skin is left untouched. Otherwise the image URL is built from
 * the configured photos URL, the blog account, the photo's category and its file name, and the
 * title, author nickname, date and description literals are filled.
 */
namespace Spaces.Controls
{
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class ShowPhoto : SkinnedWebControl
    {
        private string skinFilename = "ShowPhoto.ascx";

        public ShowPhoto()
        {
            if (base.SkinFilename == null)
            {
                base.SkinFilename = this.skinFilename;
            }
        }

        protected override void InitializeSkin(Control skin)
        {
            int photoID = SpacesContext.GetIntFromQueryString(base.blogContext.Context, "PhotoID");
            if (photoID != -1)
            {
                Photo photo = Photos.GetPhoto(photoID);
                if (photo != null)
                {
                    Image imgShow = skin.FindControl("imgShow") as Image;
                    if (imgShow != null)
                    {
                        // For category 7 and file a.jpg this gives the photos URL followed by
                        // /account/7/a.jpg.
                        imgShow.ImageUrl = string.Format("{0}/{1}/{2}/{3}", new object[] { Config.GetConfig().PhotosUrl, base.blogContext.Account, photo.CategoryID, photo.Image });
                    }
                    Literal title = skin.FindControl("Title") as Literal;
                    // Title, nickname and description are HTML-encoded before display.
                    title.Text = System.Web.HttpUtility.HtmlEncode(photo.Title);
                    Literal author = skin.FindControl("Author") as Literal;
                    author.Text = System.Web.HttpUtility.HtmlEncode(base.blogContext.UserConfig.NickName);
                    Literal dateAdded = skin.FindControl("DateAdded") as Literal;
                    // The date uses DateTime's default string form for the current culture.
                    dateAdded.Text = photo.Created.ToString();
                    Literal description = skin.FindControl("Description") as Literal;
                    description.Text = System.Web.HttpUtility.HtmlEncode(photo.Detail);
                }
            }
        }
    }
}
