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
            int intFromQueryString = SpacesContext.GetIntFromQueryString(base.blogContext.Context, "PhotoID");
            if (intFromQueryString != -1)
            {
                Photo photo = Photos.GetPhoto(intFromQueryString);
                if (photo != null)
                {
                    Image image = skin.FindControl("imgShow") as Image;
                    if (image != null)
                    {
                        image.ImageUrl = string.Format("{0}/{1}/{2}/{3}", new object[] { Config.GetConfig().PhotosUrl, base.blogContext.Account, photo.CategoryID, photo.Image });
                    }
                    Literal literal = skin.FindControl("Title") as Literal;
                    literal.Text = System.Web.HttpUtility.HtmlEncode(photo.Title);
                    Literal literal2 = skin.FindControl("Author") as Literal;
                    literal2.Text = System.Web.HttpUtility.HtmlEncode(base.blogContext.UserConfig.NickName);
                    Literal literal3 = skin.FindControl("DateAdded") as Literal;
                    literal3.Text = photo.Created.ToString();
                    Literal literal4 = skin.FindControl("Description") as Literal;
                    literal4.Text = System.Web.HttpUtility.HtmlEncode(photo.Detail);
                }
            }
        }
    }
}
