/*
 * Runs Spaces.Controls code inside throwaway sites made by TestHost.NewSite, and each test deletes
 * its site in finally. ControlsHost does the work inside the test application. For skins it puts
 * the account's UserConfig into IFCache so the lookup knows the theme, builds a SkinnedWebControl
 * around the requested skin and returns the rendered text. For plugs it loads one by name and
 * returns its type name, or null.
 */
using System;
using System.IO;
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
            const string skin = "<%@ Control Language=\"C#\" %>";
            // After the site name come pairs of relative path and contents: Probe.ascx exists only
            // in the default theme, and Both.ascx in both default and blue. The text after the
            // directive is all a skin renders.
            string site = TestHost.NewSite("controls", "themes/default/Skins/Probe.ascx", skin + "default-probe",
                "themes/default/Skins/Both.ascx", skin + "default-both", "themes/blue/Skins/Both.ascx", skin + "blue-both");
            try
            {
                ControlsHost host = TestHost.Create<ControlsHost>(site);
                Assert.Equal("default-probe", host.RenderSkin("tom", "blue", "Probe.ascx"));
                Assert.Equal("blue-both", host.RenderSkin("tom", "blue", "Both.ascx"));
                // Assert.Throws passes only when exactly System.Exception is thrown, not a
                // subtype; here neither theme has the file.
                Assert.Throws<Exception>(() => host.RenderSkin("tom", "blue", "Missing.ascx"));
            }
            finally { Directory.Delete(site, true); }
        }

        [Fact]
        public void UserPlugFindsBlogCalendarInThePlugsFolder()
        {
            string site = TestHost.NewSite("controls");
            Directory.CreateDirectory(Path.Combine(site, "plugs"));
            // The assembly holding BlogCalendar is copied in as plugs/BlogCalendar.dll, and the
            // lowercase lookup below still finds its control.
            File.Copy(typeof(BlogCalendar.BlogCalendar).Assembly.Location, Path.Combine(site, "plugs", "BlogCalendar.dll"));
            try
            {
                ControlsHost host = TestHost.Create<ControlsHost>(site);
                Assert.Equal("BlogCalendar.BlogCalendar", host.LoadPlug("blogcalendar"));
                Assert.Null(host.LoadPlug("nosuchplug"));
            }
            finally { Directory.Delete(site, true); }
        }
    }

    /// <summary>Renders skins and loads plug-ins in a test application (TestHost) with no web.config.</summary>
    public class ControlsHost : TestHost
    {
        public string RenderSkin(string account, string theme, string skinFile)
        {
            Begin("Account=" + account);
            UserConfig uc = new UserConfig();
            uc.Account = account;
            uc.Theme = theme;
            // Cached under the account's key so that the skin lookup reads this theme.
            IFCache.Insert(IFCache.KeyWords.UserConfigKey(account), uc);

            ProbeControl probe = new ProbeControl(skinFile);
            probe.Page = new Page();
            // EnsureChildControls is protected, so Build exposes it, and InitializeSkin keeps the
            // loaded skin for rendering.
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
