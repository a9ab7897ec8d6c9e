/*
 * Drives the site over HTTP through WebTests' Browser and Accounts, and judges clubs by the pages,
 * statuses and redirects each request returns. xUnit builds the Club fixture once for the whole
 * class, so every test shares its owner, its joined member and its open club. Topics one test
 * writes stay in the forum for the others, so each test gives its topics and clubs titles of their
 * own and finds them again by title. Tests that need a non-member make a fresh account.
 * LinkButtons are clicked by posting the __EVENTTARGET that PostBackTarget finds in the rendered
 * HTML.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;
using static Spaces.Tests.WebTests;

namespace Spaces.Tests
{
    /// <summary>
    /// Clubs over HTTP: create a club (admin/club_main.aspx), its home and modules, join (System/JoinClub.aspx)
    /// and members, the forum (topics, tags, feed, moderation), threads (quick reply, reply, quote) and activities.
    /// </summary>
    [Collection("site")]
    public class ClubTests : IClassFixture<ClubTests.Club>
    {
        /// <summary>
        /// One Club serves the whole class, and its state grows as the tests run in whatever order
        /// xUnit picks.
        /// </summary>
        private readonly Club club;

        public ClubTests(Club club)
        {
            this.club = club;
        }

        /// <summary>An owner with an open club, and a second account that joined it.</summary>
        public class Club
        {
            public readonly string Owner, Member;
            public readonly Browser OwnerBrowser, MemberBrowser;
            public readonly Reply Created;
            public readonly int ID;

            /// <summary>
            /// Order matters here: ID is read from the create redirect before the member joins. A
            /// failed create leaves no Location, IdOf then throws, and no test of the class runs.
            /// </summary>
            public Club()
            {
                OwnerBrowser = Accounts.New("co", out Owner);
                MemberBrowser = Accounts.New("cm", out Member);
                // verify is false, so the club is open and Join below makes a member at once
                // instead of filing an application.
                Created = Create(OwnerBrowser, "Hikers" + Accounts.Run, false);
                ID = IdOf(Created);
                JoinReply = Join(MemberBrowser, ID);
            }

            public readonly Reply JoinReply;

            public static Reply Join(Browser b, int id)
            {
                // Posting a button's name with any value makes ASP.NET treat that button as
                // clicked.
                return b.PostForm("System/JoinClub.aspx?ClubID=" + id, new Dictionary<string, string> { { "btnJoin", "x" } });
            }

            public static Reply Create(Browser b, string name, bool verify)
            {
                Dictionary<string, string> form = new Dictionary<string, string> {
                    { "tbName", name }, { "tbCatchword", "Walk far & wide" }, { "tbDesc", "We walk" }, { "btnCreate", "x" } };
                // A checkbox counts as checked when its name is posted at all, so leaving it out
                // leaves it clear.
                if (verify) form["chkVerify"] = "on";
                return b.PostForm("admin/club_main.aspx", form);
            }

            public static int IdOf(Reply created)
            {
                return int.Parse(Regex.Match(created.Location ?? "", "^/club/(\\d+)/default\\.aspx$").Groups[1].Value);
            }
        }

        private string Url(string rest)
        {
            // The result is relative with no leading slash: for club 42, Url("forum.aspx") is
            // club/42/forum.aspx.
            return "club/" + club.ID + "/" + rest;
        }

        private static string PostBackTarget(string html, string id)
        {
            // Rendered LinkButtons call __doPostBack with their apostrophes encoded as &#39;. The
            // pattern takes the UniqueID of the first one whose name ends in $id, such as
            // a$b$lbtnAccept. When there is no match it returns an empty string, which tests use
            // to assert that a button is absent.
            return Regex.Match(html, "__doPostBack\\(&#39;([^&]*\\$" + id + ")&#39;").Groups[1].Value;
        }

        private int NewTopic(Browser b, string title, string tags, bool toMyBlog = false)
        {
            Dictionary<string, string> form = new Dictionary<string, string> {
                { "txtTitle", title }, { "PostEditor", "Text of " + title }, { "txtTags", tags }, { "btn_Post", "x" } };
            if (toMyBlog) form["chkToMyBlog"] = "on";
            Reply r = b.PostForm(Url("forum/" + Root() + "/post.aspx"), form);
            // A 302 means the post was accepted and redirected.
            Assert.Equal(302, r.Status);
            // The id comes from the topic link in the forum list, so the title must be unique in
            // the club; when titles repeat, the first link wins.
            Match m = Regex.Match(b.Get(Url("forum.aspx")).Body, "/club/" + club.ID + "/forum/\\d+/t(\\d+)\\.aspx\">" + title + "<");
            return int.Parse(m.Groups[1].Value);
        }

        private int Root()
        {
            // Reads the forum number from the post link in the owner's view of the list, making a
            // fresh request on every call.
            return int.Parse(Regex.Match(club.OwnerBrowser.Get(Url("forum.aspx")).Body, "/club/" + club.ID + "/forum/(\\d+)/post\\.aspx").Groups[1].Value);
        }

        [Fact]
        public void CreatedClubShowsItsHomeWithModulesAndTheOwnerAsMember()
        {
            // The fixture's create must have redirected, since every other test relies on this
            // club.
            Assert.Equal(302, club.Created.Status);
            string home = new Browser().Get(Url("default.aspx")).Body;
            // the slogan shows as typed
            Assert.Contains("Walk far &amp; wide", home);
            Assert.DoesNotContain("Walk far & wide", home);
            Assert.Contains("We walk", home);
            Assert.Contains("最新加入", home);
            // The owner shows on the home page among the members, as "N" followed by the account.
            Assert.Contains("N" + club.Owner, home);
            // The member who joined in the fixture still finds the join link on about.aspx.
            Assert.Contains("/System/JoinClub.aspx?ClubID=" + club.ID, club.MemberBrowser.Get(Url("about.aspx")).Body);
            // The panel link shows for the owner only: the guest's home page lacks it, and the
            // owner's has it with the club id.
            Assert.DoesNotContain("club_main.aspx?clubID=", home);
            Assert.Contains("/admin/club_main.aspx?clubID=" + club.ID, club.OwnerBrowser.Get(Url("default.aspx")).Body);
            Assert.Contains(">Hikers", club.OwnerBrowser.Get("admin/club_main.aspx").Body);
            // The site's own home page links the new club.
            Assert.Contains("/club/" + club.ID + "/default.aspx", new Browser().Get("default.aspx").Body);
        }

        [Fact]
        public void OnlyMembersPostAndJoiningAnOpenClubMakesAMember()
        {
            // A guest is sent to the login page.
            Assert.Contains("login.aspx", new Browser().Get(Url("forum/" + Root() + "/post.aspx")).Location);
            string account;
            // A fresh account, so the shared member stays as the fixture made it and the steps
            // before joining can be checked.
            Browser b = Accounts.New("cj", out account);
            // A signed-in non-member is redirected to the club's message2.aspx, whose text is
            // checked next.
            Assert.Equal("/club/" + club.ID + "/message2.aspx", b.Get(Url("forum/" + Root() + "/post.aspx")).Location);
            Assert.Contains("没有在这个圈子发帖的权限", b.Get(Url("message2.aspx")).Body);

            // After joining, the post page answers 200, the join page reports a member, the
            // guest's member list shows the account, and the admin panel still refuses it.
            Assert.Contains("您已加入", Club.Join(b, club.ID).Body);
            Assert.Equal(200, b.Get(Url("forum/" + Root() + "/post.aspx")).Status);
            Assert.Contains("已经是这个圈子的成员", b.Get("System/JoinClub.aspx?ClubID=" + club.ID).Body);
            Assert.Contains("N" + account, new Browser().Get(Url("members.aspx")).Body);
            Assert.Contains("您不是这个圈子的管理员", b.Get("admin/club_main.aspx?clubID=" + club.ID).Body);
        }

        [Fact]
        public void AddFriendOnTheMemberListMakesTheMemberAFriend()
        {
            // Cuts the HTML from the owner's name link up to the next </tr>, which is the owner's
            // row. If the name is missing, IndexOf gives -1 and Substring throws.
            Func<string, string> ownerRow = html => html.Substring(html.IndexOf(">N" + club.Owner + "<")).Split(new[] { "</tr>" }, 2, StringSplitOptions.None)[0];
            string target = PostBackTarget(ownerRow(club.MemberBrowser.Get(Url("members.aspx")).Body), "lbtnAddFriend");
            Assert.NotEqual("", target);
            // Posts the button's UniqueID as __EVENTTARGET, as __doPostBack would.
            string after = club.MemberBrowser.PostForm(Url("members.aspx"), new Dictionary<string, string> { { "__EVENTTARGET", target } }).Body;
            // The button is gone from the owner's row both in the postback reply and, further on,
            // after a fresh load.
            Assert.DoesNotContain("lbtnAddFriend", ownerRow(after));
            Assert.Contains("(" + club.Owner + ")", club.MemberBrowser.Get("admin/friends.aspx").Body);
            Assert.DoesNotContain("lbtnAddFriend", ownerRow(club.MemberBrowser.Get(Url("members.aspx")).Body));
        }

        [Fact]
        public void AClubThatVerifiesTakesApplicationsTheOwnerAccepts()
        {
            // A second club with verification on, named after the owner so that the name is
            // unique.
            int id = Club.IdOf(Club.Create(club.OwnerBrowser, "Closed" + club.Owner, true));
            string account;
            Browser b = Accounts.New("cv", out account);
            // The applicant's note goes in tbDesc, and the owner's panel shows it further on.
            Assert.Contains("申请已发送", b.PostForm("System/JoinClub.aspx?ClubID=" + id, new Dictionary<string, string> {
                { "tbDesc", "let me in" }, { "btnJoin", "x" } }).Body);
            Assert.Contains("正在等待圈主审核", b.Get("System/JoinClub.aspx?ClubID=" + id).Body);

            string panel = "admin/club_main.aspx?clubID=" + id;
            string html = club.OwnerBrowser.Get(panel).Body;
            Assert.Contains("let me in", html);
            // This new club has only this one application, so the first lbtnAccept on the panel is
            // this applicant's.
            club.OwnerBrowser.PostForm(panel, new Dictionary<string, string> { { "__EVENTTARGET", PostBackTarget(html, "lbtnAccept") } });
            Assert.DoesNotContain("let me in", club.OwnerBrowser.Get(panel).Body);
            Assert.Contains("已经是这个圈子的成员", b.Get("System/JoinClub.aspx?ClubID=" + id).Body);
        }

        [Fact]
        public void TopicsShowInTheForumTheHomeTheTagListsAndTheFeed()
        {
            Browser guest = new Browser();
            // The guest views the blog before the topic exists, so the later check proves the list
            // is not served as it was first seen.
            guest.Get(club.Owner + "/blog.aspx");
            // Passing true copies the topic to the owner's blog.
            int topic = NewTopic(club.OwnerBrowser, "Ridge walk", "ridge,summer", true);
            // copied to the owner's blog, it is in the blog's list at once
            Assert.Contains(">Ridge walk</a>", guest.Get(club.Owner + "/blog.aspx").Body);
            Assert.Contains("Ridge walk", guest.Get(Url("default.aspx")).Body);
            string byTag = guest.Get(Url("forum.aspx?tag=ridge")).Body;
            Assert.Contains("Ridge walk", byTag);
            // An unknown tag lists none of the topics.
            Assert.DoesNotContain("Ridge walk", guest.Get(Url("forum.aspx?tag=nosuchtag")).Body);
            string feed = guest.Get(Url("rss.aspx")).Body;
            Assert.Contains("<title>Ridge walk</title>", feed);
            Assert.Contains("/forum/", feed);
            // The feed links the topic under its forum and by its number.
            Assert.Contains("/t" + topic + ".aspx", feed);
        }

        [Fact]
        public void ThreadTakesQuickRepliesRepliesAndQuotesOfTopicAndReply()
        {
            int topic = NewTopic(club.OwnerBrowser, "Lake trip", "lake");
            int root = Root();
            string thread = Url("forum/" + root + "/t" + topic + ".aspx");
            // A quick reply posts to the thread page itself, and 302 marks it as accepted.
            Assert.Equal(302, club.MemberBrowser.PostForm(thread, new Dictionary<string, string> {
                { "txtTitle", "quick" }, { "txtContent", "Count me in" }, { "btnSumbit", "x" } }).Status);
            // A full reply uses its own reply.aspx and the editor field, as NewTopic does.
            Assert.Equal(302, club.MemberBrowser.PostForm(Url("forum/" + root + "/t" + topic + "/reply.aspx"), new Dictionary<string, string> {
                { "txtTitle", "re" }, { "PostEditor", "Bring a boat" }, { "btn_Post", "x" } }).Status);
            string html = new Browser().Get(thread).Body;
            Assert.Contains("Text of Lake trip", html);
            Assert.Contains("Count me in", html);
            Assert.Contains("Bring a boat", html);
            Assert.Contains("【楼主】", html);

            // the topic's quote link quotes the topic, a reply's quotes that reply
            string quoteTopic = club.MemberBrowser.Get(Url("forum/" + root + "/t" + topic + "/quote" + topic + ".aspx")).Body;
            Assert.Contains("Text of Lake trip", quoteTopic);
            Assert.Contains("re:Lake trip", quoteTopic);
            // There is one quote link per post, in page order: the topic, the quick reply, then
            // the full reply, so quotes[2] belongs to "Bring a boat".
            MatchCollection quotes = Regex.Matches(html, "/quote(\\d+)\\.aspx");
            Assert.Equal(3, quotes.Count);
            Assert.Contains("Bring a boat", club.MemberBrowser.Get(Url("forum/" + root + "/t" + topic + "/quote" + quotes[2].Groups[1].Value + ".aspx")).Body);

            // deleting the last reply makes the one before it the forum list's last reply
            Assert.Equal(302, club.OwnerBrowser.PostForm(thread, new Dictionary<string, string> {
                { "txtTitle", "quick" }, { "txtContent", "See you" }, { "btnSumbit", "x" } }).Status);
            Assert.Equal(302, club.MemberBrowser.PostForm(thread, new Dictionary<string, string> {
                { "txtTitle", "quick" }, { "txtContent", "Late one" }, { "btnSumbit", "x" } }).Status);
            // Delete links come in page order, so the last one belongs to the newest reply, "Late
            // one".
            MatchCollection delete = Regex.Matches(club.OwnerBrowser.Get(thread).Body, "__doPostBack\\(&#39;([^&]*\\$lbtnDeleteReply)&#39;");
            club.OwnerBrowser.PostForm(thread, new Dictionary<string, string> { { "__EVENTTARGET", delete[delete.Count - 1].Groups[1].Value } });
            Assert.DoesNotContain("Late one", new Browser().Get(thread).Body);
            string list = new Browser().Get(Url("forum.aspx")).Body;
            // The text from the topic's title to its lnkViewThreads link covers that row's
            // last-reply cell. That cell must now name the owner, who wrote "See you", followed by
            // " @ ".
            list = list.Substring(list.IndexOf(">Lake trip<"));
            Assert.Contains("default.aspx\">N" + club.Owner + "</a> @ ", list.Substring(0, list.IndexOf("lnkViewThreads")));
        }

        [Fact]
        public void OwnerLocksAndSticksTopicsAndMembersCannotModerate()
        {
            int topic = NewTopic(club.OwnerBrowser, "Locked one", "lock");
            string list = club.MemberBrowser.Get(Url("forum.aspx")).Body;
            Assert.Contains("Locked one", list);
            // An empty target means the member's list has no delete button.
            Assert.Equal("", PostBackTarget(list, "lbtnDel"));

            string forum = Url("forum.aspx");
            string owner = club.OwnerBrowser.Get(forum).Body;
            // The row runs from the title to the end of the page, so the first lbtnLock and
            // lbtnTop after it are this topic's. Both targets come from this one load of the page.
            string row = owner.Substring(owner.IndexOf(">Locked one<"));
            club.OwnerBrowser.PostForm(forum, new Dictionary<string, string> { { "__EVENTTARGET", PostBackTarget(row, "lbtnLock") } });
            owner = club.OwnerBrowser.PostForm(forum, new Dictionary<string, string> { { "__EVENTTARGET", PostBackTarget(row, "lbtnTop") } }).Body;
            Assert.Contains("[置顶] <a", owner);
            Assert.Contains("主题已锁", owner);
            // a member sees the pinned topic's 消 too, but clicking it leaves the topic pinned
            string seen = club.MemberBrowser.Get(forum).Body;
            // Clicks the first lbtnCancelTop the member sees, and the owner's view then checks
            // that the click changed nothing.
            club.MemberBrowser.PostForm(forum, new Dictionary<string, string> { { "__EVENTTARGET", PostBackTarget(seen, "lbtnCancelTop") } });
            Assert.Contains("[置顶] <a", club.OwnerBrowser.Get(forum).Body);

            // a locked thread has no reply form and refuses the quick reply
            string thread = Url("forum/" + Root() + "/t" + topic + ".aspx");
            string html = club.MemberBrowser.Get(thread).Body;
            Assert.DoesNotContain("快速回复", html);
            Assert.DoesNotContain("/reply.aspx\">回复", html);

            // Reloaded so that the delete target comes from the page as it stands after the lock
            // and the pin.
            owner = club.OwnerBrowser.Get(forum).Body;
            row = owner.Substring(owner.IndexOf(">Locked one<"));
            owner = club.OwnerBrowser.PostForm(forum, new Dictionary<string, string> { { "__EVENTTARGET", PostBackTarget(row, "lbtnDel") } }).Body;
            Assert.DoesNotContain("Locked one", owner);
        }

        [Fact]
        public void OwnerStartsAnActivityAndMembersSignUp()
        {
            // The owner's panel also creates activities, with tbActTime typed as yyyy-MM-dd HH:mm.
            Reply made = club.OwnerBrowser.PostForm("admin/club_main.aspx?clubID=" + club.ID, new Dictionary<string, string> {
                { "tbActTitle", "Spring hike" }, { "tbActLocation", "West hill" }, { "tbActTime", "2026-05-01 15:30" },
                { "tbActContact", "call me" }, { "tbActCharge", "free" }, { "tbActContent", "Bring water" }, { "btnActivity", "x" } });
            // Success redirects to the club's activity list.
            Assert.Equal("/club/" + club.ID + "/activities.aspx", made.Location);
            // Location starts with '/', which is trimmed to the relative form Get takes here.
            string list = new Browser().Get(made.Location.TrimStart('/')).Body;
            int id = int.Parse(Regex.Match(list, "/club/" + club.ID + "/activity/(\\d+)\\.aspx\">Spring hike<").Groups[1].Value);
            Assert.Contains("Spring hike", new Browser().Get(Url("default.aspx")).Body);
            // The list shows the time with a two-digit year, so 2026-05-01 15:30 appears as
            // 26-05-01 15:30.
            Assert.Contains("26-05-01 15:30", list);

            string detail = Url("activity/" + id + ".aspx");
            string html = club.MemberBrowser.Get(detail).Body;
            Assert.Contains("West hill", html);
            Assert.Contains("Bring water", html);
            // A guest gets no sign-up text on the detail page.
            Assert.DoesNotContain("报名参加", new Browser().Get(detail).Body);
            // The member's sign-up answers 302, after which a guest sees the member listed.
            Assert.Equal(302, club.MemberBrowser.PostForm(detail, new Dictionary<string, string> { { "btnApply", "x" } }).Status);
            Assert.Contains("N" + club.Member, new Browser().Get(detail).Body);
        }
    }
}
