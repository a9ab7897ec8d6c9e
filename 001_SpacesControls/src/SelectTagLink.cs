/*
 * Renders a link or a button whose click opens the tag selector page in a popup through the
 * client-side openWindow function. The constructor takes the language from the current context and
 * names SelectTags as the tag editor. Render builds the selector URL from these and writes
 * whichever element IsButton picks.
 */
namespace Spaces.Controls
{
    using System.ComponentModel;
    using System.Text;
    using System.Web.UI;

    public class SelectTagLink : Control
    {
        private bool isButton;
        private string language;
        private string tagEditor;
        /// <summary>
        /// Popup width and height passed to openWindow, 250 and 360 unless set.
        /// </summary>
        private int width = 250;
        private int height = 360;

        public SelectTagLink()
        {
            this.language = SpacesContext.Current.Language;
            this.tagEditor = "SelectTags";
        }

        /// <summary>
        /// The DefaultValue attributes only serve designers and serialization. The runtime defaults
        /// come from the field initializers and the constructor, so Language starts as the
        /// context's language.
        /// </summary>
        [Category("Appearance"), Description("以链接还是以按扭形式显示"), DefaultValue("false"), Bindable(true)]
        public bool IsButton
        {
            get
            {
                return this.isButton;
            }
            set
            {
                this.isButton = value;
            }
        }

        [DefaultValue("zh-CN"), Category("Appearance"), Description("语言"), Bindable(true)]
        public string Language
        {
            get
            {
                return this.language;
            }
            set
            {
                this.language = value;
            }
        }

        [Description("关联的标签输入控件"), DefaultValue("SelectTags"), Bindable(true), Category("Appearance")]
        public string TagEditor
        {
            get
            {
                return this.tagEditor;
            }
            set
            {
                this.tagEditor = value;
            }
        }

        public int Width { get { return width; } set { width = value; } }
        public int Height { get { return height; } set { height = value; } }
        protected override void Render(HtmlTextWriter writer)
        {
            // base.Render writes any child controls before the link or button.
            base.Render(writer);
            StringBuilder builder = new StringBuilder();
            // With TagEditor SelectTags and language zh-CN, the URL ends in
            // TagSelector.aspx?TagEditor=SelectTags&l=zh-CN. A null or empty language leaves out
            // the l parameter.
            string str = string.Format("{0}/include/TagSelector.aspx?TagEditor={1}", Globals.ApplicationPath, this.tagEditor);
            if (!string.IsNullOrEmpty(this.language))
            {
                str = str + "&l=" + this.language;
            }
            // Both forms use the same onclick script. Its last text argument is the popup title,
            // looked up under TagLnk_SelectTag, and the link or button caption comes from a
            // separate key.
            string onclick = string.Format("openWindow('{0}',{1},{2},'{3}',true);", new object[] { str, width, height, Globals.Text["TagLnk_SelectTag"] });
            if (!this.IsButton)
            {
                builder.AppendFormat("<a href=\"javascript:void(0);\" onclick=\"{0}\">{1}</a>", onclick, Globals.Text["TagLnk_Select"]);
            }
            else
            {
                builder.AppendFormat("<input type=\"button\" class=\"input\" onclick=\"{0}\" value=\"{1}\" />", onclick, Globals.Text["TagLnk_SelectTagBtn"]);
            }
            writer.Write(builder.ToString());
        }
    }
}
