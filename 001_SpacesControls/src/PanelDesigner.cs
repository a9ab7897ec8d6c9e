/*
 * Gives PartPanel its design-time look: GetDesignTimeHtml renders the panel into a string buffer
 * and returns that markup, or an empty string when the component is not a PartPanel. The error
 * override shows a placeholder made from a fixed message prefix and the exception's message.
 */
namespace Spaces.Controls
{
    using System;
    using System.IO;
    using System.Web.UI;
    using System.Web.UI.Design;

    public class PanelDesigner : ControlDesigner
    {
        private PartPanel wb;

        public override string GetDesignTimeHtml()
        {
            this.wb = this.Component as PartPanel;
            StringWriter writer = new StringWriter();
            if (this.wb != null)
            {
                HtmlTextWriter writer2 = new HtmlTextWriter(writer);
                this.wb.RenderControl(writer2);
            }
            return writer.ToString();
        }

        protected override string GetErrorDesignTimeHtml(Exception e)
        {
            string str = "创建控件时出错！" + e.Message;
            return base.CreatePlaceHolderDesignTimeHtml(str);
        }
    }
}
