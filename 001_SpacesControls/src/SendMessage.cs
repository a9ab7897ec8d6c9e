/*
 * Renders one HtmlAnchor whose target depends on whether the visitor is signed in. An anonymous
 * visitor gets a link to the login page carrying the current raw URL as backUrl. A signed-in user
 * gets an onclick that calls the client-side openWindow with the system SendMessage page for
 * ToUser, plus Width, Height and Title. Text and Title both start as the same localized string.
 */
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Spaces;

namespace Spaces.Controls
{
    public class SendMessage : PlaceHolder
    {
        private string toUser = string.Empty;
        /// <summary>
        /// Default popup size in pixels, passed unchanged to openWindow.
        /// </summary>
        private int width = 420;
        private int height = 320;
        private string title = "";
        private string text = "";

        public SendMessage()
            : base()
        {
            this.Text = this.Title = Globals.Text["UI_SendMessage"];
        }

        public string ToUser
        {
            set
            {
                // "###" stands for the current context's account and is resolved when the property
                // is set, not when rendering.
                if (value == "###")
                {
                    this.toUser = SpacesContext.Current.Account;
                }
                else
                {
                    this.toUser = value;
                }
            }
            get
            {
                return toUser;
            }
        }

        public int Width
        {
            set
            {
                this.width = value;
            }
            get
            {
                return this.width;
            }
        }

        public int Height
        {
            set
            {
                this.height = value;
            }
            get
            {
                return this.height;
            }
        }

        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                this.title = value;
            }
        }

        public string Text
        {
            get
            {
                return this.text;
            }
            set
            {
                this.text = value;
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            if (!SpacesContext.Current.Context.User.Identity.IsAuthenticated)
            {
                // A link built from Login() plus "?backUrl=" with the current URL encoded, so
                // login can return here.
                HtmlAnchor hrefSend = new HtmlAnchor();
                hrefSend.InnerText = this.Text;
                string strUrl = Globals.GetSiteUrls().Login() + "?backUrl=" + System.Web.HttpUtility.UrlEncode(SpacesContext.Current.Context.Request.RawUrl);
                hrefSend.HRef = strUrl;
                this.Controls.Add(hrefSend);
            }
            else
            {
                HtmlAnchor hrefSend = new HtmlAnchor();
                hrefSend.InnerText = this.Text;
                // toUser is inserted as is, and an empty value gives "ToUser=" with nothing after
                // it.
                string Url = string.Format("{0}/system/SendMessage.aspx?ToUser={1}", Globals.ApplicationPath, toUser);
                // openWindow receives url, width, height, then Title twice, as both the fourth and
                // fifth arguments.
                hrefSend.Attributes.Add("onclick", string.Format("openWindow('{0}','{1}','{2}','{3}','{3}')", Url, this.Width, this.Height, this.Title));
                hrefSend.Attributes.Add("style", "cursor:pointer;");
                this.Controls.Add(hrefSend);
            }
        }
    }
}
