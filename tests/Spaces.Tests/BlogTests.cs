/*
 * Checks the blog end to end through HTTP, with Browser sessions against the running test site.
 * Each test registers fresh accounts through Accounts.New and writes posts through the editor form
 * with Write. It then fetches pages in new, anonymous Browser instances and checks the returned
 * HTML with substrings and regular expressions. Expected interface wording comes from the zh-CN
 * language pack held in text. Tag and category names carry the Accounts.Run suffix, and pages are
 * matched on those suffixed names. As members of the xUnit "site" collection, these tests do not
 * run in parallel with other classes of that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using LanguagePack;
using Xunit;
using static Spaces.Tests.WebTests;

namespace Spaces.Tests
{
    /// <summary>
    /// The blog over HTTP: write, edit and delete posts (editPost.aspx, categories), the blog list (paging,
    /// category, tag, sort, the BlogCalendar plug-in), a post with its comments (ViewTopic: guest comments, the
    /// inline login, the owner's delete, comment pages), ratings, the RSS, tag and Atom feeds, trackbacks.
    /// </summary>
    [Collection("site")]
    public class BlogTests
    {
        /// <summary>
        /// Loaded once for the class from the site's Languages folder. Tests look up keys such as
        /// PasswordError, Topic_NotFond and ViewPost_Ratings, so assertions follow the pack's own
        /// wording instead of hard-coded text.
        /// </summary>
        private static readonly Text text = Resources.GetText("zh-CN", Path.Combine(TestSite.Root, "Languages"));

        /// <summary>Writes a post through editPost.aspx; returns its id.</summary>
        private static int Write(Browser b, string account, string title, string tags, string newCategory = "", string category = "0")
        {
            // Posts the editor's controls by name, and the posted btnSave key raises that button's
            // handler. With ddlCategory at "0", a non-empty tbNewCategory is how these tests put a
            // post in a new category; the first test later finds that category in the sidebar.
            Reply r = b.PostForm("admin/editPost.aspx", new Dictionary<string, string> {
                { "tbTitle", title }, { "tbText", "<p>body of " + title + "</p>" }, { "tbTags", tags },
                { "ddlCategory", category }, { "tbNewCategory", newCategory }, { "chkComment", "on" }, { "btnSave", "x" } });
            // Only a redirect counts as a saved post, and the new id is read from where it points.
            Assert.Equal(302, r.Status);
            // The Location must be exactly /account/blog/N.aspx; for example, "/ca1/blog/57.aspx"
            // yields 57. The ?? "" guard keeps Regex.Match from receiving null when the reply has
            // no Location header.
            Match m = Regex.Match(r.Location ?? "", "^/" + account + "/blog/(\\d+)\\.aspx$");
            Assert.True(m.Success, r.Location);
            return int.Parse(m.Groups[1].Value);
        }

        /// <summary>
        /// Posts to the post's own page, which carries the comment form. An empty password comments
        /// as a guest under tbName. A member's account with a password goes through the inline
        /// login, as the guest and member comment test shows.
        /// </summary>
        private static Reply Comment(Browser b, string account, int post, string name, string comment, string password = "")
        {
            return b.PostForm(account + "/blog/" + post + ".aspx", new Dictionary<string, string> {
                { "tbName", name }, { "tbPassword", password }, { "tbComment", comment }, { "btnSubmit", "x" } });
        }

        /// <summary>
        /// The exact href attribute of a post link, used to check that a list does or does not
        /// contain a post.
        /// </summary>
        private static string PostLink(string account, int post)
        {
            return "href=\"/" + account + "/blog/" + post + ".aspx\"";
        }

        [Fact]
        public void WrittenPostShowsInTheListItsCategoryItsTagAndTheCalendar()
        {
            string a;
            Browser b = Accounts.New("ca", out a);
            int id = Write(b, a, "Categorized", "ctag" + Accounts.Run, "Notes" + Accounts.Run);

            // A fresh Browser holds no login cookie, so the page is rendered for a visitor and not
            // for the owner.
            Reply post = new Browser().Get(a + "/blog/" + id + ".aspx");
            Assert.Equal(200, post.Status);
            Assert.Contains("Categorized", post.Body);
            Assert.Contains("<p>body of Categorized</p>", post.Body);
            // Each tag of the post renders as a link to the owner's tag.aspx.
            Assert.Contains("/" + a + "/tag.aspx?tagName=ctag" + Accounts.Run, post.Body);

            // a post waiting for checking shows its body only to the check's ?Verify
            int pending = Write(b, a, "Pending", "");
            // Changes the post type directly in the database through TestSite.Scalar, with ?p0
            // bound to the pending id. The editor form itself is not used for this.
            TestSite.Scalar("UPDATE blog_content SET PostType = 32 WHERE ID = ?p0", pending);
            Assert.Contains("<p>body of Pending</p>", new Browser().Get(a + "/blog/" + pending + ".aspx?Verify=1").Body);
            Assert.DoesNotContain("<p>body of Pending</p>", new Browser().Get(a + "/blog/" + pending + ".aspx").Body);

            // The list also holds the welcome post, titled 欢迎来到我的空间, which registration writes.
            Reply list = new Browser().Get(a + "/blog.aspx");
            Assert.Contains(PostLink(a, id), list.Body);
            Assert.Contains("欢迎来到我的空间", list.Body);
            // the calendar of this month marks the days with posts, with ?d= links to the months around it
            Assert.Contains("<A HREF=\"/" + a + "/blog/", list.Body);
            Assert.Contains("/" + a + "/blog.aspx?d=", list.Body);
            // A month long before any post has no day links at all, and its heading shows the
            // month in the zh-CN format.
            Reply february = new Browser().Get(a + "/blog.aspx?d=2000-2");
            Assert.Contains("<b>2月 - 2000年</b>", february.Body);
            Assert.DoesNotContain("<A HREF=", february.Body);

            // the new category shows in the sidebar; its page lists only its posts
            Match cat = Regex.Match(list.Body, "href=\"/" + a + "/blog/c(\\d+)\\.aspx\">Notes" + Accounts.Run + "<");
            Assert.True(cat.Success);
            Reply inCategory = new Browser().Get(a + "/blog/c" + cat.Groups[1].Value + ".aspx");
            Assert.Contains(PostLink(a, id), inCategory.Body);
            // The welcome post has no category, so its absence shows that the page is filtered.
            Assert.DoesNotContain("欢迎来到我的空间", inCategory.Body);

            Reply tagged = new Browser().Get(a + "/tag.aspx?tagName=ctag" + Accounts.Run);
            Assert.Contains(PostLink(a, id), tagged.Body);
            Assert.DoesNotContain("欢迎来到我的空间", tagged.Body);
        }

        [Fact]
        public void BlogListPagesByTenFindsByTitleAndSortsByCommentsAndDate()
        {
            string a;
            Browser b = Accounts.New("cp", out a);
            // DateAdded keeps whole seconds and the list sorts by it alone: a second after the welcome post
            // (written at registration), the posts below sort after it
            Thread.Sleep(1100);
            List<int> ids = new List<int>();
            // Eleven written posts plus the welcome post make twelve.
            for (int i = 1; i <= 11; i++) ids.Add(Write(b, a, "Paged" + i, ""));
            // One guest comment on the first post gives it the highest comment count for the
            // by=reply sort.
            Comment(new Browser(), a, ids[0], "Guest", "first!");

            // twelve posts with the welcome post: ten on the first page, two on the second
            Reply first = new Browser().Get(a + "/blog.aspx");
            // Each listed post renders one class="post" element, so counting that attribute counts
            // the posts on a page.
            Assert.Equal(10, Regex.Matches(first.Body, "class=\"post\"").Count);
            Assert.Contains("href=\"/" + a + "/blog/p2.aspx\"", first.Body);
            Reply second = new Browser().Get(a + "/blog/p2.aspx");
            Assert.Equal(2, Regex.Matches(second.Body, "class=\"post\"").Count);

            // by comments, the commented post comes first; ascending, the welcome post does
            Reply byReply = new Browser().Get(a + "/blog.aspx?by=reply");
            Assert.Contains("href=\"/" + a + "/blog.aspx?by=view\"", byReply.Body);
            // TitleUrl_0 is the title link of the first list item, and the captured id must be
            // that of the commented post.
            Assert.Equal(ids[0].ToString(), Regex.Match(byReply.Body, "TitleUrl_0\" href=\"/" + a + "/blog/(\\d+)").Groups[1].Value);
            // ?key= keeps the posts whose title holds the word
            Assert.Equal(3, Regex.Matches(new Browser().Get(a + "/blog.aspx?key=Paged1").Body, "class=\"post\"").Count);
            Reply asc = new Browser().Get(a + "/blog.aspx?order=asc");
            // Expects the welcome post's id to be one below ids[0], which holds only if no other
            // post got an id between registration and the first Write.
            Assert.Contains("TitleUrl_0\" href=\"/" + a + "/blog/" + (ids[0] - 1) + ".aspx\">欢迎来到我的空间", asc.Body);
        }

        [Fact]
        public void GuestsAndMembersCommentAndOnlyTheOwnerDeletes()
        {
            string a, m;
            Browser owner = Accounts.New("cc", out a);
            // The second member's account name is typed into the comment form with its password,
            // without signing in first.
            Accounts.New("cm", out m);
            int id = Write(owner, a, "Discussed", "");

            // A guest comment is accepted with a redirect.
            Assert.Equal(302, Comment(new Browser(), a, id, "Passer", "guest words").Status);

            // the inline login: a wrong password leaves no comment; the right one signs in and signs the comment
            Browser guest = new Browser();
            Reply wrong = Comment(guest, a, id, m, "never shown", "not-it");
            // A wrong password answers 200 with the form and the error, not a redirect.
            Assert.Equal(200, wrong.Status);
            Assert.Contains(text["PasswordError"], wrong.Body);
            Reply ok = Comment(guest, a, id, m, "member words", WebTests.Accounts.Password);
            // The redirect comes only after the login succeeds, and the same Browser keeps the
            // session, so SignedIn turns true.
            Assert.Equal(302, ok.Status);
            Assert.True(guest.SignedIn);

            Reply page = guest.Get(a + "/blog/" + id + ".aspx");
            Assert.Contains("guest words", page.Body);
            // The member's comment is signed with a link whose text is "N" followed by the
            // account.
            Assert.Contains(">N" + m + "</a>", page.Body);
            Assert.DoesNotContain("never shown", page.Body);
            // A signed-in member who is not the owner gets no delete controls.
            Assert.DoesNotContain("EditLink", page.Body);

            Reply mine = owner.Get(a + "/blog/" + id + ".aspx");
            // Comments show newest first, so the first EditLink postback target belongs to the
            // member's comment. The target is read between the HTML-encoded quotes (&#39;) of the
            // __doPostBack call.
            Match del = Regex.Match(mine.Body, "__doPostBack\\(&#39;([^&]*EditLink)&#39;");
            Assert.True(del.Success);
            // Posting that target as __EVENTTARGET raises the link's postback and deletes the
            // comment.
            Reply deleted = owner.PostForm(a + "/blog/" + id + ".aspx", new Dictionary<string, string> { { "__EVENTTARGET", del.Groups[1].Value } });
            Assert.Equal(302, deleted.Status);
            Reply after = new Browser().Get(a + "/blog/" + id + ".aspx");
            Assert.DoesNotContain("member words", after.Body);
            Assert.Contains("guest words", after.Body);
        }

        [Fact]
        public void CommentsPageByTenNewestFirst()
        {
            string a;
            Browser owner = Accounts.New("cq", out a);
            int id = Write(owner, a, "Popular", "");
            // Each comment ends with "." so that "comment number 1." cannot match inside "comment
            // number 11.".
            for (int i = 1; i <= 11; i++) Comment(new Browser(), a, id, "G" + i, "comment number " + i + ".");

            // Newest first, page one holds comments 11 down to 2, and comment 1 moves to page two.
            Reply first = new Browser().Get(a + "/blog/" + id + ".aspx");
            Assert.Contains("comment number 11.", first.Body);
            Assert.DoesNotContain("comment number 1.", first.Body);
            // The link to page two carries #comments.
            Assert.Contains("/" + a + "/blog/" + id + "/p2.aspx#comments", first.Body);
            Reply second = new Browser().Get(a + "/blog/" + id + "/p2.aspx");
            Assert.Contains("comment number 1.", second.Body);
            // Later comment pages still show the post itself.
            Assert.Contains("Popular", second.Body);
        }

        [Fact]
        public void MembersRateAPostOnceEach()
        {
            string a, m;
            Browser owner = Accounts.New("cr", out a);
            Browser member = Accounts.New("cs", out m);
            int id = Write(owner, a, "Rated", "");
            // The post's ratings page, used both to rate and to list raters.
            string ratings = a + "/blog/" + id + "/ratings.aspx";

            Reply anon = new Browser().Get(ratings);
            Assert.Equal(200, anon.Status);
            // Anonymous visitors see the ranks but get no rate button.
            Assert.DoesNotContain("btnRate", anon.Body);

            // Worked example: the member rates 4, the owner 5, then the member 2. The final ranks
            // are 2 and 5, so the total is 7, not 4+5+2=11. With each rank given once, the tie
            // picks 2 stars.
            Assert.Equal(302, member.PostForm(ratings, new Dictionary<string, string> { { "ddlRank", "4" }, { "btnRate", "x" } }).Status);
            Assert.Equal(302, owner.PostForm(ratings, new Dictionary<string, string> { { "ddlRank", "5" }, { "btnRate", "x" } }).Status);
            // rating again replaces the member's rank
            Assert.Equal(302, member.PostForm(ratings, new Dictionary<string, string> { { "ddlRank", "2" }, { "btnRate", "x" } }).Status);
            // the blog list's stars: the rank most raters gave, the lower on a tie
            Assert.Matches("width:30px\"[^>]*title=\"2 star\"", new Browser().Get(a + "/blog.aspx").Body);

            // Two raters give two lnkName_ rows, and the page links back to the post.
            Reply detail = new Browser().Get(ratings);
            Assert.Contains("总分:7", detail.Body);
            Assert.Contains(">N" + m + "</a>", detail.Body);
            Assert.Equal(2, Regex.Matches(detail.Body, "lnkName_").Count);
            Assert.Contains(PostLink(a, id) + ">Rated", detail.Body);

            Reply post = new Browser().Get(a + "/blog/" + id + ".aspx");
            // The post page links to its ratings with the pack's ViewPost_Ratings text filled with
            // the total, 7.
            Assert.Contains("href=\"/" + ratings + "\">" + string.Format(text["ViewPost_Ratings"], 7) + "</a>", post.Body);
        }

        [Fact]
        public void OwnerEditsAndDeletesAPostOthersCannot()
        {
            string a, o;
            Browser owner = Accounts.New("ce", out a);
            Browser other = Accounts.New("cf", out o);
            // The post goes into a new category, "Old" plus the run suffix.
            int id = Write(owner, a, "Draft title", "", "Old" + Accounts.Run);
            string edit = "admin/editPost.aspx?postid=" + id;

            // the owner's post page links the editor (as /Admin/..., which the server sends on to /admin/...)
            Assert.Contains("/Admin/editPost.aspx?postid=" + id, owner.Get(a + "/blog/" + id + ".aspx").Body);
            Reply upper = owner.Get("Admin/editPost.aspx?postid=" + id);
            // Location may be absolute, so only its path and query are compared.
            Assert.Equal("/admin/editPost.aspx?postid=" + id, new Uri(upper.Location).PathAndQuery);

            Reply form = owner.Get(edit);
            Assert.Contains("value=\"Draft title\"", form.Body);
            // The editor preselects the post's current category, and its option value gives that
            // category's id.
            Match category = Regex.Match(form.Body, "selected=\"selected\" value=\"(\\d+)\">Old" + Accounts.Run);
            Assert.True(category.Success);
            // Saving with ddlCategory "0" takes the post out of its category, as the category page
            // then shows.
            Assert.Equal(302, owner.PostForm(edit, new Dictionary<string, string> {
                { "tbTitle", "Final title" }, { "ddlCategory", "0" }, { "btnSave", "x" } }).Status);
            Assert.Contains("Final title", new Browser().Get(a + "/blog/" + id + ".aspx").Body);
            Assert.DoesNotContain(PostLink(a, id), new Browser().Get(a + "/blog/c" + category.Groups[1].Value + ".aspx").Body);

            // Another member opening the owner's post in the editor gets the not-found text and
            // neither button.
            Reply foreign = other.Get(edit);
            Assert.Contains(text["Topic_NotFond"], foreign.Body);
            Assert.DoesNotContain("btnSave", foreign.Body);
            Assert.DoesNotContain("btnDelete", foreign.Body);

            // the date link names no account: it goes on to the post's address
            Reply archive = new Browser().Get("archive/2000/1/1/" + id + ".aspx");
            // The date in the archive path is not the post's date, yet it still redirects, so only
            // the id decides.
            Assert.Equal(302, archive.Status);
            Assert.Equal("/" + a + "/blog/" + id + ".aspx", archive.Location);

            Reply deleted = owner.PostForm(edit, new Dictionary<string, string> { { "btnDelete", "x" } });
            Assert.Equal(302, deleted.Status);
            // Deleting sends the owner back to the blog list.
            Assert.Equal("/" + a + "/blog.aspx", deleted.Location);
            Assert.DoesNotContain(PostLink(a, id), new Browser().Get(a + "/blog.aspx").Body);
            Assert.DoesNotContain("Final title", new Browser().Get(a + "/blog/" + id + ".aspx").Body);
            // After deletion, the archive address finds nothing.
            Assert.Equal(404, new Browser().Get("archive/2000/1/1/" + id + ".aspx").Status);
        }

        [Fact]
        public void FeedsListTheBlogTheCategoryAndTheTag()
        {
            string a;
            Browser b = Accounts.New("cg", out a);
            // Fetched before the post exists, so a cached list is in place when the later Atom
            // check runs.
            Reply atom = new Browser().Get(a + "/atom.aspx");
            Assert.Equal(200, atom.Status);
            Assert.Contains("<feed xmlns=\"http://www.w3.org/2005/Atom\">", atom.Body);
            int id = Write(b, a, "Fed", "ftag" + Accounts.Run, "Feed" + Accounts.Run);
            // The closing </link> keeps the match inside the item link element of both RSS and the
            // tag feed.
            string link = "/" + a + "/blog/" + id + ".aspx</link>";

            Reply rss = new Browser().Get(a + "/rss.aspx");
            Assert.Equal(200, rss.Status);
            Assert.Contains("<rss version=\"2.0\"", rss.Body);
            Assert.Contains(link, rss.Body);
            Assert.Contains("欢迎来到我的空间", rss.Body);
            // Every item carries its trackback ping address.
            Assert.Contains("/" + a + "/Trackback.aspx?postID=" + id + "</trackback:ping>", rss.Body);
            // The item link is absolute, so it goes through Browser.AtTestPort before it is
            // fetched.
            string item = Regex.Match(rss.Body, "<link>(http://[^<]+/blog/" + id + "\\.aspx)</link>").Groups[1].Value;
            Assert.Contains(">Fed</a></h2>", new Browser().Get(Browser.AtTestPort(item)).Body);

            // The new category's id is read from the option list of the owner's editor.
            string category = Regex.Match(b.Get("admin/editPost.aspx").Body, "value=\"(\\d+)\">Feed" + Accounts.Run).Groups[1].Value;
            Reply inCategory = new Browser().Get(a + "/rss.aspx?CategoryID=" + category);
            Assert.Contains(link, inCategory.Body);
            Assert.DoesNotContain("欢迎来到我的空间", inCategory.Body);

            // the Atom feed shows the new post at once: the post clears the blog's cached list
            Assert.Contains("/" + a + "/blog/" + id + ".aspx\" />", new Browser().Get(a + "/atom.aspx").Body);

            // The tag feed is site-wide and takes the tag from its query string.
            Reply tag = new Browser().Get("tagfeed.aspx?tag=ftag" + Accounts.Run);
            Assert.Equal(200, tag.Status);
            Assert.Contains(link, tag.Body);
            Assert.DoesNotContain("欢迎来到我的空间", tag.Body);

            // An unknown account's RSS and a tag feed without a tag both answer 404.
            Assert.Equal(404, new Browser().Get("nobody" + Accounts.Run + "/rss.aspx").Status);
            Assert.Equal(404, new Browser().Get("tagfeed.aspx").Status);
        }

        [Fact]
        public void TrackbackPingsBecomeFeedbackOfThePost()
        {
            string a, o;
            Browser b = Accounts.New("ct", out a);
            Accounts.New("cu", out o);
            int id = Write(b, a, "Linked", "");
            // A form-encoded trackback ping: url, title, excerpt and blog_name, the first
            // URL-encoded.
            string ping = "url=" + HttpUtility.UrlEncode("http://elsewhere.example/p/1") + "&title=Reply+post&excerpt=I+wrote+back&blog_name=Elsewhere";

            // the address that the post page shows
            string shown = Regex.Match(new Browser().Get(a + "/blog/" + id + ".aspx").Body, "Trackback: (http://[^<]+)<").Groups[1].Value;
            Reply ok = new Browser().Post(Browser.AtTestPort(shown), ping);
            // In the trackback protocol, <error>0</error> means accepted and <error>1</error>
            // means refused.
            Assert.Contains("<error>0</error>", ok.Body);
            Reply post = new Browser().Get(a + "/blog/" + id + ".aspx");
            Assert.Contains("【TrackBack】", post.Body);
            // blog_name becomes the link text and url its href.
            Assert.Contains("href=\"http://elsewhere.example/p/1\">Elsewhere</a>", post.Body);
            Assert.Contains("I wrote back", post.Body);

            // a GET, a ping without url, and a post of another space are refused
            Assert.Contains("<error>1</error>", new Browser().Get(a + "/Trackback.aspx?postID=" + id).Body);
            Assert.Contains("<error>1</error>", new Browser().Post(a + "/Trackback.aspx?postID=" + id, "title=x").Body);
            // Pinging under the other member's address with this post's id is refused.
            Assert.Contains("<error>1</error>", new Browser().Post(o + "/Trackback.aspx?postID=" + id, ping).Body);
            // Still exactly one trackback, so none of the refused pings was stored.
            Assert.Equal(1, Regex.Matches(new Browser().Get(a + "/blog/" + id + ".aspx").Body, "【TrackBack】").Count);
        }

        [Fact]
        public void ABlogsTagPageListsOnlyItsOwnPosts()
        {
            string a, o;
            Browser b = Accounts.New("cv", out a);
            Browser other = Accounts.New("cw", out o);
            string tag = "shared" + Accounts.Run;
            int mine = Write(b, a, "Mine", tag);
            // Both members use the same tag, so only the owner filter can tell their posts apart.
            int theirs = Write(other, o, "Theirs", tag);

            Reply page = new Browser().Get(a + "/tag.aspx?tagName=" + tag);
            Assert.Contains(PostLink(a, mine), page.Body);
            Assert.DoesNotContain("Theirs", page.Body);
            Assert.DoesNotContain("/blog/" + theirs + ".aspx", page.Body);
        }

        [Fact]
        public void HomeTagModuleShowsTheFirstTagWithinAMinuteOfCache()
        {
            string a;
            Browser b = Accounts.New("ct", out a);
            // The tag link text followed by its post count, (1), as the home page's tag module
            // shows it.
            string tag = ">home" + Accounts.Run + "</a>(1)";
            // Before the post, the tag is absent from the home page.
            Assert.DoesNotContain(tag, b.Get(a + "/default.aspx").Body);
            Write(b, a, "Tagged", "home" + Accounts.Run);
            // a minute of IFCache units is 12 s at the test site's cacheFactor=1
            string home = "";
            // Polls once a second for at most 40 seconds and stops as soon as the tag shows, which
            // leaves room beyond the 12-second cache.
            for (DateTime end = DateTime.Now.AddSeconds(40); DateTime.Now < end && !home.Contains(tag); Thread.Sleep(1000))
                home = new Browser().Get(a + "/default.aspx").Body;
            Assert.Contains(tag, home);
        }
    }
}
