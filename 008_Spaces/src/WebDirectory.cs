using System.IO;

namespace Spaces
{
    /// <summary>
    /// Makes a folder that the web server can serve as an address of its own: the folder and an
    /// empty default.aspx in it, so that "/my/blog" resolves to a page that SpacesHttpModule then
    /// rewrites.
    /// </summary>
    public static class WebDirectory
    {
        private const string defaultPage = "default.aspx";

        public static void Create(string path)
        {
            Directory.CreateDirectory(path);
            string page = Path.Combine(path, defaultPage);
            if (!File.Exists(page))
                File.WriteAllText(page, string.Empty);
        }
    }
}
