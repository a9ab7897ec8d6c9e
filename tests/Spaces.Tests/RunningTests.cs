using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using Spaces.Backup;
using Spaces.Data;
using Xunit;
using Browser = Spaces.Tests.WebTests.Browser;
using Reply = Spaces.Tests.WebTests.Reply;

namespace Spaces.Tests
{
    /// <summary>
    /// Running the site: the visit counter (webcount.aspx, WebCountHandler), a 404 for a path with no
    /// file, folder or page (nginx -> 404.aspx, Http404), domain-to-user mapping while the site runs
    /// unlicensed, the installer (DBCustomAction) as Mono's installutil finds it, and the XML of a
    /// blog backup (BackupWriter), written in the data tests' application on the test database.
    /// </summary>
    [Collection("site")]
    public class RunningTests : IClassFixture<DataTests.Site>
    {
        private static readonly Uri Site = Browser.Site;
        private const string Counter = "I_favourite_sta_Cookies";
        private readonly DataTests.Site data;

        public RunningTests(DataTests.Site data)
        {
            this.data = data;
        }

        [Fact]
        public void CounterNamesItsCookieInLowerCaseAndStartsANewVisitOnAnotherDay()
        {
            string account = "cnt" + DateTime.Now.Ticks % 100000000;
            Reply first = Browser.Raw("webcount.aspx?Account=" + account.ToUpper() + "&Page=%2Fa&ref=http%3A%2F%2Fx%2F", null, null);
            Assert.Equal(200, first.Status);
            Match c = Regex.Match(first.SetCookie ?? "", "^" + Counter + account + "=SiteLogID=(\\d+)&DateVisited=" + DateTime.Now.ToString("yyyy-MM-dd") + ";");
            Assert.True(c.Success, first.SetCookie);
            int id = int.Parse(c.Groups[1].Value);
            Assert.Equal(account + "|/a|http://x/|1", Row(id));

            // a cookie from another day starts a new visit and leaves the old one as it was (SpaceTests has a same-day visit)
            Reply nextDay = Browser.Raw("webcount.aspx?Account=" + account + "&Page=%2Fb", null, Counter + account + "=SiteLogID=" + id + "&DateVisited=2000-01-01");
            Match n = Regex.Match(nextDay.SetCookie ?? "", "^" + Counter + account + "=SiteLogID=(\\d+)");
            Assert.True(n.Success && int.Parse(n.Groups[1].Value) > id, nextDay.SetCookie);
            Assert.Equal(account + "|/b||1", Row(int.Parse(n.Groups[1].Value)));
            Assert.Equal(account + "|/a|http://x/|1", Row(id));
        }

        [Fact]
        public void NotFoundPathsGoThroughHttp404ToTheFolderHome()
        {
            // a space name without its page, an unknown one too, and a missing file: the folder's default.aspx
            Assert.EndsWith("/" + SiteAdmin.Account + "/default.aspx", Browser.Raw(SiteAdmin.Account, null, null).Location);
            Reply unknown = Browser.Raw("nosuchspace", null, null);
            Assert.Equal(302, unknown.Status);
            Assert.Equal(new Uri(Site, "/nosuchspace/default.aspx"), new Uri(Site, unknown.Location));
            Assert.Equal(new Uri(Site, "/themes/default.aspx"), new Uri(Site, Browser.Raw("themes/nosuch.gif", null, null).Location));
            // the handler reads the IIS form of the error URL itself
            Assert.Equal(new Uri(Site, "/x/y/default.aspx"), new Uri(Site, Browser.Raw("404.aspx?404;" + new Uri(Site, "/x/y"), null, null).Location));

            // files are served as they are; a 404 of a page (.aspx) is ASP.NET's, or the page's own
            Assert.Equal(200, Browser.Raw("themes/default/style.css", null, null).Status);
            Assert.Equal(404, Browser.Raw("nosuchpage.aspx", null, null).Status);
            Assert.Equal(404, Browser.Raw("message.aspx?messageID=99", null, null).Status);
        }

        [Fact]
        public void UnlicensedSiteMapsNoHostToASpace()
        {
            // Unlicensed, "{account}.host" is not read as that account's space: the counter gets no
            // account from the host, and /blog.aspx is not rewritten to /{account}/blog.aspx
            string host = SiteAdmin.Account + ".spaces.test:" + Site.Port;
            Reply count = Browser.Raw("webcount.aspx", host, null);
            Assert.StartsWith(Counter + "=SiteLogID=", count.SetCookie);
            Assert.Equal(404, Browser.Raw("blog.aspx", host, null).Status);
            Assert.StartsWith(Counter + "bob=", Browser.Raw("webcount.aspx?Account=bob", host, null).SetCookie);
        }

        [Fact]
        public void InstallutilFindsTheInstallerAndStopsBeforeTheDatabase()
        {
            // Mono's installutil creates each [RunInstaller(true)] Installer and calls Install, but gives it
            // no InstallContext: DBCustomAction stops at Context.Parameters, before any server or Web.Config
            string dll = Path.Combine(TestSite.Root, "..", "006_DBCustomAction", "bin", "Debug", "DBCustomAction.dll");
            string dir = Path.Combine(Path.GetTempPath(), "spaces-install-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                File.Copy(dll, Path.Combine(dir, "DBCustomAction.dll"));
                ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location), "installutil.exe") + "\" DBCustomAction.dll");
                psi.WorkingDirectory = dir;
                psi.UseShellExecute = false;
                psi.RedirectStandardOutput = psi.RedirectStandardError = true;
                string output;
                using (Process p = Process.Start(psi))
                {
                    output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                    p.WaitForExit();
                }
                Assert.Contains("OnBeforeInstall", output);
                Assert.Contains("installer of type DBCustomAction.DBCustomAction", output);
                Assert.Equal(new[] { Path.Combine(dir, "DBCustomAction.dll") }, Directory.GetFileSystemEntries(dir));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void BackupHoldsEachPostWithItsTextAndComments()
        {
            // the lambda runs in the data tests' application domain, so it captures nothing
            string[] v = data.Host.Run(() =>
            {
                DateTime added = new DateTime(2020, 1, 2, 3, 4, 5);
                ISpacesProvider p = SpacesDataProvider.Instance();
                string acc = DataTests.Host.NewAccount(p);
                int blogID = p.GetUserConfig(acc).BlogID;
                WeblogPost post = DataTests.Host.NewPost(blogID, acc, "Kept", added);
                post.Text = "<p>All of it</p>";
                post.ID = p.CreatePost(post);
                WeblogPost reply = DataTests.Host.NewPost(blogID, "guest", "Re", DateTime.Now);
                reply.PostType = PostType.Comment;
                reply.ParentID = post.ID;
                reply.Text = "A comment";
                p.CreatePost(reply);
                TestHost.Begin("Account=" + acc); // the request of a backup of the space ?Account=acc
                return new[] { acc, new BackupWriter(new List<WeblogPost> { p.GetPost(post.ID, blogID) }).GetXml, added.ToUniversalTime().ToString("r") };
            });
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(v[1]);
            Assert.Equal("type=\"text/xsl\" href=\"Stylesheets/backup.xsl\"", doc.SelectSingleNode("processing-instruction('xml-stylesheet')").Value);
            XmlElement root = doc.DocumentElement;
            Assert.Equal(new[] { "backup", v[0], "Space of " + v[0] }, new[] { root.Name, root.GetAttribute("account"), root["title"].InnerText });
            Assert.EndsWith("/" + v[0] + "/default.aspx", root["link"].InnerText);
            XmlElement entry = root["entry"];
            Assert.Equal(new[] { v[0], "Kept", v[2], "<p>All of it</p>", "guest", "A comment" },
                new[] { entry["dc:creator"].InnerText, entry["title"].InnerText, entry["pubDate"].InnerText, entry["body"].InnerText,
                    entry["comments"]["Author"].InnerText, entry["comments"]["Content"].InnerText });
        }

        /// <summary>Account|Page|Referrer|PageViews of a visit row in the web site's database.</summary>
        private static string Row(int id)
        {
            return (string)TestSite.Scalar("SELECT CONCAT_WS('|', `Account`, `Page`, `Referrer`, `PageViews`) FROM `tbl_sitelog` WHERE `ID` = ?p0", id);
        }
    }
}
