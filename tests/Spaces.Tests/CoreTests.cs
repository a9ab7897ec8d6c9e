/*
 * Runs Spaces core code inside a test application whose web.config and SiteUrls.config are the
 * constants in Site, then compares the strings each run returns. Every call goes through
 * site.Host.Run. The Site fixture is built once for the class, so cache entries and the provider
 * made by one test remain for the others. When built, Host emits an in-memory assembly whose
 * ISpacesProvider type records through static fields how SpacesDataProvider constructed it.
 * web.config names that type as the default provider.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using Spaces.Data;
using Xunit;

namespace Spaces.Tests
{
    /// <summary>
    /// The core at work in a small ASP.NET application (TestHost) made for these tests: a web.config
    /// with the spaces/spaces section and a SiteUrls.config.
    /// </summary>
    public class CoreTests : IClassFixture<CoreTests.Site>
    {
        /// <summary>
        /// The assembly-qualified name of the emitted type: CoreTestsProvider is the dynamic
        /// assembly, found through the AssemblyResolve handler in DefineProvider.
        /// </summary>
        private const string ProviderType = "CoreTestsProvider.Provider, CoreTestsProvider";
        private readonly Site site;

        public CoreTests(Site site)
        {
            this.site = site;
        }

        private T Run<T>(Func<T> f)
        {
            // Each body runs inside the test application, through the Host the fixture made.
            return site.Host.Run(f);
        }

        [Fact]
        public void ConfigReadsTheSpacesSection()
        {
            // defaultMusic is configured as music/default.mp3 and read back with a leading slash.
            string[] values = Run(() =>
            {
                Config c = Config.GetConfig();
                Provider p = c.Providers[c.DefaultProvider];
                return new[] { c.DefaultProvider, string.Join(",", c.Providers.Keys), p.Type, p.Attributes["connectionString"],
                    c.UserPasswordFormat.ToString(), c.CacheFactor.ToString(), c.DefaultMusic, c.EnableVideo.ToString() };
            });
            // <clear/> drops "Old" and <remove/> drops "Other"; video stays off without a licence.
            Assert.Equal(new[] { "Test", "Test", ProviderType, "server=127.0.0.1;database=spaces",
                "MD5Hash32", "2", "/music/default.mp3", "False" }, values);
        }

        [Fact]
        public void SpacesDataProviderCreatesTheConfiguredTypeOnce()
        {
            string[] values = Run(() =>
            {
                ISpacesProvider p = SpacesDataProvider.Instance();
                // A second Instance call must return the very same object.
                bool same = ReferenceEquals(p, SpacesDataProvider.Instance());
                return new[] { p.GetType().FullName, Host.Owner, Host.Connection, same.ToString(), Host.Created.ToString() };
            });
            // web.config has no "dbo", so SpacesDataProvider supplies it as databaseOwner. Created
            // equal to 1 shows that the constructor ran once for both calls, provided nothing
            // earlier in this host built the provider.
            Assert.Equal(new[] { "CoreTestsProvider.Provider", "dbo", "server=127.0.0.1;database=spaces", "True", "1" }, values);
        }

        [Fact]
        public void PasswordFormatFollowsEachUserPasswordFormat()
        {
            Assert.Equal("secret", Run(() => Utils.PasswordFormat("secret", UserPasswordFormat.ClearText)));
            // MD5Hash32 gives the MD5 digest as 32 uppercase hex digits.
            Assert.Equal("5EF50BDFAEBA5BE9DABDC9804099A663", Run(() => Utils.PasswordFormat("secret", UserPasswordFormat.MD5Hash32)));
            // MD5Hash16 is the middle of that 32-digit hash, characters 9 to 24: ECD0E0F08EAB7690.
            Assert.Equal("EC9BBC984A5A8ECC", Run(() => Utils.PasswordFormat("secret", UserPasswordFormat.MD5Hash16)));
            Assert.NotEqual("secret", Run(() => Utils.PasswordFormat("secret", UserPasswordFormat.Des)));
            // Des is reversible: DecryptDir gives back the clear text.
            Assert.Equal("secret", Run(() => Utils.DecryptDir(Utils.PasswordFormat("secret", UserPasswordFormat.Des))));
            // Without a format, the configured one (MD5Hash32) is used.
            Assert.Equal("5EF50BDFAEBA5BE9DABDC9804099A663", Run(() => Utils.PasswordFormat("secret")));
        }

        [Fact]
        public void SiteUrlsRewriteAddressesFromSiteUrlsConfig()
        {
            // BlogView's pattern captures tom and 12 into its vanity, '^' becomes '&', and the
            // query is appended without its '?', which gives PostID=12&x=1.
            Assert.Equal("/ViewTopic.aspx?Account=tom&PostID=12&x=1",
                Run(() => { string p; SpacesHttpModule.RewriteUrl("/tom/blog/12.aspx", "?x=1", out p); return p; }));
            // "/tom" matches Default's pattern, whose trailing slash is optional, and the result
            // still ends in '&' even with an empty query.
            Assert.Equal("/default.aspx?Account=tom&",
                Run(() => { string p; SpacesHttpModule.RewriteUrl("/tom", "", out p); return p; }));
            // No pattern matches, so RewriteUrl returns false.
            Assert.False(Run(() => { string p; return SpacesHttpModule.RewriteUrl("/tom/photo.jpg", "", out p); }));
            // This is the other direction: BlogView fills its path template's {0} and {1}.
            Assert.Equal("/tom/blog/12.aspx", Run(() => Globals.GetSiteUrls().BlogView("tom", 12)));
            // Login has a path but no pattern, so it only builds the address.
            Assert.Equal("/login.aspx", Run(() => Globals.GetSiteUrls().Login()));
        }

        [Fact]
        public void FormatterFiltersWhatMembersWrite()
        {
            // The site's word lists, as SiteTools keeps them in the cache.
            Run(() =>
            {
                // Entries are regular expressions, so d[a@]mn matches both damn and d@mn.
                IFCache.Max("spaces_disallowKey_Content", new List<string> { "fool", "d[a@]mn" });
                IFCache.Max("spaces_disallowKey_Title", new List<string> { "admin" });
                return 0;
            });
            // Matching ignores case, and each hit becomes one '*' per character, so FOOL and d@mn
            // give four each.
            Assert.Equal("You ****, **** it", Run(() => Formatter.FilterBadWords("You FOOL, d@mn it")));
            Assert.True(Run(() => Formatter.CheckBadWords("what a fool")));
            Assert.False(Run(() => Formatter.CheckBadWords("fine words")));
            // Titles are checked against both lists: admin gives five stars and fool gives four.
            Assert.Equal("*****'s **** space", Run(() => Formatter.FilterSpacesTitle("admin's fool space")));
            // Tags are removed first, and then the text is cut to 8 characters, so "Hello world"
            // becomes "Hello wo".
            Assert.Equal("Hello wo", Run(() => Formatter.StripHTML("<p>Hello <b>world</b></p>", 8)));
            // Event attributes and script elements are dropped, and a javascript: link keeps its
            // code behind '#'.
            Assert.Equal("<p>hi</p><a href=\"#go()\">x</a>",
                Run(() => Formatter.FilterScript("<p onclick=\"steal()\">hi</p><script>alert(1)</script><a href=\"javascript:go()\">x</a>")));
            Assert.Equal("x", Run(() => Formatter.FilterHtml("<i>x</i>")));
            // Markup is encoded rather than removed, the URL becomes a link that opens in a new
            // window, and the newline becomes <br />.
            Assert.Equal("&lt;b&gt;see <a href=\"http://example.org/a?b=1\" target=\"_blank\">http://example.org/a?b=1</a><br />bye",
                Run(() => Formatter.SafeFormatWithUrl("<b>see http://example.org/a?b=1\nbye")));
            // All removes the script, strips the tags and stars the bad word, leaving ****.
            Assert.Equal("****", Run(() => FilterHandler.Process(FilterType.All, "<script>x()</script><b>fool</b>")));
        }

        [Fact]
        public void CacheDropsAnAccountsPagesAndSharesEntitiesByName()
        {
            string[] values = Run(() =>
            {
                IFCache.Insert(IFCache.KeyWords.WeblogPaged("tom") + "_pi:1", 1, 60);
                IFCache.Insert(IFCache.KeyWords.WeblogPaged("tommy") + "_pi:1", 2, 60);
                // tommy's entry must survive this removal, even though both account names begin
                // with tom.
                IFCache.RemoveByPrefix(IFCache.KeyWords.WeblogPaged("tom"));
                new CacheEntity<int, string>("CoreTests_Entities").Add(7, "seven");
                // A second CacheEntity under the same name sees what the first one added.
                CacheEntity<int, string> other = new CacheEntity<int, string>("CoreTests_Entities");
                // A removed entry reads as null, which concatenates as empty; hence "|2".
                return new[] { IFCache.Get(IFCache.KeyWords.WeblogPaged("tom") + "_pi:1") + "|" + IFCache.Get(IFCache.KeyWords.WeblogPaged("tommy") + "_pi:1"),
                    other[7], other.ContainsKey(8).ToString() };
            });
            Assert.Equal(new[] { "|2", "seven", "False" }, values);
        }

        /// <summary>The test application: the web.config and SiteUrls.config below.</summary>
        public class Site : TestHost.Site<Host>
        {
            /// <summary>
            /// After the site name come pairs of relative path and contents, and the enum values go
            /// into web.config as numbers.
            /// </summary>
            public Site() : base("core", "web.config", string.Format(WebConfig, (int)UrlRewriteType.FullyQualifiedUrl,
                (int)UserPasswordFormat.MD5Hash32, ProviderType), "SystemFiles/SiteUrls.config", SiteUrlsConfig)
            {
            }

            /// <summary>
            /// string.Format fills {0} to {2}, so any literal brace added here must be doubled.
            /// </summary>
            private const string WebConfig = @"<configuration>
  <configSections>
    <sectionGroup name=""spaces""><section name=""spaces"" type=""Spaces.ConfigHandler, Spaces"" /></sectionGroup>
  </configSections>
  <spaces>
    <spaces defaultProvider=""Test"" uploadFilesPath=""Upload"" domainFix=""www"" defaultLanguage=""zh-CN"" defaultDomain=""localhost""
      defaultMusic=""music/default.mp3"" enableBlog=""true"" enableDisk=""true"" enableVideo=""true"" enableVisitorLog=""false""
      blogAlbumPath=""album"" blogAlbumUrl=""/album"" photosPath=""photos"" photosUrl=""/photos"" urlRewriteType=""{0}""
      userPasswordFormat=""{1}"" cacheFactor=""2"" timezoneOffset=""8"" dateFormat=""yyyy/MM/dd"" timeFormat=""HH:mm"">
      <providers>
        <add name=""Old"" type=""Nowhere.Provider, Nowhere"" />
        <clear />
        <add name=""Test"" type=""{2}"" connectionString=""server=127.0.0.1;database=spaces"" />
        <add name=""Other"" type=""Other"" />
        <remove name=""Other"" />
      </providers>
    </spaces>
  </spaces>
</configuration>";

            /// <summary>
            /// This text is not passed through string.Format, so {0} and {1} stay as placeholders
            /// of the path templates.
            /// </summary>
            private const string SiteUrlsConfig = @"<urls>
  <!-- '^' stands for '&' -->
  <url name=""Default"" path=""/{0}/default.aspx"" pattern=""^/(\w+)/?$"" vanity=""/default.aspx?Account=$1"" />
  <url name=""BlogView"" path=""/{0}/blog/{1}.aspx"" pattern=""^/(\w+)/blog/(\d+)\.aspx$"" vanity=""/ViewTopic.aspx?Account=$1^PostID=$2^"" />
  <url name=""Login"" path=""/login.aspx"" />
</urls>";
        }

        /// <summary>
        /// Defines, in the test application's domain, the configured provider type, which records how
        /// SpacesDataProvider built it.
        /// </summary>
        public class Host : TestHost
        {
            /// <summary>
            /// Static so that the emitted constructor can reach them with a plain static call.
            /// </summary>
            public static string Owner, Connection;
            public static int Created;

            public Host()
            {
                DefineProvider();
            }

            public static void Record(string owner, string connection)
            {
                Owner = owner;
                Connection = connection;
                // Counts constructions; the provider test expects 1.
                Created++;
            }

            /// <summary>
            /// CoreTestsProvider.Provider: an ISpacesProvider whose (databaseOwner,
            /// connectionString) constructor calls Record and whose members all throw.
            /// </summary>
            private static void DefineProvider()
            {
                AssemblyName name = new AssemblyName("CoreTestsProvider");
                // Run access keeps the assembly in memory only, so nothing on disk can be loaded
                // under its name, which is why the resolve handler at the end is needed.
                AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Run);
                TypeBuilder type = assembly.DefineDynamicModule(name.Name).DefineType("CoreTestsProvider.Provider",
                    TypeAttributes.Public, typeof(object), new[] { typeof(ISpacesProvider) });

                // The constructor takes (databaseOwner, connectionString) in that order, calls
                // object's constructor, and passes both strings to Record.
                ILGenerator il = type.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard,
                    new[] { typeof(string), typeof(string) }).GetILGenerator();
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Call, typeof(object).GetConstructor(Type.EmptyTypes));
                il.Emit(OpCodes.Ldarg_1);
                il.Emit(OpCodes.Ldarg_2);
                il.Emit(OpCodes.Call, typeof(Host).GetMethod("Record"));
                il.Emit(OpCodes.Ret);

                // GetInterfaces on an interface lists only the interfaces it inherits, so
                // ISpacesProvider itself is added. CreateType fails if any inherited member lacks
                // a body.
                List<Type> interfaces = new List<Type>(typeof(ISpacesProvider).GetInterfaces());
                interfaces.Add(typeof(ISpacesProvider));
                foreach (Type i in interfaces)
                {
                    // GetMethods also returns property and event accessors, since they are
                    // methods.
                    foreach (MethodInfo m in i.GetMethods())
                    {
                        // Each member gets a private explicit implementation named
                        // Interface.Method, mapped by DefineMethodOverride, whose body throws
                        // NotSupportedException.
                        MethodBuilder method = type.DefineMethod(i.Name + "." + m.Name,
                            MethodAttributes.Private | MethodAttributes.Virtual | MethodAttributes.Final | MethodAttributes.HideBySig | MethodAttributes.NewSlot,
                            m.ReturnType, Array.ConvertAll(m.GetParameters(), p => p.ParameterType));
                        ILGenerator body = method.GetILGenerator();
                        body.Emit(OpCodes.Newobj, typeof(NotSupportedException).GetConstructor(Type.EmptyTypes));
                        body.Emit(OpCodes.Throw);
                        type.DefineMethodOverride(method, m);
                    }
                }
                type.CreateType();
                // A load of CoreTestsProvider by name finds no file and raises AssemblyResolve.
                // The handler answers for the full name (CoreTestsProvider followed by a comma)
                // and for the bare one.
                AppDomain.CurrentDomain.AssemblyResolve += (sender, e) => e.Name.StartsWith(name.Name + ",") || e.Name == name.Name ? assembly : null;
            }
        }
    }
}
