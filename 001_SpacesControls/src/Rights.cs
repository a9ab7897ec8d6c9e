namespace Spaces.Controls
{
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class Rights : WebControl
    {
        protected override void Render(HtmlTextWriter writer)
        {
            string str = "(C)Copyright 2004, ";
            string str2 = " All Rights Reserved.";
            writer.Write(str + "<a href=\"http://www.sample-portal.example/\">sample-portal.example</a>" + str2 + "<br>");
        }
    }
}
