using System;
using System.IO;

namespace Spaces.Tests
{
    /// <summary>Where the tests find the web root (site/) that the program ships.</summary>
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
    }
}
