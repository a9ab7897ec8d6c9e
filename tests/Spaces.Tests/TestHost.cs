using System;
using System.IO;
using System.Web;
using System.Web.Hosting;

namespace Spaces.Tests
{
    /// <summary>
    /// Runs code in a small ASP.NET application made for a test, hosted by ApplicationHost in an application
    /// domain of its own, so that its config, cache and data provider touch no other test. Its web root is a
    /// temporary folder whose bin holds a copy of the test's assemblies. The lambdas given to Run execute
    /// there; they capture nothing, so they can cross.
    /// </summary>
    public class TestHost : MarshalByRefObject
    {
        /// <summary>Makes a web root "spaces-{name}-…" holding bin and the given files (pairs of path and text).</summary>
        public static string NewSite(string name, params string[] files)
        {
            string root = Path.Combine(Path.GetTempPath(), "spaces-" + name + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "bin"));
            foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                File.Copy(dll, Path.Combine(root, "bin", Path.GetFileName(dll)));
            for (int i = 0; i < files.Length; i += 2)
            {
                string file = Path.Combine(root, files[i]);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, files[i + 1]);
            }
            return root;
        }

        public static H Create<H>(string root) where H : TestHost
        {
            return (H)ApplicationHost.CreateApplicationHost(typeof(H), "/", root);
        }

        /// <summary>Makes the current request one for /default.aspx?{query} on the site.</summary>
        public static void Begin(string query)
        {
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("default.aspx", query, TextWriter.Null));
            HttpContext.Current.Items["SpacesContext"] = new SpacesContext(ContextType.WebSite);
        }

        public T Run<T>(Func<T> f)
        {
            Begin("");
            try
            {
                return f();
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>A test class's application (its web root and host); the folder goes at the end.</summary>
        public class Site<H> : IDisposable where H : TestHost
        {
            public readonly string Root;
            public readonly H Host;

            protected Site(string name, params string[] files)
            {
                Root = NewSite(name, files);
                Host = Create<H>(Root);
            }

            public void Dispose()
            {
                Directory.Delete(Root, true);
            }
        }
    }
}
