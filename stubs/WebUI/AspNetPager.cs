// A small replacement, written from its callers, of the maker's library that can't be had
// (Wellalix.WebUI.AspNetPager; the callers of the same pager under a second namespace use this one).
namespace Wellalix.WebUI
{
    using System;
    using System.ComponentModel;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    /// <summary>
    /// Pager. With a Pattern its links are page URLs (-9999 stands for the page number);
    /// without one they post back and raise PageChanged. CloneFrom names another pager
    /// (same naming container) whose page settings this one shows and whose PageChanged it raises.
    /// </summary>
    [DefaultEvent("PageChanged"), ToolboxData("<{0}:AspNetPager runat=\"server\"></{0}:AspNetPager>")]
    public class AspNetPager : WebControl, IPostBackEventHandler
    {
        private const string FirstText = "首页";
        private const string PrevText = "上一页";
        private const string NextText = "下一页";
        private const string LastText = "末页";
        private const int NumericButtonCount = 10;

        private static readonly object EventPageChanged = new object();

        public AspNetPager()
            : base(HtmlTextWriterTag.Div)
        {
        }

        public int CurrentPageIndex
        {
            get
            {
                object o = ViewState["CurrentPageIndex"];
                int index = o == null ? PagerUrl.RequestPageIndex(HttpContext.Current) : (int)o;
                return index < 1 ? 1 : index;
            }
            set { ViewState["CurrentPageIndex"] = value; }
        }

        public int PageSize
        {
            get
            {
                object o = ViewState["PageSize"];
                return o == null ? 10 : (int)o;
            }
            set { ViewState["PageSize"] = value; }
        }

        public int RecordCount
        {
            get
            {
                object o = ViewState["RecordCount"];
                return o == null ? 0 : (int)o;
            }
            set { ViewState["RecordCount"] = value; }
        }

        public string Pattern
        {
            get
            {
                string s = (string)ViewState["Pattern"];
                return s == null ? string.Empty : s;
            }
            set { ViewState["Pattern"] = value; }
        }

        public string CloneFrom
        {
            get
            {
                string s = (string)ViewState["CloneFrom"];
                return s == null ? string.Empty : s;
            }
            set { ViewState["CloneFrom"] = value; }
        }

        public event EventHandler PageChanged
        {
            add { Events.AddHandler(EventPageChanged, value); }
            remove { Events.RemoveHandler(EventPageChanged, value); }
        }

        protected virtual void OnPageChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EventPageChanged];
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// URL paging: on a first request (no postback) the page comes from the URL, and the
        /// pager raises PageChanged for it, as a postback page change does.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!Page.IsPostBack && (Pattern.Length > 0 || HttpContext.Current.Request.QueryString["page"] != null))
                OnPageChanged(EventArgs.Empty);
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            int index;
            if (!int.TryParse(eventArgument, out index))
                return;
            Page.ClientScript.ValidateEvent(UniqueID, eventArgument);
            CurrentPageIndex = index;
            OnPageChanged(EventArgs.Empty);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // The pager whose links post back: the clone's source, so that its PageChanged runs.
            AspNetPager target = this;
            if (CloneFrom.Length > 0 && NamingContainer != null)
            {
                AspNetPager source = NamingContainer.FindControl(CloneFrom) as AspNetPager;
                if (source != null && source != this)
                {
                    PageSize = source.PageSize;
                    RecordCount = source.RecordCount;
                    CurrentPageIndex = source.CurrentPageIndex;
                    if (source.Pattern.Length > 0)
                        Pattern = source.Pattern;
                    target = source;
                }
            }

            int pageSize = PageSize < 1 ? 1 : PageSize;
            int pageCount = (RecordCount + pageSize - 1) / pageSize;
            if (pageCount <= 1)
                return;
            int current = Math.Min(CurrentPageIndex, pageCount);

            RenderBeginTag(writer);
            RenderLink(writer, target, FirstText, 1, current > 1);
            RenderLink(writer, target, PrevText, current - 1, current > 1);

            int first = Math.Max(1, current - NumericButtonCount / 2);
            int last = Math.Min(pageCount, first + NumericButtonCount - 1);
            first = Math.Max(1, last - NumericButtonCount + 1);
            for (int i = first; i <= last; i++)
            {
                if (i == current)
                {
                    writer.Write("<strong>" + i + "</strong>&nbsp;");
                }
                else
                {
                    RenderLink(writer, target, i.ToString(), i, true);
                }
            }

            RenderLink(writer, target, NextText, current + 1, current < pageCount);
            RenderLink(writer, target, LastText, pageCount, current < pageCount);
            RenderEndTag(writer);
        }

        private void RenderLink(HtmlTextWriter writer, AspNetPager target, string text, int pageIndex, bool enabled)
        {
            if (!enabled)
            {
                writer.Write(text + "&nbsp;");
                return;
            }
            string href;
            if (Pattern.Length > 0)
                href = PagerUrl.Format(Pattern, pageIndex);
            else
                href = Page.ClientScript.GetPostBackClientHyperlink(target, pageIndex.ToString(), true);
            writer.WriteBeginTag("a");
            writer.WriteAttribute("href", href, true);
            writer.Write(HtmlTextWriter.TagRightChar);
            writer.Write(text);
            writer.WriteEndTag("a");
            writer.Write("&nbsp;");
        }
    }
}
