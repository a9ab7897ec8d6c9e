/*
 * HyperLink that drops its own id attribute from the rendered markup and can take its text from a
 * resource key.
 */
using System;
using System.IO;
using System.Web.UI;
namespace Spaces.Controls {
    public class Href : System.Web.UI.WebControls.HyperLink {
        /// <summary>
        /// 渲染
        /// </summary>
        /// <param name="writer"></param>
        protected override void Render(HtmlTextWriter writer) {
            // The base markup is rendered into a buffer first, so the id="ClientID" attribute can
            // be cut out as plain text before writing.
            StringWriter st = new StringWriter();
            HtmlTextWriter tw = new HtmlTextWriter(st);
            base.Render(tw);
            string removeStr = string.Format(" id=\"{0}\"", this.ClientID);
            string result = st.ToString().Replace(removeStr, "");
            writer.Write(result);
        }

        #region ResourceName
        /// <summary>
        /// 资源文件对应的键，启用属性后将替换文本
        /// </summary>
        [System.ComponentModel.Category("Appearance"), System.ComponentModel.Description("Gets or sets the name of the resource to display."), System.ComponentModel.DefaultValue(""), System.ComponentModel.Bindable(true)]
        public virtual string ResourceName {
            get {
                // Stored in view state so it survives postbacks; an unset key reads as an empty
                // string.
                object objResourceName = ViewState["ResourceName"];
                if (objResourceName != null)
                    return (string)objResourceName;
                else
                    return "";
            }
            set { ViewState["ResourceName"] = value; }
        }
        #endregion

        protected override void OnPreRender(System.EventArgs e) {
            base.OnPreRender(e);
            // Text is replaced in PreRender, so a non-empty ResourceName overrides any text set
            // earlier.
            if (!Globals.IsNullorEmpty(ResourceName))
                this.Text = Globals.Text[ResourceName];
        }

    }
}
