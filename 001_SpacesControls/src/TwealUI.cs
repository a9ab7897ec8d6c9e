/*
 * Skinned control that only loads the Layout/TwealUI.ascx skin (unless another skin file was
 * already set) and exposes a fixed module name; its skin initialization does nothing.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Spaces.Controls {
    /// <summary>
    /// TwealUI 的摘要说明。
    /// </summary>
    public class TwealUI : SkinnedWebControl {

        /// <summary>
        /// Always returns "TwealUI", the value set in the field below.
        /// </summary>
        public string ModuleName {
            get {
                return moduleName;
            }
        }

        private string moduleName = "TwealUI";
        private string skinFilename = "Layout/TwealUI.ascx";

        public TwealUI() {
            if (SkinFilename == null) {
                SkinFilename = skinFilename;
            }            
        }

        /// <summary>
        /// 初始化皮肤
        /// </summary>
        /// <param name="skin"></param>
        protected override void InitializeSkin(Control skin) {
        }

    }
}
