using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using LanguagePack;
using Xunit;
using static Spaces.Tests.WebTests;

namespace Spaces.Tests
{
    /// <summary>
    /// The media jobs over HTTP: the music box (MusicFolder, MusicBox), albums and photos (admin/albums.aspx,
    /// Album, ShowPhoto, Photoxml.aspx) and video, which the unlicensed site keeps switched off.
    /// </summary>
    [Collection("site")]
    public class MediaTests : IClassFixture<Member>
    {
        private static readonly Text text = Resources.GetText("zh-CN", Path.Combine(TestSite.Root, "Languages"));
        private readonly Member owner;

        public MediaTests(Member owner)
        {
            this.owner = owner;
        }

        private string Music { get { return "/" + owner.Account + "/music.aspx"; } }

        [Fact]
        public void OwnerAddsAMusicLinkThatPlaysAndDeletesIt()
        {
            Reply added = owner.Browser.PostForm(Music, new Dictionary<string, string> {
                { "txtLinkMusicName", "Link song" }, { "txtLinkMusicAddress", "http://example.com/音乐/歌.mp3" },
                { "txtLinkSinger", "Link singer" }, { "btnAddLink", "x" } });
            Assert.Equal(302, added.Status);
            Assert.Equal(Music, added.Location);

            // the list and the player have it; the address is encoded once for the player
            Reply page = owner.Browser.Get(Music);
            Assert.Contains(">Link song</a>", page.Body);
            Assert.Contains("Link singer", page.Body);
            Assert.Contains("add_MusicToList(new musicItem('Links..','Link singer','http://example.com/%e9%9f%b3%e4%b9%90/%e6%ad%8c.mp3'));", page.Body);

            // a visitor sees the song, but neither the forms nor the delete button
            Reply visitor = new Browser().Get(Music);
            Assert.Contains(">Link song</a>", visitor.Body);
            Assert.DoesNotContain("btnAddLink", visitor.Body);
            Assert.DoesNotContain("btnUpload", visitor.Body);
            Assert.DoesNotContain("delMusic", visitor.Body);

            // the owner deletes it: gone from the list and from the player
            Match del = Regex.Match(page.Body, ">Link song</a>[\\s\\S]*?__doPostBack\\(&#39;([^&]*delMusic)&#39;");
            Assert.True(del.Success);
            Reply deleted = owner.Browser.PostForm(Music, new Dictionary<string, string> { { "__EVENTTARGET", del.Groups[1].Value } });
            Assert.Equal(302, deleted.Status);
            page = owner.Browser.Get(Music);
            Assert.DoesNotContain("Link song", page.Body);
            Assert.DoesNotContain("Links..", page.Body);
        }

        [Fact]
        public void OwnerUploadsMusicAndEachUploadKeepsItsOwnFile()
        {
            foreach (string name in new[] { "First <b>upload</b>", "Second upload" })
            {
                Reply up = owner.Browser.PostForm(Music, new Dictionary<string, string> {
                    { "txtUpMusicName", name }, { "txtUpSinger", "Me & I" }, { "txtTags", "rock" }, { "upFileVisit", "0" },
                    { "txtUpFilePrice", "0" }, { "btnUpload", "x" } }, "song.mp3", Encoding.ASCII.GetBytes(name));
                Assert.Equal(302, up.Status);
            }
            Reply page = owner.Browser.Get(Music);
            Assert.Contains("add_MusicToList(new musicItem('First..','Me & I','/" + owner.Account + "/file/", page.Body);
            // the list shows the name and the singer as typed
            Assert.Contains(">First &lt;b&gt;upload&lt;/b&gt;</a>", page.Body);
            Assert.Contains("<td>Me &amp; I</td>", page.Body);

            // both files were saved under the music folder; the second did not overwrite the first
            string[] files = Directory.GetFiles(Path.Combine(DataFolder, "upload", owner.Account, "music"));
            Assert.Equal(new[] { "First <b>upload</b>", "Second upload" },
                Array.ConvertAll(files, f => File.ReadAllText(f)).OrderBy(s => s));
        }

        [Fact]
        public void OwnerCreatesAnAlbumAndAddsAPhoto()
        {
            Browser b = owner.Browser;
            // the owner's album page links to the album manager; a visitor's hides it
            string albums = "/" + owner.Account + "/album.aspx";
            Assert.Matches("id=\"[^\"]*AlbumManageOpt\"><a href=\"/admin/albums.aspx\"", b.Get(albums).Body);
            Assert.Matches("id=\"[^\"]*AlbumManageOpt\" style=\"display:none;\"", new Browser().Get(albums).Body);

            Reply created = b.PostForm("admin/albums.aspx", new Dictionary<string, string> {
                { "tbName", "Holiday" }, { "tbDescription", "Summer" }, { "btnCreate", "x" } });
            Assert.Equal(302, created.Status);
            Match m = Regex.Match(created.Location ?? "", "^/" + owner.Account + "/album/(\\d+)\\.aspx$");
            Assert.True(m.Success, created.Location);
            string id = m.Groups[1].Value;

            // a new album has no cover yet
            Assert.Matches("/images/NoPhoto.gif\" /><br />\\s*Holiday</a> \\(0\\)", new Browser().Get(albums).Body);

            Reply added = b.PostForm("admin/albums.aspx", new Dictionary<string, string> {
                { "ddlAlbum", id }, { "tbTitle", "Beach" }, { "tbDetail", "Sunny day" }, { "btnUpload", "x" } },
                "beach.bmp", Bitmap(300, 200));
            Assert.Equal(302, added.Status);
            Match p = Regex.Match(added.Location ?? "", "^/" + owner.Account + "/photo/(\\d+)\\.aspx$");
            Assert.True(p.Success, added.Location);

            string image = "/data/photos/" + owner.Account + "/" + id + "/beach.bmp";
            string small = "/data/photos/" + owner.Account + "/" + id + "/small/beach.bmp";
            Browser visitor = new Browser();
            Reply photo = visitor.Get(added.Location);
            Assert.Contains("<h3>Beach</h3>", photo.Body);
            Assert.Contains("src=\"" + image + "\"", photo.Body);
            Assert.Contains("Sunny day", photo.Body);
            Assert.Contains("N" + owner.Account, photo.Body);

            // the album shows the photo's thumbnail (scaled into 160x160), and the first photo became its cover
            Assert.Contains("href=\"" + added.Location + "\"><img width=\"96\" alt=\"\" src=\"" + small + "\"", visitor.Get(created.Location).Body);
            Assert.Matches(Regex.Escape("src=\"" + small + "\" /><br />") + "\\s*Holiday</a> \\(1\\)", visitor.Get(albums).Body);
            byte[] thumb = File.ReadAllBytes(Path.Combine(DataFolder, "photos", owner.Account, id, "small", "beach.bmp"));
            Assert.Equal(160, BitConverter.ToInt32(thumb, 18));
            Assert.Equal(107, BitConverter.ToInt32(thumb, 22));

            // the slideshow data of the album
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(visitor.Get("Photoxml.aspx?Account=" + owner.Account + "&classID=" + id).Body);
            XmlElement img = (XmlElement)xml.SelectSingleNode("/Data/slideData/slides/slide/images/image");
            Assert.Equal(image, img.InnerText);
            Assert.Equal("300", img.GetAttribute("width"));
            Assert.Equal("Beach", xml.SelectSingleNode("//title").InnerText);
        }

        [Fact]
        public void AlbumManagerTakesOnlyPicturesIntoTheOwnersAlbums()
        {
            // the manager needs a signed-in user
            Reply anonymous = new Browser().Get("admin/albums.aspx");
            Assert.Equal(302, anonymous.Status);
            Assert.Contains("login.aspx", anonymous.Location);

            Browser b = owner.Browser;
            string id = Regex.Match(b.PostForm("admin/albums.aspx", new Dictionary<string, string> {
                { "tbName", "Checks" }, { "btnCreate", "x" } }).Location, "(\\d+)\\.aspx$").Groups[1].Value;
            Assert.Contains("请输入相册名称", b.PostForm("admin/albums.aspx", new Dictionary<string, string> { { "tbName", " " }, { "btnCreate", "x" } }).Body);

            // a file that is no picture is refused and leaves no photo behind
            Reply notPicture = b.PostForm("admin/albums.aspx", new Dictionary<string, string> {
                { "ddlAlbum", id }, { "tbTitle", "Not a picture" }, { "btnUpload", "x" } }, "note.txt", Encoding.ASCII.GetBytes("text"));
            Assert.Equal(200, notPicture.Status);
            Assert.Contains(text["UserDisk_ExtBanned_Msg"], notPicture.Body);
            Reply fake = b.PostForm("admin/albums.aspx", new Dictionary<string, string> {
                { "ddlAlbum", id }, { "tbTitle", "Fake" }, { "btnUpload", "x" } }, "fake.png", Encoding.ASCII.GetBytes("not png"));
            Assert.Equal(200, fake.Status);
            Assert.Contains(text["UserDisk_UnknownErrMsg"], fake.Body);
            Assert.Contains("Checks</a> (0)", b.Get("admin/albums.aspx").Body);
            Assert.False(File.Exists(Path.Combine(DataFolder, "photos", owner.Account, id, "fake.png")));

            // another user cannot add a photo to this album, and is told to create one of his own first
            Browser other = Accounts.New("mo", out _);
            Reply foreign = other.PostForm("admin/albums.aspx", new Dictionary<string, string> {
                { "ddlAlbum", id }, { "tbTitle", "Foreign" }, { "btnUpload", "x" } }, "f.bmp", Bitmap(10, 10));
            Assert.NotEqual(302, foreign.Status);
            Assert.Contains("请先创建相册", other.PostForm("admin/albums.aspx", new Dictionary<string, string> {
                { "tbTitle", "None" }, { "btnUpload", "x" } }, "n.bmp", Bitmap(10, 10)).Body);
            Assert.Contains("Checks</a> (0)", b.Get("admin/albums.aspx").Body);
        }

        [Fact]
        public void VideoStaysOffWithoutALicence()
        {
            // web.config switches video on, but the unlicensed site turns it off: the space menu has no video link
            Assert.Contains("enableVideo=\"true\"", File.ReadAllText(Path.Combine(TestSite.Root, "web.config")));
            Assert.DoesNotContain("<add key=\"License\"", File.ReadAllText(Path.Combine(TestSite.Root, "web.config")));
            Reply disk = new Browser().Get("/" + owner.Account + "/disk.aspx");
            Assert.Equal(200, disk.Status);
            Assert.Contains("/" + owner.Account + "/music.aspx", disk.Body);
            Assert.Contains("/" + owner.Account + "/album.aspx", disk.Body);
            Assert.DoesNotContain("/" + owner.Account + "/video.aspx", disk.Body);
            Assert.Matches("id=\"[^\"]*_Music\"", disk.Body);
            Assert.DoesNotMatch("id=\"[^\"]*_Videos\"", disk.Body);

            // so no video can be made; the pages behind the hidden link show none
            Reply list = new Browser().Get("/" + owner.Account + "/video.aspx");
            Assert.Equal(200, list.Status);
            Assert.DoesNotContain("class=\"video\"", list.Body);
            Reply play = new Browser().Get("/" + owner.Account + "/video/1.aspx");
            Assert.Equal(200, play.Status);
            Assert.Contains("atob('')", play.Body);
        }

        /// <summary>The test site's data folder (.run/testsite-NAME/data, next to the site test.sh starts).</summary>
        private static string DataFolder
        {
            get
            {
                return Path.Combine(TestSite.Web, "data");
            }
        }

        /// <summary>A 24-bit BMP picture of the given size.</summary>
        private static byte[] Bitmap(int width, int height)
        {
            int row = (width * 3 + 3) / 4 * 4;
            byte[] b = new byte[54 + row * height];
            b[0] = (byte)'B'; b[1] = (byte)'M';
            BitConverter.GetBytes(b.Length).CopyTo(b, 2);
            BitConverter.GetBytes(54).CopyTo(b, 10);
            BitConverter.GetBytes(40).CopyTo(b, 14);
            BitConverter.GetBytes(width).CopyTo(b, 18);
            BitConverter.GetBytes(height).CopyTo(b, 22);
            BitConverter.GetBytes((short)1).CopyTo(b, 26);
            BitConverter.GetBytes((short)24).CopyTo(b, 28);
            for (int i = 54; i < b.Length; i++) b[i] = (byte)(i * 7);
            return b;
        }
    }
}
