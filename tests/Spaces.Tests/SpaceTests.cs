/*
 * Drives a new account's space pages over HTTP and checks the rendered HTML, falling back to the
 * test database through TestSite.Scalar where no page shows the result. SaveLayout posts a layout
 * in the small XML that dllayoutsettings.aspx takes, and Column reads back the module headings of
 * one column of the home. Most tests therefore save through the owner's signed-in browser and then
 * read as a new anonymous Browser to see what visitors get. Each test makes its own accounts
 * through Accounts.New with its own prefix, so no test reads another's space.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Xunit;
using static Spaces.Tests.WebTests;

namespace Spaces.Tests
{
    /// <summary>
    /// The personal space over HTTP: the space home and its modules, the owner's layout, style and saved layouts,
    /// visitors and the counter, friends, RSS and HTML modules, private messages.
    /// </summary>
    [Collection("site")]
    public class SpaceTests
    {
        /// <summary>
        /// Writes one &lt;R&gt; per column and one &lt;P T="..."/&gt; per module, in order.
        /// Example: rows {profile, twealui}, {blog} give
        /// &lt;L&gt;&lt;Rs&gt;&lt;R&gt;&lt;Ps&gt;&lt;P T="profile"/&gt;&lt;P
        /// T="twealui"/&gt;&lt;/Ps&gt;&lt;/R&gt;&lt;R&gt;&lt;Ps&gt;&lt;P
        /// T="blog"/&gt;&lt;/Ps&gt;&lt;/R&gt;&lt;/Rs&gt;&lt;/L&gt;. The result joins status and
        /// redirect, e.g. "302 /sb123/default.aspx", so one assertion covers both.
        /// </summary>
        private static string SaveLayout(Browser b, string layout, params string[][] rows)
        {
            StringBuilder xml = new StringBuilder("<L><Rs>");
            foreach (string[] row in rows)
            {
                xml.Append("<R><Ps>");
                foreach (string p in row) xml.Append("<P T=\"").Append(SecurityEscape(p)).Append("\"/>");
                xml.Append("</Ps></R>");
            }
            xml.Append("</Rs></L>");
            Reply r = b.Post("dllayoutsettings.aspx", new Dictionary<string, string> {
                { "homePageLayout", xml.ToString() }, { "rLayout", layout }, { "rColor", "default" } });
            return r.Status + " " + r.Location;
        }

        private static string SecurityEscape(string s)
        {
            // Escape turns <, >, &, " and ' into entities, which keeps each module name inside its
            // double-quoted T attribute.
            return System.Security.SecurityElement.Escape(s);
        }

        /// <summary>The headings of the modules in column n of the space home.</summary>
        private static string Column(string body, int n)
        {
            // Takes the lazy span from column n's container up to column n+1's container or, for
            // the last column, the counter image. The method therefore relies on that page order.
            // With no match, Groups[1] is empty and the method returns "".
            Match m = Regex.Match(body, "id=\"ctl00_TH" + n + "\"[^>]*>(.*?)(?=<div id=\"ctl00_TH" + (n + 1) + "\"|<img src=\"/webcount)", RegexOptions.Singleline);
            StringBuilder sb = new StringBuilder();
            // Only headings with no markup inside them are picked up; they are joined in page
            // order, e.g. three h3 headings give "A,B,C".
            foreach (Match h in Regex.Matches(m.Groups[1].Value, "<h3>([^<]*)<"))
                sb.Append(sb.Length > 0 ? "," : "").Append(h.Groups[1].Value);
            return sb.ToString();
        }

        [Fact]
        public void SpaceHomeShowsTheDefaultLayoutModules()
        {
            string a;
            Accounts.New("sa", out a);
            // Read by a new Browser with no sign-in, so the page is the one a visitor gets.
            Reply home = new Browser().Get(a + "/default.aspx");
            Assert.Equal(200, home.Status);
            // the rows of Themes.config's default theme, in order
            Assert.Equal("个人资料,日志分类,最新评论,标签,友情链接,最近访客", Column(home.Body, 1));
            Assert.Equal("博客,相册,音乐盒,好友", Column(home.Body, 2));
            Assert.Contains("欢迎来到我的空间", home.Body);
            Assert.Contains("href=\"/" + a + "/friends.aspx\"", home.Body);
            Assert.Contains("/Photoxml.aspx?Account=" + a + "&classID=", home.Body);
            Assert.Contains("/webcount.aspx?Account=" + a + "&amp;Page=", home.Body);
            // An anonymous visitor gets neither the layout link nor the editor, even when asking
            // for owner=1.
            Assert.DoesNotContain("修改布局", home.Body);
            Assert.DoesNotContain("layoutEditor", new Browser().Get(a + "/default.aspx?owner=1").Body);

            // an unknown account goes to the system message (ConfigFileError)
            Assert.Equal("/message.aspx?messageID=8", new Browser().Get("no" + a + "/default.aspx").Location);
            // friends.aspx takes the same path for an unknown account.
            Assert.Equal("/message.aspx?messageID=8", new Browser().Get("no" + a + "/friends.aspx").Location);
        }

        [Fact]
        public void OwnerEditsTheLayoutOthersCannot()
        {
            string a, b;
            Browser owner = Accounts.New("sb", out a);
            Browser other = Accounts.New("sc", out b);
            Reply home = owner.Get(a + "/default.aspx");
            // Only the owner's own home carries the link to its layout editor.
            Assert.Contains("href=\"/" + a + "/default.aspx?owner=1\"", home.Body);
            Reply edit = owner.Get(a + "/default.aspx?owner=1");
            Assert.Contains("layoutEditor", edit.Body);
            Assert.Contains("data-part=\"visitor\"", edit.Body);
            // The editor preselects the layout that applies before any save.
            Assert.Contains("<option selected=\"selected\" value=\"classictwocol\">", edit.Body);
            // Another signed-in account asking for owner=1 gets no editor for a's space.
            Assert.DoesNotContain("layoutEditor", other.Get(a + "/default.aspx?owner=1").Body);
            Assert.DoesNotContain("修改布局", other.Get(a + "/default.aspx").Body);

            // a saved layout: its rows in the columns; twealui and adpart are never stored
            Assert.Equal("302 /" + a + "/default.aspx", SaveLayout(owner, "classicthreecol",
                new[] { "profile", "twealui" }, new[] { "blog", "visitor" }, new[] { "friends", "adpart" }));
            // Read as a visitor: each column keeps its posted modules in order, minus the dropped
            // twealui and adpart, so column 2 shows two headings and columns 1 and 3 one each.
            Reply saved = new Browser().Get(a + "/default.aspx");
            Assert.Equal("个人资料", Column(saved.Body, 1));
            Assert.Equal("博客,最近访客", Column(saved.Body, 2));
            Assert.Equal("好友", Column(saved.Body, 3));
            // The chosen layout appears as a CSS class on the column wrapper and as the editor's
            // selected option.
            Assert.Contains("<div class=\"cols classicthreecol\">", saved.Body);
            Assert.DoesNotContain("自定义样式", saved.Body);
            Assert.Contains("<option selected=\"selected\" value=\"classicthreecol\">", owner.Get(a + "/default.aspx?owner=1").Body);

            // only a signed-in user saves, and only the own layout
            Reply anon = new Browser().Post("dllayoutsettings.aspx", new Dictionary<string, string> { { "rLayout", "onecol" } });
            // An anonymous post to dllayoutsettings.aspx answers 200 with the login text and
            // stores nothing; style.aspx below redirects instead.
            Assert.Equal(200, anon.Status);
            Assert.Contains("登录", anon.Body);
            // b's save changes only b's layout, so a's column 2 still has both headings.
            SaveLayout(other, "onecol", new[] { "blog" });
            Assert.Equal("博客,最近访客", Column(new Browser().Get(a + "/default.aspx").Body, 2));
        }

        [Fact]
        public void TweakUIStyleIsSavedAndKeptWithTheLayout()
        {
            string a;
            Browser owner = Accounts.New("sd", out a);
            // owner=1 opens the layout editor without the style box; owner=2 opens the view that
            // has it.
            Assert.DoesNotContain("tweakStyle", owner.Get(a + "/default.aspx?owner=1").Body);
            Assert.Contains("tweakStyle", owner.Get(a + "/default.aspx?owner=2").Body);

            // The style ends in </style><b> to check how the text is written out in the two places
            // that show it.
            Reply saved = owner.Post("style.aspx", new Dictionary<string, string> { { "style", ".box h3 { color: red; } </style><b>" } });
            // The save redirects back to the style view, owner=2, not to the plain home.
            Assert.Equal(302, saved.Status);
            Assert.Equal("/" + a + "/default.aspx?owner=2", saved.Location);
            string home = new Browser().Get(a + "/default.aspx").Body;
            // On the home, the closing tag is written as <\/style>, so the text cannot end the
            // style element early, and the whole style sits inside an HTML comment.
            Assert.Contains("<style><!--\n.box h3 { color: red; } <\\/style><b>\n--></style>", home);
            // In the editor, the same text is HTML-encoded inside the textarea.
            Assert.Contains("color: red; } &lt;/style&gt;&lt;b&gt;</textarea>", owner.Get(a + "/default.aspx?owner=2").Body);

            // the layout editor keeps the style
            SaveLayout(owner, "onecol", new[] { "blog" });
            Assert.Contains(".box h3 { color: red; }", new Browser().Get(a + "/default.aspx").Body);

            // Unlike the layout save, style.aspx sends an anonymous poster to the login page.
            Reply anon = new Browser().Post("style.aspx", new Dictionary<string, string> { { "style", "x" } });
            Assert.Equal(302, anon.Status);
            Assert.Contains("login.aspx", anon.Location);
        }

        [Fact]
        public void SavedLayoutsAreAddedAppliedAndDeleted()
        {
            string a;
            Browser owner = Accounts.New("se", out a);
            string edit = a + "/default.aspx?owner=1";
            // The layout that is saved under a name has a single column holding blog and friends.
            SaveLayout(owner, "onecol", new[] { "blog", "friends" });
            Reply added = owner.PostForm(edit, new Dictionary<string, string> { { "tbFavName", "Mine" }, { "btnAddFav", "x" } });
            Assert.Equal(200, added.Status);
            // The new entry is listed with its name, followed by "(default,".
            Assert.Contains("Mine (default,", added.Body);

            // The current layout is changed, so applying Mine must bring back blog and friends in
            // column 1.
            SaveLayout(owner, "classictwocol", new[] { "profile" }, new[] { "blog" });
            Assert.Equal("个人资料", Column(new Browser().Get(a + "/default.aspx").Body, 1));
            // The apply link's postback target is cut from the page, where its quotes are written
            // as &#39;; posting it as __EVENTTARGET fires that link.
            string apply = Regex.Match(added.Body, "__doPostBack\\(&#39;([^&]*lbtnApply)&#39;").Groups[1].Value;
            Reply applied = owner.PostForm(edit, new Dictionary<string, string> { { "__EVENTTARGET", apply } });
            Assert.Equal(302, applied.Status);
            Assert.Equal("博客,好友", Column(new Browser().Get(a + "/default.aspx").Body, 1));

            // The delete link is read from a fresh copy of the editor page.
            string page = owner.Get(edit).Body;
            string del = Regex.Match(page, "__doPostBack\\(&#39;([^&]*lbtnDelete)&#39;").Groups[1].Value;
            Reply deleted = owner.PostForm(edit, new Dictionary<string, string> { { "__EVENTTARGET", del } });
            Assert.DoesNotContain("Mine (default,", deleted.Body);
            // Deleting is checked in fav_layout as well as in the list; Convert makes the count
            // comparable whatever numeric type the driver returns.
            Assert.Equal(0L, Convert.ToInt64(TestSite.Scalar("SELECT COUNT(*) FROM fav_layout WHERE Account = ?p0", a)));
        }

        [Fact]
        public void VisitorsAreListedAndVisitsCounted()
        {
            string a, b;
            Browser owner = Accounts.New("sf", out a);
            Browser visitor = Accounts.New("sg", out b);
            owner.Get(b + "/default.aspx");       // b's list is read here, before a's visit is stored
            visitor.Get(a + "/default.aspx");
            owner.Get(a + "/default.aspx");       // the owner's own visits are not listed
            // Takes the HTML between the visitors' heading and the end of its list, as an
            // anonymous reader gets it.
            string list = Regex.Match(new Browser().Get(a + "/default.aspx").Body, "最近访客</h3>(.*?)</ul>", RegexOptions.Singleline).Groups[1].Value;
            // The visitor's link text is the account prefixed with N, and it points to the
            // visitor's space.
            Assert.Contains("href=\"/" + b + "/default.aspx\">N" + b + "</a>", list);
            Assert.DoesNotContain("N" + a + "<", list);

            // the counter: one row a day per visitor, kept in a cookie, its page views counted (RunningTests has the
            // cookie and another day's visit)
            Reply first = Browser.Raw("webcount.aspx?Account=" + a + "&Page=%2Fp1", null, null);
            Assert.Equal(200, first.Status);
            // Only the name=value part of the first response's Set-Cookie is sent back, so the
            // second hit continues the same visit and gets no new cookie.
            Reply again = Browser.Raw("webcount.aspx?Account=" + a + "&Page=%2Fp2", null, first.SetCookie.Split(';')[0]);
            Assert.Equal(200, again.Status);
            Assert.Null(again.SetCookie);
            // GROUP_CONCAT over all of a's rows must give exactly one row, holding the last page
            // and two page views.
            Assert.Equal("/p2:2", TestSite.Scalar("SELECT GROUP_CONCAT(Page, ':', PageViews) FROM tbl_sitelog WHERE Account = ?p0", a));
        }

        [Fact]
        public void FriendsAreShownOnTheHomeAndTheFriendList()
        {
            string a, f, x;
            Browser owner = Accounts.New("sh", out a);
            Accounts.New("si", out f);
            Accounts.New("sj", out x);
            // The friend is added through the control panel form, as a signed-in owner would add
            // one.
            owner.PostForm("admin/friends.aspx", new Dictionary<string, string> { { "tbAccount", f }, { "btnAdd", "x" } });
            // the control panel adds friends only; a blacklisted one (FriendType 3) is put in the table
            TestSite.Scalar("INSERT INTO tbl_friends (Account, FAccount, FriendType) VALUES (?p0, ?p1, 3)", a, x);

            string list = new Browser().Get(a + "/friends.aspx").Body;
            // f shows as a friend; x, blacklisted through the table row, is hidden.
            Assert.Contains(">N" + f + "</a>", list);
            Assert.DoesNotContain("N" + x, list);
            // guests get a login link to send a message, signed-in users the pop-up
            Assert.Contains("/login.aspx?backUrl=", list);
            // Signed in, the message link opens SendMessage in a pop-up with the friend as ToUser.
            Assert.Contains("openWindow(&#39;/system/SendMessage.aspx?ToUser=" + f + "&#39;", owner.Get(a + "/friends.aspx").Body);
            // f added no one, so f's list shows the empty-list text even though a added f.
            Assert.Contains("还没有好友", new Browser().Get(f + "/friends.aspx").Body);

            string home = new Browser().Get(a + "/default.aspx").Body;
            // The friends module on the home lists the same friend as friends.aspx.
            Assert.Contains(">N" + f + "</a>", home);
        }

        [Fact]
        public void PrivateMessageIsSentToAnExistingAccountBySignedInUsers()
        {
            string a, b;
            Accounts.New("sk", out a);
            Browser sender = Accounts.New("sl", out b);
            // An anonymous user asking for the message form is redirected to login.
            Reply anon = new Browser().Get("system/SendMessage.aspx?ToUser=" + a);
            Assert.Equal(302, anon.Status);
            Assert.Contains("login.aspx", anon.Location);
            // An unknown ToUser gets a message on the page, not a redirect.
            Assert.Contains("用户不存在", sender.Get("system/SendMessage.aspx?ToUser=nobody" + a).Body);

            string page = "system/SendMessage.aspx?ToUser=" + a;
            // The form names the recipient as the display name followed by the account in
            // parentheses.
            Assert.Contains("N" + a + " (" + a + ")", sender.Get(page).Body);
            // A body of a single space counts as empty, and the page asks for both title and
            // content.
            Reply empty = sender.PostForm(page, new Dictionary<string, string> { { "tbSubject", "Hi" }, { "tbBody", " " }, { "btnSend", "x" } });
            Assert.Contains("请填写标题和内容", empty.Body);
            Reply sent = sender.PostForm(page, new Dictionary<string, string> { { "tbSubject", "Hi" }, { "tbBody", "Hello there" }, { "btnSend", "x" } });
            Assert.Contains("消息已发送", sent.Body);
            // The stored row holds subject, body and MessageType 2 for the message a sent to b.
            Assert.Equal("Hi|Hello there|2", TestSite.Scalar("SELECT CONCAT(Subject, '|', Body, '|', MessageType) FROM tbl_messages WHERE Account = ?p0 AND FromAccount = ?p1", a, b));
        }

        [Fact]
        public void RssAndHtmlModulesShowTheirListsThroughTheProxy()
        {
            string a;
            Browser owner = Accounts.New("sm", out a);
            // The feed is a's own blog RSS, which holds the first post and the one added next.
            string url = Browser.Site + a + "/rss.aspx", page = "admin/userlists.aspx";
            // the feed: the own blog's, with the first post and this one
            owner.PostForm("admin/editPost.aspx", new Dictionary<string, string> { { "tbTitle", "Second" }, { "tbText", "<p>x</p>" }, { "btnSave", "x" } });
            // A blank title is refused before anything is stored.
            Assert.Contains("请输入标题和RSS地址", owner.PostForm(page, new Dictionary<string, string> { { "tbTitle", " " }, { "tbUrl", url }, { "btnAdd", "x" } }).Body);
            // dropListType 1 with tbCount 1 adds an RSS list that shows one item; dropListType 3
            // adds an HTML list. The part names read below confirm the two types.
            owner.PostForm(page, new Dictionary<string, string> { { "dropListType", "1" }, { "tbTitle", "News" }, { "tbUrl", url }, { "tbCount", "1" }, { "btnAdd", "x" } });
            owner.PostForm(page, new Dictionary<string, string> { { "dropListType", "3" }, { "tbTitle", "Note" }, { "tbHtml", "<b>hello html</b>" }, { "btnAdd", "x" } });

            // the lists are offered in the layout editor, then shown once placed
            string edit = owner.Get(a + "/default.aspx?owner=1").Body;
            // The editor names each list rsspart:ID or htmlpart:ID, and those names go into the
            // saved layout like any module.
            string rss = Regex.Match(edit, "data-part=\"(rsspart:\\d+)\"").Groups[1].Value;
            string html = Regex.Match(edit, "data-part=\"(htmlpart:\\d+)\"").Groups[1].Value;
            SaveLayout(owner, "classictwocol", new[] { rss }, new[] { html });
            string home = new Browser().Get(a + "/default.aspx").Body;
            Assert.Equal("News", Column(home, 1));
            // The home does not embed the feed; it carries a quoted RssProxy URL with the list's
            // count.
            Assert.Contains("'/RssProxy.aspx?url=" + HttpUtility.UrlEncode(url) + "&n=1'", home);
            Assert.Contains("<b>hello html</b>", home);

            // the proxy: the feed's first n items, or all; not XML or no url fail
            Reply proxied = new Browser().Get("RssProxy.aspx?url=" + HttpUtility.UrlEncode(url) + "&n=1");
            Assert.Equal(200, proxied.Status);
            // n=1 cuts the feed to one item, and that item links to a's blog.
            Assert.Equal(1, Regex.Matches(proxied.Body, "<item>").Count);
            Assert.Contains("/" + a + "/blog/", proxied.Body);
            // Without n both items come through; the lower-case path reaches the same proxy.
            Assert.Equal(2, Regex.Matches(new Browser().Get("rssproxy.aspx?url=" + HttpUtility.UrlEncode(url)).Body, "<item>").Count);
            // A stylesheet is not XML, so the proxy answers 502; with no url it answers 404.
            Assert.Equal(502, new Browser().Get("rssproxy.aspx?url=" + HttpUtility.UrlEncode(Browser.Site + "themes/default/style.css")).Status);
            Assert.Equal(404, new Browser().Get("rssproxy.aspx").Status);

            // a deleted list leaves the home
            owner.PostForm(page, new Dictionary<string, string> { { "__EVENTTARGET", "ctl00$Main$rptLists$ctl01$lbtnDelete" } });
            home = new Browser().Get(a + "/default.aspx").Body;
            Assert.DoesNotContain("<b>hello html</b>", home);
            Assert.Equal("News", Column(home, 1));
        }
    }
}
