/*
 * Exercises the pingback endpoint end to end. NewPost creates a fresh account and post through the
 * admin form. SourceServer starts a local HTTP listener that plays the page making the link. Ping
 * wraps a source and target URL in a pingback.ping call, which Call posts to pingback.aspx and
 * returns as text. The first test checks that an accepted ping then shows on the post page; the
 * second drives each fault path and a repeated ping. Each test closes its listener in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Xunit;
using Browser = Spaces.Tests.WebTests.Browser;
using Reply = Spaces.Tests.WebTests.Reply;

namespace Spaces.Tests
{
    /// <summary>
    /// pingback.aspx, the XML-RPC pingback server every post page names (PingPackTag): a ping whose source page
    /// (served here by a local HttpListener) links to a post becomes a trackback entry of the post; the faults.
    /// </summary>
    [Collection("site")]
    public class PingbackTests
    {
        /// <summary>
        /// Resolved once for all tests here, and each page path is combined against it. A
        /// SPACES_TEST_URL value with a path needs a trailing slash, because Uri(Uri, string)
        /// replaces the last path segment otherwise.
        /// </summary>
        private static readonly Uri Site = new Uri(Environment.GetEnvironmentVariable("SPACES_TEST_URL") ?? "http://127.0.0.1:8081/");

        /// <summary>
        /// Saves a post as a new account and reads the post's ID from the redirect the save answers
        /// with. A null Location becomes "", fails the anchored match and reports the Location as
        /// the assertion message.
        /// </summary>
        private static int NewPost(out string account)
        {
            Browser b = WebTests.Accounts.New("pb", out account);
            // The form fields are posted as a browser would send them, including btnSave as the
            // pressed button.
            Reply r = b.PostForm("admin/editPost.aspx", new Dictionary<string, string> {
                { "tbTitle", "Pinged" }, { "tbText", "<p>pinged</p>" }, { "tbTags", "" }, { "ddlCategory", "0" },
                { "tbNewCategory", "" }, { "chkComment", "on" }, { "btnSave", "x" } });
            // Example: Location "/pb123/blog/42.aspx" matches with group 1 "42", so NewPost
            // returns 42; any other Location fails the assertion above the parse.
            Match m = Regex.Match(r.Location ?? "", "^/" + account + "/blog/(\\d+)\\.aspx$");
            Assert.True(m.Success, r.Location);
            return int.Parse(m.Groups[1].Value);
        }

        private static string Ping(string source, string target)
        {
            // Built by concatenation: the source goes in a <string> value and the target in a bare
            // <value>. Both are HTML-encoded, so the & of a query such as to?t=... becomes &amp;
            // and the XML stays well-formed.
            return Call("<?xml version=\"1.0\"?><methodCall><methodName>pingback.ping</methodName><params><param><value><string>"
                + HttpUtility.HtmlEncode(source) + "</string></value></param><param><value>" + HttpUtility.HtmlEncode(target)
                + "</value></param></params></methodCall>");
        }

        private static string Call(string xml)
        {
            // Faults are read from the reply body, because GetResponse throws WebException on a
            // 4xx or 5xx status instead of returning the body.
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(new Uri(Site, "pingback.aspx"));
            req.Method = "POST";
            req.ContentType = "text/xml";
            byte[] data = Encoding.UTF8.GetBytes(xml);
            // The body has to be written and its stream closed before GetResponse sends the
            // request.
            using (Stream s = req.GetRequestStream()) s.Write(data, 0, data.Length);
            using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
            using (StreamReader r = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
                return r.ReadToEnd();
        }

        /// <summary>/to?t=URL: a page titled "Source Post" linking to URL; /none: a page without links; else 404.</summary>
        private static HttpListener SourceServer(out string root)
        {
            // root receives the listener's base URL, to which the tests append "to?t=..." or
            // "none". The t value is attribute-encoded so that a target carrying its own query
            // stays intact inside href.
            return TestSite.Serve(r => r.Url.AbsolutePath == "/to"
                ? "<html><head><title>Source Post</title></head><body><a href=\"" + HttpUtility.HtmlAttributeEncode(r.QueryString["t"]) + "\">read this</a></body></html>"
                : r.Url.AbsolutePath == "/none" ? "<html><head><title>Quiet</title></head><body>no links</body></html>" : null, "text/html", out root);
        }

        [Fact]
        public void APingFromAPageLinkingToThePostShowsOnThePost()
        {
            string a, root;
            int id = NewPost(out a);
            // The target is built absolute from Site so that it matches, character for character,
            // the href the source page carries.
            string target = new Uri(Site, a + "/blog/" + id + ".aspx").ToString();
            HttpListener server = SourceServer(out root);
            try
            {
                // The post page advertises the endpoint in a pingback link element before any ping
                // is sent.
                Assert.Contains("<link rel=\"pingback\" href=\"http://", new Browser().Get(a + "/blog/" + id + ".aspx").Body);
                // UrlEncode keeps the target's own colon, slashes and query out of the listener's
                // query string; QueryString decodes it back for the href.
                string source = root + "to?t=" + HttpUtility.UrlEncode(target);
                string reply = Ping(source, target);
                Assert.Contains("<methodResponse><params><param><value><string>", reply);
                Assert.DoesNotContain("<fault>", reply);

                string post = new Browser().Get(a + "/blog/" + id + ".aspx").Body;
                Assert.Contains("【TrackBack】", post);
                // The link text is the source page's <title>, which shows the server fetched the
                // source and read its title.
                Assert.Contains("href=\"" + HttpUtility.HtmlAttributeEncode(source) + "\">Source Post</a>", post);
            }
            finally
            {
                server.Close();
            }
        }

        [Fact]
        public void PingsWithoutALinkToAKnownPostOrRepeatedAreFaults()
        {
            string a, o, root;
            int id = NewPost(out a);
            NewPost(out o);
            string target = new Uri(Site, a + "/blog/" + id + ".aspx").ToString();
            HttpListener server = SourceServer(out root);
            string source = root + "to?t=" + HttpUtility.UrlEncode(target);
            try
            {
                // A plain GET, which carries no XML-RPC call, is refused with HTTP 405.
                Assert.Equal(405, new Browser().Get("pingback.aspx").Status);
                // A call without params and a truncated document both come back in the body as
                // fault code 0, not as an HTTP error.
                Assert.Contains("<int>0</int>", Call("<methodCall><methodName>pingback.ping</methodName></methodCall>"));
                Assert.Contains("<int>0</int>", Call("<methodCall><params>"));
                // no link to the target, a source that isn't there
                Assert.Contains("<int>17</int>", Ping(root + "none", target));
                // The listener has no route for "gone" and answers 404, giving a different code
                // than a page that exists but has no link.
                Assert.Contains("<int>16</int>", Ping(root + "gone", target));
                // no such post, the post under another account, a page that is no post, another host
                string other = new Uri(Site, a + "/blog/999999999.aspx").ToString();
                Assert.Contains("<int>32</int>", Ping(root + "to?t=" + HttpUtility.UrlEncode(other), other));
                other = new Uri(Site, o + "/blog/" + id + ".aspx").ToString();
                // Same post ID under account o: the account in the path has to own the post.
                Assert.Contains("<int>32</int>", Ping(root + "to?t=" + HttpUtility.UrlEncode(other), other));
                other = new Uri(Site, a + "/blog.aspx").ToString();
                Assert.Contains("<int>32</int>", Ping(root + "to?t=" + HttpUtility.UrlEncode(other), other));
                // elsewhere.example is a reserved name, so the host never matches the site's.
                other = "http://elsewhere.example/" + a + "/blog/" + id + ".aspx";
                Assert.Contains("<int>32</int>", Ping(root + "to?t=" + HttpUtility.UrlEncode(other), other));
                // the same ping twice
                Assert.DoesNotContain("<fault>", Ping(source, target));
                // The previous line's accepted ping makes this identical one a repeat.
                Assert.Contains("<int>48</int>", Ping(source, target));
            }
            finally
            {
                server.Close();
            }
            // Checked after the listener is closed: of all the pings above, only one added an
            // entry to this post.
            Assert.Equal(1, Regex.Matches(new Browser().Get(a + "/blog/" + id + ".aspx").Body, "【TrackBack】").Count);
        }
    }
}
