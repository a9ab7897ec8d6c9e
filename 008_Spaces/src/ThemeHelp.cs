/*
 * Applies a Spaces theme to a user's config and maps layout names to numbers. Each setter looks up
 * a Theme from Globals.GetThemes() and copies its Layout, Style and Rows into a new UserLayout. It
 * then assigns that layout to the config and stores the theme's Name.
 */
using System;

namespace Spaces
{
    public static class ThemeHelp
    {
        public static void SetMsnTheme(UserConfig uc)
        {
            UserLayout layout = new UserLayout();
            // The key is fixed to "msn" under ApplicationType.Spaces. The other setters differ
            // only in how they choose the Theme.
            Theme currentTheme = Globals.GetThemes()[ApplicationType.Spaces, "msn"];
            layout.Layout = currentTheme.Layout;
            // The theme's Style goes into the layout's Theme property, while uc.Theme below
            // receives the theme's Name.
            layout.Theme = currentTheme.Style;
            layout.Rows = currentTheme.Rows;
            uc.Layout = layout;
            uc.Theme = currentTheme.Name;
        }

        public static void SetDefaultTheme(UserConfig uc)
        {
            UserLayout layout = new UserLayout();
            Theme currentTheme = Globals.GetThemes().GetDefaultTheme(ApplicationType.Spaces);
            layout.Layout = currentTheme.Layout;
            layout.Theme = currentTheme.Style;
            layout.Rows = currentTheme.Rows;
            uc.Layout = layout;
            uc.Theme = currentTheme.Name;
        }

        public static void SetDefaultTheme(UserConfig uc, string theme)
        {
            UserLayout layout = new UserLayout();
            Theme currentTheme = Globals.GetThemes()[ApplicationType.Spaces, theme];
            layout.Layout = currentTheme.Layout;
            layout.Theme = currentTheme.Style;
            layout.Rows = currentTheme.Rows;
            uc.Layout = layout;
            uc.Theme = currentTheme.Name;
        }

        public static int GetRowCountByLayout(string layout)
        {
            int i = 0;
            // ToLower makes matching case-insensitive, e.g. "OneCol" gives 1 and "ClassicThreeCol"
            // gives 3. A null layout throws NullReferenceException here.
            switch (layout.ToLower())
            {
                case "onecol":
                    i = 1;
                    break;
                case "symmetrictwocol":
                    i = 2;
                    break;
                case "classicthreecol":
                    i = 3;
                    break;
                case "backwardstwocol":
                    i = 2;
                    break;
                case "classictwocol":
                    i = 2;
                    break;
                case "rightheavythreecol":
                    i = 3;
                    break;
                // Unlisted names leave i at 0, so callers get 0 instead of an exception.
                default:
                    break;

            }
            return i;
        }
    }
}
