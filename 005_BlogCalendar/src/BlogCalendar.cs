/*
 * Renders one month of a blog's posts as an HTML calendar table, inside header and footer markup
 * chosen by the user's theme. Render picks the month from a "d" query parameter, or today if there
 * is none, and stores it in the dDate field. GetCalendarDv then reads that field to load the post
 * days for that month and cache them, so it must run only after dDate is set. Days with a post
 * become links to that post. The previous and next arrows rebuild the current URL with a new d
 * value, and Globals supplies the wrapper fragments.
 */
using System;
using System.Data;
using System.Timers;
using System.Web;
using System.Web.Caching;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using System.Xml.XPath;
using System.Xml.Xsl;
using Spaces;
using Spaces.Controls;
using Spaces.Common;

namespace BlogCalendar
{
    [Plug("BlogCalendar", "博客日历", "按日历输出写博客的日期 sample (http://sample.example)")]
	public class BlogCalendar : WebControl
	{
	    /// <summary>
	    /// Shared state between Render and GetCalendarDv: Render overwrites it on every call before
	    /// the query runs.
	    /// </summary>
	    DateTime dDate = DateTime.Now;
		public BlogCalendar(){

		}

		protected override void Render(HtmlTextWriter writer)
        {

            // Theme is compared in lowercase; a null theme or "msn" gets the BeginTag wrapper,
            // "newtheme" or "if2007" gets the div wrapper, and any other theme gets no wrapper at
            // all.
            UserConfig usercongif = SpacesContext.Current.UserConfig;
            string BlogCalendarTitle = "博客日历";
            string theme = usercongif.Theme;
            if (theme != null)
                theme = theme.ToLower();
            if (theme == null || theme == "msn")
            {
                writer.Write(string.Format(Globals.BeginTag, BlogCalendarTitle));
            }
            if (theme == "newtheme" || theme == "if2007")
            {
                writer.Write(string.Format(Globals.If2007BeginTag, BlogCalendarTitle));
            }

            // Indexed directly by day of month (1..31), so index 0 is never written by the post
            // loop; empty string marks a day with no post.
            string[] days = new string[32];
            for (int i = 0; i < days.Length; i++)
                days[i] = String.Empty;
            string[] blogids = new string[32];
            for (int i = 0; i < blogids.Length; i++)
                blogids[i] = String.Empty;

            dDate = DateTime.Today;
            try
            {
                string urls = HttpContext.Current.Request.RawUrl.ToString();

                DateTime tDate = dDate;
                // Only the first match counts, and "?d=" is preferred over "&d=".
                int dPos = urls.IndexOf("?d=");
                if (dPos == -1)
                    dPos = urls.IndexOf("&d=");
                if (dPos != -1)
                {
                    // Takes the text after the first "?d=" or "&d=" up to the next '&'. A value
                    // Convert.ToDateTime rejects throws out of Render.
                    urls = urls.Substring(dPos + 3); //获取参数
                    if (urls.IndexOf('&') != -1)
                        urls = urls.Substring(0, urls.IndexOf('&'));
                    tDate = Convert.ToDateTime(urls);
                }
                // Keeps today's day number but clamps it to the target month's length, e.g. today
                // the 31st and d=2024-2 gives Math.Min(31, 29) = 29, so "2024-2-29"; this day is
                // later used to highlight a cell.
                urls = tDate.Year.ToString() + "-" + tDate.Month.ToString() + "-" + Math.Min(dDate.Day, DateTime.DaysInMonth(tDate.Year, tDate.Month)).ToString();
                dDate = DateTime.Parse(urls); //为安全起见 转换一次

            }
            catch
            {
                throw;
            }

            DataView tdv = GetCalendarDv();

            foreach (DataRowView dr in tdv)
            {
                // If a day has several posts, the row visited last in the view wins for both the
                // id and the title.
                blogids[(int)dr["tday"]] = dr["id"].ToString();
                days[(int)dr["tday"]] = dr["title"].ToString();
            }

            int DayCounts;
            // DayCounts bounds the cell loop; February gets 29 days whenever the year divides by
            // 4.
            if (dDate.Month ==1 ||dDate.Month==3||dDate.Month==5||dDate.Month==7||dDate.Month==8||dDate.Month==10||dDate.Month==12 ) 
                DayCounts = 31; //大月
            else if (dDate.Month==4||dDate.Month==6||dDate.Month==9||dDate.Month==11)
                DayCounts = 30; //小月
            else if (dDate.Month==2)
            {
                if ((dDate.Year%4)==0) DayCounts = 29; //闰年
                else DayCounts = 28;
            }
            else DayCounts = 30;  //防止 null

            // Takes the weekday of the 2nd and maps it so startCol is day 1's 1-based column with
            // Sunday as column 1, e.g. the 2nd on a Sunday gives startCol 7 (the 1st is Saturday),
            // and the 2nd on a Monday gives 1.
            DayOfWeek wd = dDate.AddDays(-(dDate.Day - 2)).DayOfWeek;
            int startCol = wd == DayOfWeek.Sunday ? 7 : (int)wd;

            string uf;
            // Cuts the URL at the first "?d=" or "&d=", which drops everything after it, then
            // appends the right separator, e.g. "/b.aspx?x=1&d=2024-5" becomes "/b.aspx?x=1&d=".
            uf = HttpContext.Current.Request.RawUrl.ToString();
            if (uf.IndexOf("?d=") != -1)
                uf = uf.Substring(0, uf.IndexOf("?d="));   //先切割一次
            if (uf.IndexOf("&d=") != -1)
                uf = uf.Substring(0, uf.IndexOf("&d="));  //再切割一次 只保留参数
            if (uf.IndexOf('?') != -1)
                uf += "&d=";
            else
                uf += "?d=";
            // The raw URL text is HTML-encoded before it is placed inside the href attribute.
            string encodedUf = HttpUtility.HtmlEncode(uf);
            // AddMonths rolls the year over, so December 2024 links to "2025-1" and January links
            // back to the previous December.
            string nextlink = String.Format("<a href=\"{0}{1}-{2}\"><b>>></b></a>", encodedUf, dDate.AddMonths(1).Year, dDate.AddMonths(1).Month);
            string prelink = String.Format("<a href=\"{0}{1}-{2}\"><b><<</b></a>", encodedUf, dDate.AddMonths(-1).Year, dDate.AddMonths(-1).Month);

            writer.Write("<table width=\"100%\" border=\"0\" align=\"center\" cellpadding=\"0\" cellspacing=\"0\">");
            writer.Write("<tr><td align=\"center\" colspan=\"7\"><table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" width=\"100%\"><tr>");
            writer.Write("<td height=\"22\" align=\"left\">" + prelink);
            writer.Write("</td><td align=\"center\"><b>" + dDate.Month+"月 - "+dDate.Year+"年</b></td>"+ "<td  align=\"right\">" + nextlink);
            writer.Write("</td></tr></table></td>");
            writer.Write("</td></tr>");

            writer.Write("<tr><td align=\"center\" colspan=\"7\"><hr size=1></td></tr>");
            
            writer.Write("<tr>" +
                       "<td align=\"center\"><b>日</b></td>" +
                       "<td align=\"center\">一</td>" +
                       "<td align=\"center\">二</td>" +
                       "<td align=\"center\">三</td>" +
                       "<td align=\"center\">四</td>" +
                       "<td align=\"center\">五</td>" +
                       "<td align=\"center\"><b>六</b></td>" +
                       "</tr>");
            // When startCol is 1, no row is opened here, because the day loop opens it on its
            // first cell.
            if (startCol != 1)
            {
                writer.Write("<TR>");
                for (int i = 1; i < startCol; i++)
                {
                    writer.Write("<TD> </TD>");
                }
            }

            int k;
             
            // Holds the 1-based column of the next cell; it reaches 7 at Saturday, closes the row,
            // and wraps back to 1.
            int lastday = startCol;

            for (int i = 1; i <= DayCounts; i++)
            {
                if (lastday == 1)
                {//每周的第一天 
                    writer.Write("<TR>");
                }
                if (i == dDate.Day)
                {
                    // The grey background marks the selected day only when the shown month is the
                    // current month.
                    if (dDate.Month == DateTime.Now.Month && dDate.Year == DateTime.Now.Year)  //今天
                    {
                        writer.Write("<TD BGCOLOR=#eeeeee height=18 align=center>");
                    }
                    else
                    {
                        writer.Write("<TD height=18 align=center>");
                    }
                }
                else
                    writer.Write("<TD height=18 align=center>");

                // Plain number for days without a post; otherwise a bold link whose tooltip is the
                // encoded post title.
                if (blogids[i] == "")
                    writer.Write("" + i + "");
                else
                {
                    writer.Write("<A HREF=\"" + Spaces.Globals.GetSiteUrls().BlogView(SpacesContext.Current.Account, Convert.ToInt32(blogids[i])) + "\" title=\"" + HttpUtility.HtmlEncode(days[i]) + "\"><B>" + i + "</B></A>");
                }
                writer.Write("</TD>");
                if (lastday == 7)
                { //每周的最后一天
                    writer.Write("</TR>");
                    lastday = 0;
                }
                lastday++;
            }
            // Pads the last week with blank cells up to column 7 and closes it; if the month ended
            // exactly on a Saturday, the row is already closed.
            if (lastday != 1)
            {
                for (k = lastday; k <= 7; k++)
                {
                    writer.Write("<TD> </TD>");
                }
                writer.Write("</TR>");
            }
            writer.Write("</table>");
            // Closes whichever wrapper the theme check above opened, using the same conditions.
            if (theme == null || theme == "msn")
            {
                writer.Write(Globals.EngTag);
            }
            if (theme == "newtheme" || theme == "if2007")
            {
                writer.Write(Globals.If2007EndTag);
            }
            base.Render(writer);
        }

        /// <summary>
        /// Returns the month's posts for the current user's blog, with columns id, title and tday
        /// (day of month). The result is cached for three hours per blog, year and month, and that
        /// cached DataView is shared by all requests that build the same key. Cache.Add leaves an
        /// existing entry in place.
        /// </summary>
        private DataView GetCalendarDv()
        {
            UserConfig config = SpacesContext.Current.UserConfig;
            string key = string.Format(@"sample_Calendar_{0}_{1}_{2}", config.BlogID, dDate.Year, dDate.Month);

            DataView t_dv = HttpRuntime.Cache[key] as DataView;
            if (t_dv == null)
            {
                string sql;
                sql = "SELECT id,title,Day(DateAdded) as tday From Blog_Content Where BlogID=" + config.BlogID + " And PostType=1 And Year(DateAdded)=" + dDate.Year + " and Month(DateAdded)=" + dDate.Month;
                t_dv = SpacesDataProvider.Instance().GetDataView(sql);
                HttpRuntime.Cache.Add(key, t_dv, null, DateTime.Now.AddHours(3), TimeSpan.Zero, CacheItemPriority.Normal, null);
            }
            return t_dv;
        }
	}

    /// <summary>
    /// Theme wrapper fragments. BeginTag and If2007BeginTag take the title through {0} in
    /// string.Format, EngTag closes BeginTag, and If2007EndTag closes the three divs that
    /// If2007BeginTag leaves open (modwrap, partsmb and modulecontent).
    /// </summary>
    public class Globals
    {
        public const string BeginTag =

"<table cellspacing=\"0\" class=\"pheader\" border=\"0\" style=\"width: 100%\" height=\"22\">\r\n"
+ "<tr>\r\n"
+ "<td class=\"mod_tlc\" width=\"6\" nowrap>\r\n"
+ "&nbsp;</td><td width=\"100%\" class=\"modhead\">\r\n"
+ "<table cellspacing=\"0\" width=\"100%\" class=\"fixedTable partheader\" style=\"width: 100%\"><tr>\r\n"
+ "<td id=\"\" class=\"bold ellipse partDetail\" nowrap><div class='ellipse'>{0}</div>\r\n"
+ "</td><td class=\"partBuffer\" align=\"right\" nowrap></td></tr></table></td><td class=\"mod_trc\" width=\"6\" nowrap>&nbsp;</td></tr></table>\r\n"
+ "<table Class=\"partsmb\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\" width=\"100%\" ><tr><td class=\"pad8\">\r\n"
+ "<table height=\"6\"><tr><td></td></tr></table>";

        public const string EngTag = 
"<table width=\"100%\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\">\r\n"
+ "<tr height=\"10\"><td></td></tr><tr height=\"1px\"><td></td></tr> </table></td></tr></table>";

        public const string If2007BeginTag =
"<div class=\"modwrap\">\r\n"
+ "        <div class=\"pheader\">\r\n"
+ "            <div class=\"mod_trc\">\r\n"
+ "            </div>\r\n"
+ "            <div class=\"mod_tlc\">\r\n"
+ "            </div>\r\n"
+ "            <div class=\"modhead\">\r\n"
+ "                <div class=\"partheader\">{0}</div></div></div> <div class=\"partsmb userdefineclass\">\r\n"
+ "            <div class=\"modulecontent\">";

        public const string If2007EndTag = "</div></div></div>";


        public Globals()
        {
        }
    }
}
