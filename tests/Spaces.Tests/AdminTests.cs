/*
 * Drives the site over HTTP with two signed-in browsers: the site administrator (SiteAdmin) and an
 * ordinary member (Member). Each test posts forms the way a browser would and then checks the
 * pages, the database or modules.config for the effect. Tests that change site-wide state put it
 * back before they end, because other tests read the same site. Examples are the settings test,
 * which restores them in finally, and the role test, which deletes its role. Postback targets such
 * as rptX$ctl00$lbtnDelete address the first row of a repeater, so each test relies on its own
 * item being that row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Spaces.Tests
{
    /// <summary>
    /// Running the site over HTTP: the owner's control panel (/Admin, admin/*.aspx) and the system manage
    /// (admin/system/*.aspx, ManagePage) with site settings, roles and permissions and plug-ins.
    /// </summary>
    [Collection("site")]
    public class AdminTests : IClassFixture<Member>
    {
        /// <summary>
        /// The zh-CN language pack from the test site, so that a message assertion follows the
        /// pack's wording instead of a copied string.
        /// </summary>
        private static readonly LanguagePack.Text text = LanguagePack.Resources.GetText("zh-CN", Path.Combine(TestSite.Root, "Languages"));
        private readonly SiteAdmin admin;
        private readonly Member member;

        /// <summary>
        /// xUnit supplies both arguments from the fixtures. The Member instance is shared by every
        /// test of this class, so its account carries data from one test to the next.
        /// </summary>
        public AdminTests(SiteAdmin admin, Member member)
        {
            this.admin = admin;
            this.member = member;
        }

        /// <summary>
        /// The administrator's browser, signed in by the fixture.
        /// </summary>
        private WebTests.Browser Admin
        {
            get { return admin.Browser; }
        }

        [Fact]
        public void AdminLinkLandsInTheControlPanelThatOffersSystemManageToAdministratorsOnly()
        {
            // {app}/Admin is a folder: the 404 handler sends it to admin/default.aspx, which sends on to main.aspx
            WebTests.Reply landing = Admin.Get("Admin");
            // The first hop goes from the folder address to admin/default.aspx, and the second
            // goes from there to main.aspx.
            Assert.Equal(302, landing.Status);
            Assert.Equal("/admin/default.aspx", landing.Location.ToLower());
            Assert.Equal("/admin/main.aspx", Admin.Get(landing.Location).Location);

            WebTests.Reply panel = Admin.Get("admin/main.aspx");
            Assert.Equal(200, panel.Status);
            foreach (string page in new[] { "profile", "categories", "comments", "links", "friends", "messages", "albums", "club_main" })
                Assert.Contains("href=\"" + page + ".aspx\"", panel.Body);
            // The owner's own space, opened in owner mode (owner=1).
            Assert.Contains("href=\"/" + SiteAdmin.Account + "/default.aspx?owner=1\"", panel.Body);
            Assert.Contains("href=\"/admin/system/default.aspx\"", panel.Body);
            Assert.Contains("/admin/admin.css", panel.Body);
            Assert.Equal(200, Admin.Get("admin/admin.css").Status);

            // The same panel, rendered for a member, has no system manage link. An anonymous
            // visitor is sent to the sign-in page.
            Assert.DoesNotContain("/admin/system/default.aspx", member.Browser.Get("admin/main.aspx").Body);
            Assert.Contains("login.aspx", new WebTests.Browser().Get("Admin").Location);
        }

        [Fact]
        public void SystemManageLetsInOnlyAccountsWithTheManageRight()
        {
            WebTests.Reply home = Admin.Get("admin/system/default.aspx");
            Assert.Equal(200, home.Status);
            Assert.Contains("href=\"settings.aspx\"", home.Body);

            // a member is sent (by script) to the system sign-in, which refuses him and lets the administrator in
            WebTests.Reply denied = member.Browser.Get("admin/system/settings.aspx");
            // The refusal is a script redirect inside a normal page, not an HTTP redirect. The
            // missing settings checkbox proves the form itself was not rendered.
            Assert.Contains("window.location.href='login.aspx'", denied.Body);
            Assert.DoesNotContain("chkEnableVerifyCode", denied.Body);
            WebTests.Browser b = new WebTests.Browser();
            // the system sign-in opens to a visitor; the other system pages still refuse him
            Assert.Equal(200, b.Get("admin/system/login.aspx").Status);
            Assert.Contains("window.location.href='login.aspx'", b.Get("admin/system/settings.aspx").Body);
            // Signing in on the site first shows that the system sign-in is a separate step. The
            // site session alone does not open the system pages, and the system sign-in still
            // checks the right.
            b.PostForm("login.aspx", new Dictionary<string, string> {
                { "tbName", member.Account }, { "tbPassword", WebTests.Accounts.Password }, { "btnLogin", "x" } });
            Assert.Contains("您没有权限访问该资源", SystemLogin(b, member.Account).Body);
            // The same browser, signed in now with the administrator's account, is redirected to
            // the system home.
            WebTests.Reply ok = SystemLogin(b, SiteAdmin.Account);
            Assert.Equal(302, ok.Status);
            Assert.EndsWith("default.aspx", ok.Location);
            Assert.Equal(200, b.Get("admin/system/roles.aspx").Status);

            // MsgPage shows the msg query value HTML-encoded: "no <right>" comes back as "no
            // &lt;right&gt;".
            Assert.Contains("no &lt;right&gt;", new WebTests.Browser().Get("admin/system/MsgPage.aspx?msg=no+%3Cright%3E").Body);
        }

        [Fact]
        public void SiteSettingsAreSavedAndReadByThePages()
        {
            // "many" fails the number check, so nothing is stored, and help.aspx still lacks the
            // new site name.
            WebTests.Reply bad = SaveSettings("Admin test site", true, "many");
            Assert.Contains("请输入正确的数字", bad.Body);
            Assert.DoesNotContain("Admin test site", Admin.Get("help.aspx").Body);
            try
            {
                Assert.Contains("设置已保存", SaveSettings("Admin test site", true, "0").Body);
                WebTests.Reply help = Admin.Get("help.aspx");
                Assert.Contains("Admin test site", help.Body);
                // the language packs of Languages/language.xml, each with its flag
                Assert.Contains("src=\"/images/languages/zh-CN.gif\"", help.Body);
                Assert.Contains("<a href=\"/help.aspx?l=zh-CN\">简体中文</a>", help.Body);
                Assert.Equal(200, Admin.Get("images/languages/zh-CN.gif").Status);
                Assert.Contains("VerifyCode.aspx", new WebTests.Browser().Get("register.aspx").Body);
                // The regex takes the whole input tag of the checkbox so that "checked" is looked
                // for only on that element.
                Assert.Contains("checked", Regex.Match(Admin.Get("admin/system/settings.aspx").Body, "<input[^>]*chkEnableVerifyCode[^>]*>").Value);
            }
            finally
            {
                // This puts the defaults back (no verify code), and the assertion after the block
                // checks that the restore reached the register page.
                SaveSettings("demosite", false, "0");
            }
            Assert.DoesNotContain("VerifyCode.aspx", new WebTests.Browser().Get("register.aspx").Body);
        }

        [Fact]
        public void ARoleWithTheManageRightOpensTheSystemManageToItsMembers()
        {
            // The member's account in the name keeps the role apart from roles made by other runs
            // of this test.
            string role = "managers" + member.Account;
            Assert.Contains("角色已创建", Admin.PostForm("admin/system/roles.aspx", new Dictionary<string, string> {
                { "tbRoleName", role }, { "tbDescription", "site managers" }, { "btnCreate", "x" } }).Body);
            Assert.Contains("角色名称为空或已存在", Admin.PostForm("admin/system/roles.aspx", new Dictionary<string, string> {
                { "tbRoleName", role }, { "btnCreate", "x" } }).Body);

            string page = Admin.Get("admin/system/roles.aspx").Body;
            // Both lookups give "" when the regex finds nothing, so the two NotEqual checks stop
            // the test before posting empty values. The second lookup is the checkbox whose value
            // is CanManageSpace's number.
            string roleID = Regex.Match(page, "<option value=\"(\\d+)\">" + role + "</option>").Groups[1].Value;
            string administer = Regex.Match(page, "name=\"(chkPermissions\\$\\d+)\" value=\"" + (long)Permission.CanManageSpace + "\"").Groups[1].Value;
            Assert.NotEqual("", roleID);
            Assert.NotEqual("", administer);

            // the role gets the system right, the member joins it and may manage the site
            Assert.Contains("权限已保存", Admin.PostForm("admin/system/roles.aspx", new Dictionary<string, string> {
                { "dropRole", roleID }, { "dropAppType", "9999" }, { administer, ((long)Permission.CanManageSpace).ToString() }, { "btnSavePermission", "x" } }).Body);
            WebTests.Reply joined = Admin.PostForm("admin/system/roles.aspx", new Dictionary<string, string> {
                { "dropRole", roleID }, { "tbAccount", member.Account }, { "btnAddUser", "x" } });
            // The page confirms the membership as account, full-width colon, role.
            Assert.Contains(member.Account + "：" + role, joined.Body);
            Assert.Contains("chkEnableVerifyCode", member.Browser.Get("admin/system/settings.aspx").Body);
            WebTests.Reply shown = Admin.PostForm("admin/system/roles.aspx", new Dictionary<string, string> {
                { "dropRole", roleID }, { "dropAppType", "9999" }, { "btnShow", "x" } });
            // Showing the role again renders the saved right as a checked box.
            Assert.Contains("checked", Regex.Match(shown.Body, "<input[^>]*value=\"" + (long)Permission.CanManageSpace + "\"[^>]*>").Value);

            // out of the role, the member is refused again; a deleted role gives no right
            Admin.PostForm("admin/system/roles.aspx", new Dictionary<string, string> {
                { "dropRole", roleID }, { "tbAccount", member.Account }, { "btnRemoveUser", "x" } });
            // Once the member is removed from the role, the right is gone on the next request. The
            // member is then added back so that deleting the role is tested with a member still in
            // it.
            Assert.DoesNotContain("chkEnableVerifyCode", member.Browser.Get("admin/system/settings.aspx").Body);
            Admin.PostForm("admin/system/roles.aspx", new Dictionary<string, string> {
                { "dropRole", roleID }, { "tbAccount", member.Account }, { "btnAddUser", "x" } });
            // The lazy match runs from the role's table cell to the first delete postback after
            // it, which is the delete link of that row.
            string delete = Regex.Match(Admin.Get("admin/system/roles.aspx").Body, role + "</td>[\\s\\S]*?__doPostBack\\(&#39;(rptRoles\\$ctl\\d+\\$lbtnDelete)").Groups[1].Value;
            Assert.Contains("角色已删除", Admin.PostForm("admin/system/roles.aspx", new Dictionary<string, string> {
                { "__EVENTTARGET", delete } }).Body);
            Assert.DoesNotContain("chkEnableVerifyCode", member.Browser.Get("admin/system/settings.aspx").Body);
        }

        [Fact]
        public void InstallingAPlugInOffersItAsASpaceModuleAndRemovingTakesItBack()
        {
            // The test reads modules.config directly to see what installing and removing write.
            string config = Path.Combine(TestSite.Web, "SystemFiles", "modules.config");
            WebTests.Reply list = Admin.Get("admin/system/plugs.aspx");
            Assert.Contains("<td>BlogCalendar</td><td>博客日历</td>", list.Body);
            // Row ctl00 of the plug-in list is the one acted on below.
            Assert.Contains("rptPlugs$ctl00$lbtnInstall", list.Body);

            WebTests.Reply installed = Admin.PostForm("admin/system/plugs.aspx", new Dictionary<string, string> {
                { "__EVENTTARGET", "rptPlugs$ctl00$lbtnInstall" } });
            Assert.Contains("rptPlugs$ctl00$lbtnRemove", installed.Body);
            Assert.Contains("<Name>BlogCalendar</Name>", File.ReadAllText(config));

            // an owner who puts the module in the layout gets the plug-in's control on the space home
            string layout = "<L><Rs><R><Ps><P T=\"BlogCalendar\"/><P T=\"blog\"/></Ps></R></Rs></L>";
            Assert.Equal(302, member.Browser.Post("dllayoutsettings.aspx", "rLayout=onecol&rColor=&homePageLayout=" + Uri.EscapeDataString(layout)).Status);
            // The calendar heading names the current month and year, in the Chinese date form.
            Assert.Contains("<b>" + DateTime.Now.Month + "月 - " + DateTime.Now.Year + "年</b>", member.Browser.Get(member.Account + "/default.aspx").Body);

            WebTests.Reply removed = Admin.PostForm("admin/system/plugs.aspx", new Dictionary<string, string> {
                { "__EVENTTARGET", "rptPlugs$ctl00$lbtnRemove" } });
            Assert.Contains("rptPlugs$ctl00$lbtnInstall", removed.Body);
            // Removing takes the module's entry out of modules.config, not just the install state
            // shown on the page.
            Assert.DoesNotContain("BlogCalendar", File.ReadAllText(config));
        }

        [Fact]
        public void OwnerSavesTheProfileAndManagesCategoriesLinksAndFriends()
        {
            WebTests.Browser b = member.Browser;
            Assert.Contains("个人资料已保存", b.PostForm("admin/profile.aspx", new Dictionary<string, string> {
                { "tbNickName", "Nick " + member.Account }, { "tbEmail", "x@example.com" }, { "tbTitle", "Title of " + member.Account },
                { "tbDescription", "about me" }, { "dropLanguage", "zh-CN" }, { "btnSave", "x" } }).Body);
            // An empty nickname is refused with a message, and the values saved before it stay in
            // place.
            Assert.Contains("昵称和空间标题不能为空", b.PostForm("admin/profile.aspx", new Dictionary<string, string> {
                { "tbNickName", "" }, { "tbTitle", "t" }, { "btnSave", "x" } }).Body);
            WebTests.Reply profile = b.Get("admin/profile.aspx");
            Assert.Contains("value=\"Title of " + member.Account + "\"", profile.Body);
            Assert.Contains("value=\"Nick " + member.Account + "\"", profile.Body);

            // categories: the new one shows in the side bar, renamed, then deleted
            b.PostForm("admin/categories.aspx", new Dictionary<string, string> { { "tbTitle", "Notes" }, { "btnAdd", "x" } });
            Assert.Contains(">Notes</a>", b.Get("admin/main.aspx").Body);
            b.PostForm("admin/categories.aspx", new Dictionary<string, string> {
                { "ctl00$Main$rptCategories$ctl00$tbItemTitle", "Diary" }, { "__EVENTTARGET", "ctl00$Main$rptCategories$ctl00$lbtnUpdate" } });
            Assert.Contains("value=\"Diary\"", b.Get("admin/categories.aspx").Body);
            b.PostForm("admin/categories.aspx", new Dictionary<string, string> { { "__EVENTTARGET", "ctl00$Main$rptCategories$ctl00$lbtnDelete" } });
            Assert.DoesNotContain("Diary", b.Get("admin/categories.aspx").Body);

            // a friend link shows in the side bar of the control panel
            b.PostForm("admin/links.aspx", new Dictionary<string, string> {
                { "tbName", "Example" }, { "tbUrl", "http://example.com/" }, { "dropLinkType", "1" }, { "btnAdd", "x" } });
            Assert.Contains("<a href=\"http://example.com/\" target=\"_self\">Example</a>", b.Get("admin/main.aspx").Body);
            b.PostForm("admin/links.aspx", new Dictionary<string, string> { { "__EVENTTARGET", "ctl00$Main$rptLinks$ctl00$lbtnDelete" } });
            Assert.DoesNotContain("http://example.com/", b.Get("admin/links.aspx").Body);

            // friends: an unknown account or oneself is refused
            Assert.Contains(text["UserError"], b.PostForm("admin/friends.aspx", new Dictionary<string, string> { { "tbAccount", "nobody" + member.Account }, { "btnAdd", "x" } }).Body);
            Assert.DoesNotContain("(" + member.Account + ")", b.PostForm("admin/friends.aspx", new Dictionary<string, string> { { "tbAccount", member.Account }, { "btnAdd", "x" } }).Body);
            // a second member group takes nothing from adding a friend once
            TestSite.Scalar("INSERT IGNORE INTO user_group (GroupID, GroupName, TotalSize, MonthPrice, DomainBind, DefaultGroup, Active) VALUES (2, 'Second', 100, 0, 0, 0, 1)");
            Assert.Contains("(" + SiteAdmin.Account + ")", b.PostForm("admin/friends.aspx", new Dictionary<string, string> { { "tbAccount", SiteAdmin.Account.ToUpper() }, { "btnAdd", "x" } }).Body);
            // Exactly one row in tbl_friends shows that the single add wrote one row even with a
            // second group present.
            Assert.Equal(1L, Convert.ToInt64(TestSite.Scalar("SELECT COUNT(*) FROM tbl_friends WHERE Account = ?p0 AND FAccount = ?p1", member.Account, SiteAdmin.Account)));
            b.PostForm("admin/friends.aspx", new Dictionary<string, string> { { "__EVENTTARGET", "ctl00$Main$rptFriends$ctl00$lbtnDelete" } });
            Assert.DoesNotContain("(" + SiteAdmin.Account + ")", b.Get("admin/friends.aspx").Body);
        }

        [Fact]
        public void OwnerReadsAndDeletesTheOwnMessagesAndComments()
        {
            string subject = "Hi " + member.Account;
            // The message body holds a newline, which the reading page must render as a line
            // break.
            Assert.Equal(200, Admin.PostForm("system/SendMessage.aspx?ToUser=" + member.Account, new Dictionary<string, string> {
                { "tbSubject", subject }, { "tbBody", "first line\nsecond line" }, { "btnSend", "x" } }).Status);
            WebTests.Browser b = member.Browser;
            // An unread message is listed with the [新] mark. The capture is its id, and it is ""
            // when the message is missing.
            string id = Regex.Match(b.Get("admin/messages.aspx").Body, "messages.aspx\\?id=(\\d+)\">\\[新\\] " + subject).Groups[1].Value;
            Assert.NotEqual("", id);
            Assert.Contains("first line<br />second line", b.Get("admin/messages.aspx?id=" + id).Body);
            // The administrator cannot read the member's message by its id. After the member reads
            // it, the [新] mark is gone.
            Assert.DoesNotContain("first line", Admin.Get("admin/messages.aspx?id=" + id).Body);
            Assert.DoesNotContain("[新] " + subject, b.Get("admin/messages.aspx").Body);
            b.PostForm("admin/messages.aspx", new Dictionary<string, string> { { "__EVENTTARGET", "ctl00$Main$rptMessages$ctl00$lbtnDelete" } });
            Assert.DoesNotContain(subject, b.Get("admin/messages.aspx").Body);

            // a comment on the member's post: another owner's panel does not delete it, the member does
            WebTests.Browser other = WebTests.Accounts.New("gc", out _);
            // Saving the post redirects to the post page, and Location is where the other account
            // posts its comment.
            WebTests.Reply post = b.PostForm("admin/editPost.aspx", new Dictionary<string, string> {
                { "tbTitle", "Commented" }, { "tbText", "<p>text</p>" }, { "chkComment", "on" }, { "btnSave", "x" } });
            string comment = "comment for " + member.Account;
            other.PostForm(post.Location, new Dictionary<string, string> {
                { "tbTitle", "Re & more" }, { "tbName", "other" }, { "tbComment", "<b>" + comment }, { "btnSubmit", "x" } });
            // the title and text as the post page shows them, the date in the site's format
            string list = b.Get("admin/comments.aspx").Body;
            // The title is HTML-encoded exactly once ("&" becomes "&amp;", never "&amp;amp;"). The
            // comment text is encoded and follows a line break.
            Assert.Contains(">Re &amp; more</a>", list);
            Assert.DoesNotContain("&amp;amp;", list);
            Assert.Contains("<br />&lt;b&gt;" + comment, list);
            // The date is shown as yyyy-MM-dd HH:mm.
            Assert.Matches("<td>\\d{4}-\\d\\d-\\d\\d \\d\\d:\\d\\d</td>", list);
            // The other owner's delete acts on the other owner's own list, so the member's comment
            // survives until the member deletes it.
            Assert.DoesNotContain(comment, other.PostForm("admin/comments.aspx", new Dictionary<string, string> {
                { "__EVENTTARGET", "ctl00$Main$rptComments$ctl00$lbtnDelete" } }).Body);
            Assert.Contains(comment, b.Get("admin/comments.aspx").Body);
            b.PostForm("admin/comments.aspx", new Dictionary<string, string> { { "__EVENTTARGET", "ctl00$Main$rptComments$ctl00$lbtnDelete" } });
            Assert.DoesNotContain(comment, b.Get("admin/comments.aspx").Body);
        }

        /// <summary>
        /// The form posts 10485760 bytes (10 × 1024 × 1024) as the largest disk file, and RSS and
        /// ATOM are on in every save.
        /// </summary>
        private WebTests.Reply SaveSettings(string siteName, bool verifyCode, string dayRegIPCount)
        {
            Dictionary<string, string> form = new Dictionary<string, string> {
                { "tbSiteName", siteName }, { "tbDayRegIPCount", dayRegIPCount }, { "tbMaxDiskFileLength", "10485760" },
                { "chkEnableRSS", "on" }, { "chkEnableATOM", "on" }, { "btnSave", "x" } };
            // The checkbox is posted only when checked, as a browser does, so leaving it out turns
            // the verify code off.
            if (verifyCode)
                form["chkEnableVerifyCode"] = "on";
            return Admin.PostForm("admin/system/settings.aspx", form);
        }

        /// <summary>
        /// System sign-in with the password shared by the test accounts.
        /// </summary>
        private static WebTests.Reply SystemLogin(WebTests.Browser b, string account)
        {
            return b.PostForm("admin/system/login.aspx", new Dictionary<string, string> {
                { "tbName", account }, { "tbPassword", WebTests.Accounts.Password }, { "btnLogin", "x" } });
        }
    }
}
