/*
 * Footer control that loads the ClubFoot.ascx skin unless a skin file is already set, turns itself
 * and every hidden ancestor visible on load, and stops the page with a notice when the skin lacks
 * a DorsaniaVersion control named myblogVersion.
 */
using System;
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
    public class ClubFoot : ClubSkinnedWebControl
    {
        private string skinFilename = "ClubFoot.ascx";
        public ClubFoot()
        {
            if (SkinFilename == null)
                SkinFilename = skinFilename;
        }
        /// <summary>
        /// A control renders only when all its ancestors are visible, so each hidden parent up to
        /// the root is switched on before the base load runs.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {       
            //向上级控件集合找到本控件的父控件
            for (Control p = this; p != null; p = p.Parent)
                if (!p.Visible)
                    p.Visible = true;           
            base.OnLoad(e);
        }
        protected override void InitializeSkin(Control skin)
        {
            DorsaniaVersion bv = skin.FindControl("myblogVersion") as DorsaniaVersion;
            
            if (bv == null)
            {
                blogContext.Context.Response.Write("请尊重他人劳动成果,保留版权信息.....!<br>");
                blogContext.Context.Response.Write(VersionInfo.UserAgent);
                blogContext.Context.Response.End();
            }
        }
    }
}
