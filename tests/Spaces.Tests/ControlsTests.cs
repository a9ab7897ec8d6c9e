using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using Spaces.Controls;
using Xunit;

namespace Spaces.Tests
{
    public class ControlsTests
    {
        [Fact]
        public void SkinComesFromTheOwnersThemeElseFromTheDefaultTheme()
        {
            string site = ControlsHost.NewSite();
            ControlsHost.Write(site, "Themes/default/Skins/Probe.ascx", "default-probe");
            ControlsHost.Write(site, "Themes/default/Skins/Both.ascx", "default-both");
            ControlsHost.Write(site, "themes/blue/Skins/Both.ascx", "blue-both");
            try
            {
                ControlsHost host = ControlsHost.Create(site);
                Assert.Equal("default-probe", host.RenderSkin("tom", "blue", "Probe.ascx"));
                Assert.Equal("blue-both", host.RenderSkin("tom", "blue", "Both.ascx"));
                Assert.Throws<Exception>(() => host.RenderSkin("tom", "blue", "Missing.ascx"));
            }
            finally { Directory.Delete(site, true); }
        }

        [Fact]
        public void UserPlugFindsBlogCalendarInThePlugsFolder()
        {
            string site = ControlsHost.NewSite();
            Directory.CreateDirectory(Path.Combine(site, "plugs"));
            File.Copy(typeof(BlogCalendar.BlogCalendar).Assembly.Location, Path.Combine(site, "plugs", "BlogCalendar.dll"));
            try
            {
                ControlsHost host = ControlsHost.Create(site);
                Assert.Equal("BlogCalendar.BlogCalendar", host.LoadPlug("blogcalendar"));
                Assert.Null(host.LoadPlug("nosuchplug"));
            }
            finally { Directory.Delete(site, true); }
        }
    }

    /// <summary>Runs code inside an ASP.NET application domain whose root is a temporary folder.</summary>
    public class ControlsHost : MarshalByRefObject
    {
        public static string NewSite()
        {
            string site = Path.Combine(Path.GetTempPath(), "spaces-controls-" + Guid.NewGuid().ToString("N"));
            string bin = Path.Combine(site, "bin");
            Directory.CreateDirectory(bin);
            foreach (Type t in new Type[] { typeof(ControlsHost), typeof(Globals), typeof(SkinnedWebControl), typeof(LanguagePack.Resources) })
                File.Copy(t.Assembly.Location, Path.Combine(bin, Path.GetFileName(t.Assembly.Location)), true);
            return site;
        }

        public static void Write(string site, string path, string text)
        {
            string file = Path.Combine(site, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "<%@ Control Language=\"C#\" %>" + text);
        }

        public static ControlsHost Create(string site)
        {
            return (ControlsHost)ApplicationHost.CreateApplicationHost(typeof(ControlsHost), "/", site);
        }

        private static void Begin(string query)
        {
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("default.aspx", query, new StringWriter()));
            HttpContext.Current.Items["SpacesContext"] = new SpacesContext(ContextType.WebSite);
        }

        public string RenderSkin(string account, string theme, string skinFile)
        {
            Begin("Account=" + account);
            UserConfig uc = new UserConfig();
            uc.Account = account;
            uc.Theme = theme;
            IFCache.Insert(IFCache.KeyWords.UserConfigKey(account), uc);

            ProbeControl probe = new ProbeControl(skinFile);
            probe.Page = new Page();
            probe.Build();
            StringWriter text = new StringWriter();
            probe.Skin.RenderControl(new HtmlTextWriter(text));
            return text.ToString();
        }

        public string LoadPlug(string name)
        {
            Begin("");
            Control c = UserPlug.LoadPlug(name);
            return c == null ? null : c.GetType().FullName;
        }

        private class ProbeControl : SkinnedWebControl
        {
            public Control Skin;

            public ProbeControl(string skinFile)
            {
                SkinFilename = skinFile;
            }

            protected override void InitializeSkin(Control skin)
            {
                Skin = skin;
            }

            public void Build()
            {
                EnsureChildControls();
            }
        }
    }
}
