using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using MySql.Data.MySqlClient;

namespace Spaces.Tests
{
    /// <summary>Where the tests find the web root (site/) that the program ships, and their databases.</summary>
    public static class TestSite
    {
        public static string Root
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("SPACES_SITE");
                if (!string.IsNullOrEmpty(env)) return env;
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (dir != null && !Directory.Exists(Path.Combine(dir, "site", "Languages")))
                    dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
                return Path.Combine(dir ?? ".", "site");
            }
        }

        /// <summary>The copy of the site that test.sh starts for the web tests (.run/testsite-NAME).</summary>
        public static string Web
        {
            get
            {
                return Environment.GetEnvironmentVariable("SPACES_TEST_SITE") ?? Path.Combine(Path.GetDirectoryName(Root), ".run",
                    "testsite-" + (Environment.GetEnvironmentVariable("SPACES_TEST_NAME") ?? "spaces"));
            }
        }

        /// <summary>The data tests' database (SPACES_TEST_CS, NAME_test), or with web the test site's (NAME_web).</summary>
        public static string Database(bool web)
        {
            string cs = Environment.GetEnvironmentVariable("SPACES_TEST_CS");
            if (string.IsNullOrEmpty(cs))
                cs = "server=127.0.0.1;port=3307;user id=root;password=;database=spaces_test;charset=utf8mb4;";
            return web ? cs.Replace("_test;", "_web;") : cs;
        }

        /// <summary>Runs the SQL (parameters ?p0, ?p1, ... from args) on the test site's database; returns the first value.</summary>
        public static object Scalar(string sql, params object[] args)
        {
            using (MySqlConnection conn = new MySqlConnection(Database(true)))
            using (MySqlCommand cmd = new MySqlCommand(sql, conn))
            {
                for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("?p" + i, args[i]);
                conn.Open();
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// A small web server on 127.0.0.1 (root: its address, ending in /) that answers each GET with page(request),
        /// or 404 where that gives null; for the pages that the site fetches (feeds, pingback sources).
        /// </summary>
        public static HttpListener Serve(Func<HttpListenerRequest, string> page, string contentType, out string root)
        {
            System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            HttpListener l = new HttpListener();
            l.Prefixes.Add(root);
            l.Start();
            new Thread(delegate()
            {
                while (l.IsListening)
                {
                    HttpListenerContext c;
                    try { c = l.GetContext(); } catch (Exception) { return; }
                    string body = page(c.Request);
                    if (body == null)
                        c.Response.StatusCode = 404;
                    byte[] data = Encoding.UTF8.GetBytes(body ?? "");
                    c.Response.ContentType = contentType + "; charset=utf-8";
                    c.Response.OutputStream.Write(data, 0, data.Length);
                    c.Response.Close();
                }
            }) { IsBackground = true }.Start();
            return l;
        }
    }
}
