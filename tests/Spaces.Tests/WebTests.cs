using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using LanguagePack;
using Xunit;

namespace Spaces.Tests
{
    /// <summary>
    /// The site and account jobs over HTTP, against the site that test.sh starts (SPACES_TEST_URL) on its
    /// own fresh database: register, log in and out, system messages, the portal and the tag list.
    /// </summary>
    [Collection("site")]
    public class WebTests : IClassFixture<WebTests.Accounts>
    {
        private readonly Accounts accounts;
        private static readonly Text text = Resources.GetText("zh-CN", Path.Combine(TestSite.Root, "Languages"));
        private static readonly Messages messages = Resources.GetMessages("zh-CN", Path.Combine(TestSite.Root, "Languages"));

        public WebTests(Accounts accounts)
        {
            this.accounts = accounts;
        }

        [Fact]
        public void RegisterCreatesAccountsSignsInAndRefusesATakenName()
        {
            // both accounts of the fixture were created and signed in, each sent to its new space
            Assert.Equal(302, accounts.FirstReply.Status);
            Assert.Equal("/" + accounts.First + "/default.aspx", accounts.FirstReply.Location);
            Assert.True(accounts.FirstBrowser.SignedIn);
            Assert.Equal(302, accounts.SecondReply.Status);
            Assert.Equal("/" + accounts.Second + "/default.aspx", accounts.SecondReply.Location);

            // the form shows the agreement of Templates.config
            Reply form = new Browser().Get("register.aspx");
            Assert.Contains("欢迎注册", form.Body);

            Browser b = new Browser();
            Reply taken = Accounts.Register(b, accounts.First.ToUpper(), "other1");
            Assert.Equal(200, taken.Status);
            Assert.Contains(text["Register_DuplicateUsername"], taken.Body);
            Assert.False(b.SignedIn);

            Reply bad = Accounts.Register(b, "a b", "other1");
            Assert.Contains(text["Register_InvalidUserName"], bad.Body);
            Assert.False(b.SignedIn);
            // "admin" names the control panel's folder
            Assert.Contains("message.aspx", Accounts.Register(b, "Admin", "other1").Location);
            Assert.False(b.SignedIn);
        }

        [Fact]
        public void LoginAcceptsTheRightPasswordOnlyAndLogoutEndsIt()
        {
            Browser b = new Browser();
            Reply wrong = Login(b, accounts.First, "not-the-password", null);
            Assert.Equal(200, wrong.Status);
            Assert.Contains(text["PasswordError"], wrong.Body);
            Assert.False(b.SignedIn);

            Reply unknown = Login(b, "nobody" + accounts.First, Accounts.Password, null);
            Assert.Contains(text["UserError"], unknown.Body);
            Assert.False(b.SignedIn);

            // the control panel needs a signed-in user; login goes back where it was sent from
            Reply denied = b.Get("admin/editPost.aspx");
            Assert.Equal(302, denied.Status);
            Assert.Contains("login.aspx", denied.Location);

            Reply ok = Login(b, accounts.First, Accounts.Password, "/admin/editPost.aspx");
            Assert.Equal(302, ok.Status);
            Assert.Equal("/admin/editPost.aspx", ok.Location);
            Assert.True(b.SignedIn);
            Assert.Equal(200, b.Get("admin/editPost.aspx").Status);

            // without a return address the user lands in the own space
            Browser b2 = new Browser();
            Assert.Equal("/" + accounts.Second + "/default.aspx", Login(b2, accounts.Second, Accounts.Password, null).Location);

            Reply logout = b.Get("logout.aspx");
            Assert.Equal(302, logout.Status);
            Assert.Equal("/default.aspx", logout.Location);
            Assert.False(b.SignedIn);
            Assert.Equal(302, b.Get("admin/editPost.aspx").Status);
        }

        [Fact]
        public void MessagePageShowsTheSystemMessage()
        {
            Browser b = new Browser();
            foreach (int id in new[] { 3, 6 })
            {
                Reply r = b.Get("message.aspx?messageID=" + id);
                Assert.Equal(200, r.Status);
                Assert.Contains(messages[id].Title, r.Body);
                Assert.Contains(messages[id].Body, r.Body);
            }
            Assert.Equal(404, b.Get("message.aspx?messageID=99").Status);
        }

        [Fact]
        public void PortalListsTheNewSpacesAndTheirFirstPost()
        {
            // the portal's lists stay cached for a minute of IFCache units (12 s at the test site's cacheFactor=1),
            // so wait for them to catch up
            string space = "/" + accounts.First + "/default.aspx";
            string post = "href=\"/" + accounts.First + "/blog/";
            Reply r = null;
            for (DateTime end = DateTime.Now.AddSeconds(60); DateTime.Now < end; Thread.Sleep(1000))
            {
                r = new Browser().Get("default.aspx");
                if (r.Body.Contains(post) && r.Body.Contains(space)) break;
            }
            Assert.Equal(200, r.Status);
            Assert.Contains(space, r.Body);
            Assert.Contains(post, r.Body);
            Assert.Contains("欢迎来到我的空间", r.Body);
            Assert.Contains("/tagtoplist.aspx", r.Body);
        }

        [Fact]
        public void TagListShowsTheTagsOfANewPost()
        {
            Browser b = new Browser();
            Login(b, accounts.Second, Accounts.Password, null);
            string tag = "webtag" + accounts.Second;
            Reply saved = b.PostForm("admin/editPost.aspx", new Dictionary<string, string> {
                { "tbTitle", "Tagged post" }, { "tbText", "<p>text</p>" }, { "tbTags", tag + ",second" },
                { "chkComment", "on" }, { "btnSave", "x" } });
            Assert.Equal(302, saved.Status);
            Match m = Regex.Match(saved.Location ?? "", "^/" + accounts.Second + "/blog/(\\d+)\\.aspx$");
            Assert.True(m.Success, saved.Location);

            Reply list = b.Get("tagtoplist.aspx");
            Assert.Equal(200, list.Status);
            Assert.Contains("href=\"/tagtoplist.aspx?tag=" + tag + "\"", list.Body);

            Reply posts = b.Get("tagtoplist.aspx?tag=" + tag);
            Assert.Contains("href=\"" + saved.Location + "\"", posts.Body);
            Assert.Contains("Tagged post", posts.Body);
            Assert.DoesNotContain("欢迎来到我的空间", posts.Body);
        }

        private static Reply Login(Browser b, string name, string password, string returnUrl)
        {
            string page = "login.aspx" + (returnUrl == null ? "" : "?ReturnUrl=" + HttpUtility.UrlEncode(returnUrl));
            return b.PostForm(page, new Dictionary<string, string> {
                { "tbName", name }, { "tbPassword", password }, { "btnLogin", "x" } });
        }

        /// <summary>Two accounts registered through register.aspx, shared by the tests.</summary>
        public class Accounts
        {
            public const string Password = "secret1";
            /// <summary>This run's number (the seconds of its start time), to make names no earlier run used.</summary>
            public static readonly string Run = (DateTime.Now.Ticks / TimeSpan.TicksPerSecond % 100000000).ToString();
            private static int count;
            public readonly string First = "wa" + Run, Second = "wb" + Run;
            public readonly Browser FirstBrowser = new Browser();
            public readonly Reply FirstReply, SecondReply;

            public Accounts()
            {
                FirstReply = Register(FirstBrowser, First, Password);
                SecondReply = Register(new Browser(), Second, Password);
            }

            /// <summary>A fresh account (prefix + Run + a number), registered and so signed in; returns its browser.</summary>
            public static Browser New(string prefix, out string account)
            {
                account = prefix + Run + Interlocked.Increment(ref count);
                Browser b = new Browser();
                Assert.Equal(302, Register(b, account, Password).Status);
                return b;
            }

            public static Reply Register(Browser b, string account, string password)
            {
                return b.PostForm("register.aspx", new Dictionary<string, string> {
                    { "tbAccount", account }, { "tbPassword", password }, { "tbPassword2", password },
                    { "tbNickName", "N" + account }, { "tbEmail", account + "@example.com" },
                    { "chkAgree", "on" }, { "btnRegister", "x" } });
            }
        }

        public class Reply
        {
            public int Status;
            public string Location;
            public string Body;
            public string SetCookie;
        }

        /// <summary>A client with its own cookies; redirects are not followed.</summary>
        public class Browser
        {
            public static readonly Uri Site = new Uri(Environment.GetEnvironmentVariable("SPACES_TEST_URL") ?? "http://127.0.0.1:8081/");
            private readonly CookieContainer cookies = new CookieContainer();

            public bool SignedIn
            {
                get
                {
                    Cookie c = cookies.GetCookies(Site)[".SPACESAUTH"];
                    return c != null && c.Value.Length > 0;
                }
            }

            /// <summary>
            /// An absolute address that a page shows: the site builds it from the request's host, without a port
            /// (start.sh serves on port 80); here it gets the test site's port.
            /// </summary>
            public static string AtTestPort(string shown)
            {
                UriBuilder u = new UriBuilder(shown);
                Assert.Equal(Site.Host, u.Host);
                u.Port = Site.Port;
                return u.Uri.ToString();
            }

            public Reply Get(string path)
            {
                return Send(path, null, null);
            }

            /// <summary>
            /// Gets the page, then posts its form back with its hidden fields and the given values;
            /// a key names a control by its ID (matched against the end of the field name).
            /// </summary>
            public Reply PostForm(string path, Dictionary<string, string> values)
            {
                return PostForm(path, values, null, null);
            }

            /// <summary>
            /// As PostForm; with a file (fileName, not null) the form goes as multipart/form-data, the file in
            /// field "file1" (the upload field UploadHelper reads). A given value replaces a hidden field of its name.
            /// </summary>
            public Reply PostForm(string path, Dictionary<string, string> values, string fileName, byte[] file)
            {
                string html = Get(path).Body;
                Dictionary<string, string> fields = new Dictionary<string, string>();
                foreach (Match m in Regex.Matches(html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                    fields[m.Groups[1].Value] = HttpUtility.HtmlDecode(m.Groups[2].Value);
                foreach (KeyValuePair<string, string> v in values)
                {
                    Match name = Regex.Match(html, "name=\"((?:[^\"]*\\$)?" + v.Key + ")\"");
                    fields[name.Success ? name.Groups[1].Value : v.Key] = v.Value;
                }
                if (fileName == null)
                    return Post(path, fields);
                string boundary = Guid.NewGuid().ToString("N");
                MemoryStream body = new MemoryStream();
                foreach (KeyValuePair<string, string> f in fields)
                    Write(body, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n");
                Write(body, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"file1\"; filename=\"" + fileName
                    + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                body.Write(file, 0, file.Length);
                Write(body, "\r\n--" + boundary + "--\r\n");
                return Send(path, body.ToArray(), "multipart/form-data; boundary=" + boundary);
            }

            private static void Write(Stream s, string text)
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                s.Write(data, 0, data.Length);
            }

            /// <summary>Posts the given urlencoded form as it is (no page state).</summary>
            public Reply Post(string path, string form)
            {
                return Send(path, Encoding.UTF8.GetBytes(form), "application/x-www-form-urlencoded");
            }

            /// <summary>Posts the fields as a plain form (no page state), as the site's scripts send them.</summary>
            public Reply Post(string path, Dictionary<string, string> fields)
            {
                StringBuilder form = new StringBuilder();
                foreach (KeyValuePair<string, string> f in fields)
                    form.Append(form.Length > 0 ? "&" : "").Append(HttpUtility.UrlEncode(f.Key)).Append('=').Append(HttpUtility.UrlEncode(f.Value));
                return Post(path, form.ToString());
            }

            /// <summary>
            /// One request without a browser's cookies: with the given Cookie header, and Host header if not null.
            /// (Mono writes an empty cookie domain as "domain=", which browsers ignore but .NET's CookieContainer refuses.)
            /// </summary>
            public static Reply Raw(string path, string host, string cookie)
            {
                return Send(path, null, null, null, host, cookie);
            }

            private Reply Send(string path, byte[] form, string contentType)
            {
                return Send(path, form, contentType, cookies, null, null);
            }

            private static Reply Send(string path, byte[] form, string contentType, CookieContainer jar, string host, string cookie)
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(new Uri(Site, path));
                req.CookieContainer = jar;
                req.AllowAutoRedirect = false;
                req.Timeout = 120000;
                if (host != null) req.Host = host;
                if (cookie != null) req.Headers[HttpRequestHeader.Cookie] = cookie;
                if (form != null)
                {
                    req.Method = "POST";
                    req.ContentType = contentType;
                    using (Stream s = req.GetRequestStream()) s.Write(form, 0, form.Length);
                }
                HttpWebResponse resp;
                try
                {
                    resp = (HttpWebResponse)req.GetResponse();
                }
                catch (WebException e) when (e.Response != null)
                {
                    resp = (HttpWebResponse)e.Response;
                }
                using (resp)
                using (StreamReader r = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
                {
                    return new Reply { Status = (int)resp.StatusCode, Location = resp.Headers["Location"], Body = r.ReadToEnd(),
                        SetCookie = resp.Headers["Set-Cookie"] };
                }
            }
        }
    }
}
