/*
 * Renders the time elapsed since the request started, in seconds with three decimals (1.23456
 * becomes 1.235), inside the localized PageTimeSpent text.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System;

namespace Spaces.Controls
{



    public class PageTime : WebControl
    {
        protected override void Render(HtmlTextWriter writer)
        {
            TimeSpan ts = System.DateTime.Now - SpacesContext.Current.RequestStartTime;

            writer.Write(string.Format(Globals.Text["PageTimeSpent"], (ts.TotalSeconds).ToString("0.000")));
        }
    }
}
