using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using LanguagePack;
using Xunit;
using Browser = Spaces.Tests.WebTests.Browser;
using Reply = Spaces.Tests.WebTests.Reply;

namespace Spaces.Tests
{
    /// <summary>
    /// The msn and if2007 themes over HTTP: a space on each renders through its theme's masters (MsnTemplate and
    /// MsnCommtTemplate, IF2007Template and IF2007Template2), and those masters keep a space to the visitors its
    /// owner allows (profile.aspx). The site has no theme chooser: register.aspx gives a new space the Spaces theme
    /// that Themes.config marks default, so the fixture marks msn, then if2007, default in the test site's own copy
    /// of Themes.config while it registers their owners, and puts the file back.
    /// </summary>
    [Collection("site")]
    public class ThemeTests : IClassFixture<ThemeTests.Owners>
    {
        private static readonly Text text = Resources.GetText("zh-CN", Path.Combine(TestSite.Root, "Languages"));
        private readonly Owners o;

        public ThemeTests(Owners owners)
        {
            o = owners;
        }

        [Fact]
        public void MsnSpaceRendersThroughTheMsnMasters()
        {
            Reply home = new Browser().Get(o.Msn + "/default.aspx");
            Assert.Equal(200, home.Status);
            Assert.Contains("href=\"/themes/msn/style/blue/blue.css\"", home.Body);
            Assert.Equal(200, new Browser().Get("themes/msn/style/blue/blue.css").Status);
            // classicthreecol: the three rows of the msn theme in SupplementalW, MainFocus and SupplementalE
            Assert.Matches("id=\"ctl00_SupplementalW\"[^>]*width=\"180\"[\\s\\S]*id=\"profile\" class=\"Normal\"[\\s\\S]*"
                + "id=\"ctl00_MainFocus\"[^>]*width=\"418\"[\\s\\S]*id=\"blog\" class=\"FullRegionWidth\"[\\s\\S]*"
                + "id=\"ctl00_SupplementalE\"[\\s\\S]*id=\"visitor\"", home.Body);
            Assert.Contains("欢迎来到我的空间", home.Body);
            // the other pages: MsnCommtTemplate, also for the owner's control panel (admin.css added)
            Assert.Contains("href=\"/themes/msn/style/blue/blue.css\"", new Browser().Get(o.Msn + "/blog.aspx").Body);
            Reply panel = o.MsnBrowser.Get("admin/profile.aspx");
            Assert.Contains("href=\"/themes/msn/style/blue/blue.css\"", panel.Body);
            Assert.Contains("/admin/admin.css", panel.Body);

            // ?owner=2 adds the TweakUI part to the owner's view once, not to the space's stored layout
            o.MsnBrowser.Get(o.Msn + "/default.aspx?owner=2");
            Assert.Single(Regex.Matches(o.MsnBrowser.Get(o.Msn + "/default.aspx?owner=2").Body, "id=\"twealui\""));
            Assert.DoesNotContain("id=\"twealui\"", new Browser().Get(o.Msn + "/default.aspx").Body);
        }

        [Fact]
        public void If2007SpaceRendersThroughTheIf2007Masters()
        {
            Reply home = new Browser().Get(o.If + "/default.aspx");
            Assert.Equal(200, home.Status);
            Assert.Contains("href=\"/themes/if2007/Style/pink/color.css\"", home.Body);
            Assert.Equal(200, new Browser().Get("themes/if2007/Style/pink/color.css").Status);
            // classictwocol: two div columns in phColumns
            Assert.Matches("id=\"column_1\" style=\"width:25%;\">\\s*<div class=\"module\" id=\"profile\"[\\s\\S]*"
                + "id=\"column_2\" style=\"width:75%;\">\\s*<div class=\"module\" id=\"blog\"", home.Body);
            Assert.Contains("欢迎来到我的空间", home.Body);
            Assert.Contains("href=\"/themes/if2007/Style/pink/color.css\"", new Browser().Get(o.If + "/blog.aspx").Body);
        }

        [Fact]
        public void MsnSpaceKeptPrivateOrForFriendsShowsStrangersTheNoPermissionPart()
        {
            string home = o.Msn2 + "/default.aspx";
            SetPermission(o.Msn2Browser, o.Msn2, "2");
            Reply anonymous = new Browser().Get(home);
            Assert.Equal(200, anonymous.Status);
            Assert.Contains("id=\"nopermission\"", anonymous.Body);
            Assert.Contains(text["NeedPermission_Title_SignIn"], anonymous.Body);
            Assert.Contains("/login.aspx?returnURL=%2f" + o.Msn2 + "%2fdefault.aspx", anonymous.Body);
            Assert.DoesNotContain("id=\"blog\"", anonymous.Body);
            Reply stranger = o.StrangerBrowser.Get(home);
            Assert.Contains(text["NeedPermission_Title_CantView"], stranger.Body);
            Assert.DoesNotContain("id=\"blog\"", stranger.Body);
            Assert.Contains("id=\"blog\"", o.Msn2Browser.Get(home).Body);
            // a sub-page sends the visitor to the home, which then shows the part; the owner gets the page
            Reply blog = new Browser().Get(o.Msn2 + "/blog.aspx");
            Assert.Equal(302, blog.Status);
            Assert.EndsWith("/" + o.Msn2 + "/default.aspx?returnUrl=%2f" + o.Msn2 + "%2fblog.aspx&NeedPermission=true", blog.Location);
            Reply sent = new Browser().Get(blog.Location);
            Assert.Contains("/login.aspx?returnURL=%2f" + o.Msn2 + "%2fblog.aspx", sent.Body);
            Assert.Equal(200, o.Msn2Browser.Get(o.Msn2 + "/blog.aspx").Status);

            // friends only: a friend is let in, a stranger is not, nor is a friend in private mode
            AddFriend(o.Msn2Browser, o.Friend);
            SetPermission(o.Msn2Browser, o.Msn2, "1");
            Assert.Contains("id=\"blog\"", o.FriendBrowser.Get(home).Body);
            Assert.Equal(200, o.FriendBrowser.Get(o.Msn2 + "/blog.aspx").Status);
            Assert.Contains(text["NeedPermission_Title_CantView"], o.StrangerBrowser.Get(home).Body);
            Assert.Equal(302, o.StrangerBrowser.Get(o.Msn2 + "/blog.aspx").Status);
            SetPermission(o.Msn2Browser, o.Msn2, "2");
            Assert.Contains(text["NeedPermission_Title_CantView"], o.FriendBrowser.Get(home).Body);
        }

        [Fact]
        public void If2007SpaceForFriendsLetsInTheFriendAndTheOwnerOnly()
        {
            string home = o.If2 + "/default.aspx";
            AddFriend(o.If2Browser, o.Friend);
            SetPermission(o.If2Browser, o.If2, "1");
            Assert.Contains("<div class=\"module\" id=\"blog\"", o.FriendBrowser.Get(home).Body);
            Assert.Contains("<div class=\"module\" id=\"blog\"", o.If2Browser.Get(home).Body);
            Reply stranger = o.StrangerBrowser.Get(home);
            Assert.Matches("id=\"column_1\" style=\"width:100%;\">\\s*<div class=\"module\" id=\"nopermission\"", stranger.Body);
            Assert.Contains(text["NeedPermission_Title_CantView"], stranger.Body);
            Assert.Contains(text["NeedPermission_Title_SignIn"], new Browser().Get(home).Body);
            Reply blog = o.StrangerBrowser.Get(o.If2 + "/blog.aspx");
            Assert.Equal(302, blog.Status);
            Assert.Contains("NeedPermission=true", blog.Location);
            Assert.Equal(200, o.FriendBrowser.Get(o.If2 + "/blog.aspx").Status);
        }

        private static void SetPermission(Browser owner, string account, string permission)
        {
            Reply saved = owner.PostForm("admin/profile.aspx", new Dictionary<string, string> {
                { "tbNickName", "N" + account }, { "tbEmail", account + "@example.com" }, { "tbTitle", "N" + account + "的空间" },
                { "tbDescription", "" }, { "dropLanguage", "zh-CN" }, { "dropPermission", permission }, { "btnSave", "x" } });
            Assert.Contains("个人资料已保存", saved.Body);
            Assert.Contains("selected=\"selected\" value=\"" + permission + "\"", saved.Body);
        }

        private static void AddFriend(Browser owner, string friend)
        {
            Reply added = owner.PostForm("admin/friends.aspx", new Dictionary<string, string> { { "tbAccount", friend }, { "btnAdd", "x" } });
            Assert.Contains("(" + friend + ")", added.Body);
        }

        /// <summary>Owners of spaces on msn and on if2007, a friend and a stranger, all signed in.</summary>
        public class Owners
        {
            private static readonly string Run = (DateTime.Now.Ticks / TimeSpan.TicksPerSecond % 100000000).ToString();
            public readonly string Msn, Msn2, If, If2, Friend, Stranger;
            public readonly Browser MsnBrowser = new Browser(), Msn2Browser = new Browser(), IfBrowser = new Browser(),
                If2Browser = new Browser(), FriendBrowser = new Browser(), StrangerBrowser = new Browser();

            public Owners()
            {
                Friend = Register(FriendBrowser, "tf", 0);
                Stranger = Register(StrangerBrowser, "ts", 0);
                string config = Path.Combine(TestSite.Web, "SystemFiles", "Themes.config");
                string original = File.ReadAllText(config);
                try
                {
                    MarkDefault(config, original, "msn");
                    Msn = OnTheme(MsnBrowser, "tm", "msn");
                    Msn2 = OnTheme(Msn2Browser, "tn", "msn");
                    MarkDefault(config, original, "if2007");
                    If = OnTheme(IfBrowser, "ti", "if2007");
                    If2 = OnTheme(If2Browser, "tj", "if2007");
                }
                finally
                {
                    File.WriteAllText(config, original);
                }
            }

            private static void MarkDefault(string config, string original, string theme)
            {
                // the first theme named default is the Spaces one (the Spaces group comes first)
                string text = new Regex("(<Theme name=\"default\"[^>]*) default=\"true\"").Replace(original, "$1", 1);
                text = Regex.Replace(text, "(<Theme name=\"" + theme + "\"[^>]*)>", "$1 default=\"true\">");
                File.WriteAllText(config, text);
            }

            /// <summary>
            /// Registers an account on the theme Themes.config marks default; the site reloads the file when it
            /// changes, so an account made before that lands on the previous default and the next one is tried.
            /// </summary>
            private static string OnTheme(Browser b, string prefix, string theme)
            {
                for (int i = 1; i <= 20; i++, Thread.Sleep(500))
                {
                    Browser next = i == 1 ? b : new Browser();
                    string account = Register(next, prefix, i);
                    if (next.Get(account + "/default.aspx").Body.Contains("/themes/" + theme + "/"))
                        return next == b ? account : Login(b, account);
                }
                throw new Exception("no space on theme " + theme);
            }

            private static string Login(Browser b, string account)
            {
                Reply r = b.PostForm("login.aspx", new Dictionary<string, string> {
                    { "tbName", account }, { "tbPassword", WebTests.Accounts.Password }, { "btnLogin", "x" } });
                Assert.Equal(302, r.Status);
                return account;
            }

            private static string Register(Browser b, string prefix, int n)
            {
                string account = prefix + Run + n;
                Assert.Equal(302, WebTests.Accounts.Register(b, account, WebTests.Accounts.Password).Status);
                return account;
            }
        }
    }
}
