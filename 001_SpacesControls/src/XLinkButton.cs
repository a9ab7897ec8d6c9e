/*
 * A LinkButton whose text comes from a resource key kept in view state. At PreRender, a non-empty
 * ResourceName replaces Text with the localized string, overriding any Text set earlier.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Spaces.Controls
{
    /// <summary>
    /// 继承于LinkButton,增加了资源文件语言配置属性。
    /// </summary>
    public class XLinkButton : LinkButton
    {
        public virtual string ResourceName
        {
            get
            {
                // Kept in ViewState so it survives postbacks; when unset it reads as an empty
                // string, which leaves Text alone.
                object res = this.ViewState["ResourceName"];
                if (res != null) return (string)res;
                return "";
            }
            set
            {
                this.ViewState["ResourceName"] = value;
            }
        }
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (!Globals.IsNullorEmpty(this.ResourceName))
            {
                this.Text = Globals.Text[this.ResourceName];
            }
        }
    }

}
