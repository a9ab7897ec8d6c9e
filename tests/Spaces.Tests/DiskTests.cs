/*
 * Drives a site's net disk through HTTP as one owner member, who is shared by every test in the
 * class, while fresh Browser objects act as guests and other members. The Upload, NewFile and
 * NewFolder helpers post to the owner's disk.aspx through Form, which fills the page's other lists
 * with default values. FolderLink and FileLink fetch the disk page again on each call and pull out
 * the hex-named link for an exact name through Link. Because the tests share one disk, each test
 * uses names no other test uses, so that a name always matches one row.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;
using Browser = Spaces.Tests.WebTests.Browser;
using Reply = Spaces.Tests.WebTests.Reply;

namespace Spaces.Tests
{
    /// <summary>
    /// The net disk over HTTP: browse, upload, new text file, folders (new, password, settings, delete), file
    /// settings, online edit, delete, download, read, play, and sharing by extraction key.
    /// </summary>
    [Collection("site")]
    public class DiskTests : IClassFixture<Member>
    {
        /// <summary>
        /// The fixture lives for the whole class, so files and folders made by one test stay
        /// visible to the later ones.
        /// </summary>
        private readonly Member owner;
        private string A { get { return owner.Account; } }

        public DiskTests(Member owner)
        {
            this.owner = owner;
        }

        [Fact]
        public void OwnerUploadsCreatesATextFileAndFoldersAndGuestsSeeThem()
        {
            // A top-level upload answers with a redirect to a hex-named page under /A/disk/, not
            // under /file/.
            Reply up = Upload("up1.txt", "uploaded text");
            Assert.Equal(302, up.Status);
            Assert.Matches("^/" + A + "/disk/[0-9A-F]+\\.aspx$", up.Location);
            Assert.Equal(302, NewFile("new1", ".txt").Status);
            Assert.Equal(302, NewFolder("fold1", "1", "").Status);
            // the folder form of DirectoryList (posted fields addnewfoldername, DirType, dirPassword, limit_*)
            Reply listForm = owner.Browser.PostForm(A + "/disk.aspx", Form(new Dictionary<string, string> {
                { "addnewfoldername", "fold2" }, { "DirType", "1" }, { "dirPassword", "" }, { "dirDesc", "" }, { "limit_L", "L" } }));
            // Posting the list's own folder form answers 200 instead of redirecting, but the guest
            // listing below must still show fold2.
            Assert.Equal(200, listForm.Status);

            // A new Browser has no sign-in, so it sees the disk as a guest does.
            Reply guest = new Browser().Get(A + "/disk.aspx");
            Assert.Equal(200, guest.Status);
            foreach (string name in new[] { "up1.txt", "new1.txt", "fold1", "fold2" })
                Assert.Contains(">" + name + "</a>", guest.Body);
            // Only the owner's page carries the new-folder button and exactly one upload button
            // with that label.
            Assert.DoesNotContain("btnNewFolder", guest.Body);
            string ownerPage = owner.Browser.Get(A + "/disk.aspx").Body;
            Assert.Contains("btnNewFolder", ownerPage);
            Assert.Equal(1, Regex.Matches(ownerPage, "value=\"上传\"").Count);

            // A file's own link returns its raw bytes to the owner, and a newly created file is
            // empty.
            Assert.Equal("uploaded text", owner.Browser.Get(FileLink("up1.txt") + ".aspx").Body);
            Assert.Equal("", owner.Browser.Get(FileLink("new1.txt") + ".aspx").Body);
        }

        [Fact]
        public void PasswordFolderAsksGuestsForThePassword()
        {
            // Share "0" with a password makes the folder ask guests for that password.
            Assert.Equal(302, NewFolder("lock1", "0", "pw1").Status);
            string dir = FolderLink("lock1");
            Browser guest = new Browser();
            Reply asked = guest.Get(dir + ".aspx");
            Assert.Equal(302, asked.Status);
            Assert.Equal(dir + "/password.aspx", asked.Location);

            // A wrong password re-renders the form with 200 and grants nothing, so the folder
            // still redirects.
            Reply wrong = guest.PostForm(dir + "/password.aspx", new Dictionary<string, string> { { "Password", "bad" }, { "btnGO", "x" } });
            Assert.Equal(200, wrong.Status);
            Assert.Equal(302, guest.Get(dir + ".aspx").Status);

            // The right password redirects back to the folder, and the same Browser keeps access
            // on later requests.
            Reply right = guest.PostForm(dir + "/password.aspx", new Dictionary<string, string> { { "Password", "pw1" }, { "btnGO", "x" } });
            Assert.Equal(dir + ".aspx", right.Location);
            Assert.Equal(200, guest.Get(dir + ".aspx").Status);
            // a folder without a password needs none
            Assert.Equal(302, NewFolder("open1", "1", "").Status);
            Assert.Equal(200, new Browser().Get(FolderLink("open1") + ".aspx").Status);
        }

        [Fact]
        public void OwnerRenamesAndDeletesFoldersEmptyOnly()
        {
            Assert.Equal(302, NewFolder("ren1", "1", "").Status);
            string dir = FolderLink("ren1");
            // Posting the new-folder button on a folder's page makes a sub-folder inside it.
            Assert.Equal(302, owner.Browser.PostForm(dir + ".aspx", Form(new Dictionary<string, string> { { "txtFolderName", "sub1" }, { "btnNewFolder", "x" } })).Status);
            string sub = Link(owner.Browser.Get(dir + ".aspx").Body, "/" + A + "/disk/[0-9A-F]+", "sub1");
            // The lambda posts the whole settings form each time, and only the folder and the new
            // name vary between calls.
            Func<string, string, Reply> rename = (folder, name) => owner.Browser.PostForm(folder + "/settings.aspx", new Dictionary<string, string> {
                { "txtFolderName", name }, { "DropFolderType", "2" }, { "dropSelectShare", "1" }, { "dropLimits", "LR" },
                { "txtFolderPassword", "" }, { "txtFolderDesc", "d" }, { "btnUpdateFolder", "x" } });
            Assert.Equal(302, rename(dir, "ren2").Status);
            // Renaming keeps the folder's link; only its shown name changes.
            Assert.Equal(dir, FolderLink("ren2"));
            // a file put in the renamed folder is found on the disk under the new name
            Reply up = owner.Browser.PostForm(dir + ".aspx", Form(new Dictionary<string, string> { { "btnUpload", "x" } }), "in1.txt", Encoding.UTF8.GetBytes("inside"));
            // An upload from inside a folder redirects back to that folder, and its files link
            // under /file/ rather than /disk/.
            Assert.Equal(dir + ".aspx", up.Location);
            string file = Link(owner.Browser.Get(dir + ".aspx").Body, "/" + A + "/file/[0-9A-F]+", "in1.txt");
            Assert.Equal("inside", owner.Browser.Get(file + ".aspx").Body);
            // and so is one put in its sub-folder
            Assert.Equal(sub + ".aspx", owner.Browser.PostForm(sub + ".aspx", Form(new Dictionary<string, string> { { "btnUpload", "x" } }), "in2.txt", Encoding.UTF8.GetBytes("below")).Location);
            // a rename onto a name in use leaves the folder as it was
            Assert.Equal(302, NewFolder("ren3", "1", "").Status);
            string other = FolderLink("ren3");
            // A rename onto a taken name still answers 302, so the check is that ren3 is listed as
            // before under its old link.
            Assert.Equal(302, rename(other, "ren2").Status);
            Assert.Equal(other, FolderLink("ren3"));

            // A guest is redirected away from delete, while the owner gets 200 and a message,
            // because the folder still holds files.
            Assert.Equal(302, new Browser().Get(dir + "/delete.aspx").Status);
            Reply full = owner.Browser.Get(dir + "/delete.aspx");
            Assert.Equal(200, full.Status);
            Assert.Contains("请先删除此文件夹中的文件", full.Body);

            Assert.Equal(302, NewFolder("del1", "1", "").Status);
            string empty = FolderLink("del1");
            // An empty folder is deleted with a redirect and leaves the listing, while the
            // non-empty ren2 stays.
            Assert.Equal(302, owner.Browser.Get(empty + "/delete.aspx").Status);
            Assert.DoesNotContain(">del1</a>", owner.Browser.Get(A + "/disk.aspx").Body);
            Assert.Contains(">ren2</a>", owner.Browser.Get(A + "/disk.aspx").Body);
        }

        [Fact]
        public void OwnerEditsAndDeletesFilesOthersCannot()
        {
            Assert.Equal(302, NewFile("ed1", ".txt").Status);
            string file = FileLink("ed1.txt");
            // A second signed-in member who is not the owner; the out value is not needed.
            Browser other = WebTests.Accounts.New("dx", out _);
            // A non-owner asking for a file's settings or edit page is redirected to the owner's
            // disk page.
            Assert.Equal("/" + A + "/disk.aspx", other.Get(file + "/settings.aspx").Location);
            Assert.Equal("/" + A + "/disk.aspx", other.Get(file + "/edit.aspx").Location);

            // The edit saves non-ASCII text, which is then read back from the edit page.
            Reply edited = owner.Browser.PostForm(file + "/edit.aspx", new Dictionary<string, string> { { "txtText", "中文 text" }, { "btnSave", "x" } });
            Assert.Equal(302, edited.Status);
            Assert.Contains("中文 text", owner.Browser.Get(file + "/edit.aspx").Body);

            Assert.Equal(302, owner.Browser.PostForm(file + "/settings.aspx", new Dictionary<string, string> {
                { "txtFileName", "ed2.txt" }, { "dropFileVisit", "0" }, { "dropFilePriceType", "1" }, { "txtFilePrice", "" },
                { "txtFileDesc", "about" }, { "txtTags", "t1" }, { "btnFile", "x" } }).Status);
            // Renaming through the file settings keeps the same link under the new name.
            Assert.Equal(file, FileLink("ed2.txt"));

            // the delete button of the file's row in UserSpace
            string body = owner.Browser.Get(A + "/disk.aspx").Body;
            // Starting at the file's anchor, the pattern runs lazily, and across lines thanks to
            // Singleline, to the first __doPostBack target ending in Delete. The quotes around it
            // appear HTML-encoded as &#39;.
            Match row = Regex.Match(body, "href=\"" + file + "\\.aspx\"[^>]*>[^<]*</a>.*?__doPostBack\\(&#39;([^&]+Delete)&#39;", RegexOptions.Singleline);
            Assert.True(row.Success);
            // Posting that target as __EVENTTARGET acts as a click on the button in an ASP.NET
            // postback; Form supplies the page's other fields.
            Reply deleted = owner.Browser.PostForm(A + "/disk.aspx", Form(new Dictionary<string, string> {
                { "__EVENTTARGET", row.Groups[1].Value }, { "__EVENTARGUMENT", "" } }));
            Assert.Equal(200, deleted.Status);
            Assert.DoesNotContain(">ed2.txt</a>", owner.Browser.Get(A + "/disk.aspx").Body);
        }

        [Fact]
        public void DownloadReadAndPlayFollowTheSiteRules()
        {
            Upload("rd1.txt", "read me");
            Upload("pl1.mp3", "ID3");
            Upload("pl2.swf", "FWS");
            string txt = FileLink("rd1.txt");
            // the folder list shows the name with its extension
            Assert.Matches("_Name_\\d+\" href=\"" + txt + ".aspx\">rd1.txt</a>", owner.Browser.Get(A + "/disk.aspx").Body);
            Assert.Equal("read me", owner.Browser.Get(txt + "/read.aspx").Body);
            // downloads need a signed-in member (the default DownloadLimitType), not the owner
            Assert.Contains("请先登录后再下载", new Browser().Get(txt + ".aspx").Body);
            Browser member = WebTests.Accounts.New("dm", out _);
            // Any signed-in member gets the content, not only the owner.
            Assert.Equal("read me", member.Get(txt + ".aspx").Body);

            string mp3 = FileLink("pl1.mp3");
            // The mp3 and flash pages embed the file through its own link as the source.
            Assert.Matches("<audio [^>]*src=\"" + mp3 + "\\.aspx\"", owner.Browser.Get(mp3 + "/mp3.aspx").Body);
            string swf = FileLink("pl2.swf");
            Assert.Contains("src=\"" + swf + ".aspx\"", owner.Browser.Get(swf + "/flash.aspx").Body);
        }

        [Fact]
        public void ExtractionKeyOpensTheFileItsNumberOfTimes()
        {
            Upload("key1.txt", "shared");
            string file = FileLink("key1.txt");
            // The key allows two downloads and is kept for three days.
            Reply made = owner.Browser.PostForm(file + "/key.aspx", new Dictionary<string, string> {
                { "DownCount", "2" }, { "SaveDay", "3" }, { "btnFileKey", "x" } });
            // The page shows the key as 16 hex digits inside an absolute Download.aspx address.
            Match shown = Regex.Match(made.Body, "http://[^/\"]+/Download\\.aspx\\?key=([0-9A-F]{16})");
            string key = shown.Groups[1].Value;
            Assert.NotEqual("", key);
            // the key page shows the key while it lasts
            Assert.Contains(key, owner.Browser.Get(file + "/key.aspx").Body);

            Browser anyone = new Browser();
            // The two downloads are the shown address, passed through Browser.AtTestPort, and a
            // lower-case path. The third use then gets the expired message.
            Assert.Equal("shared", anyone.Get(Browser.AtTestPort(shown.Value)).Body);
            Assert.Equal("shared", anyone.Get("download.aspx?key=" + key).Body);
            Assert.Contains("提取码无效或已过期", anyone.Get("Download.aspx?key=" + key).Body);
            // A short key of the wrong form gets a different message from the expired one.
            Assert.Contains("提取码无效！", anyone.Get("Download.aspx?key=1234").Body);

            // a name that begins as the other one gets a key of its own
            Upload("key1.txt2.txt", "other");
            // A name that starts like key1.txt has its own row and key, and its key returns its
            // own content.
            string other = Regex.Match(owner.Browser.PostForm(FileLink("key1.txt2.txt") + "/key.aspx", new Dictionary<string, string> {
                { "DownCount", "1" }, { "SaveDay", "1" }, { "btnFileKey", "x" } }).Body, "key=([0-9A-F]{16})").Groups[1].Value;
            Assert.Equal("other", anyone.Get("Download.aspx?key=" + other).Body);
        }

        private Reply Upload(string name, string text)
        {
            // Sends the file as an upload under the given name, with the text as UTF-8 bytes.
            return owner.Browser.PostForm(A + "/disk.aspx", Form(new Dictionary<string, string> { { "btnUpload", "x" } }), name, Encoding.UTF8.GetBytes(text));
        }

        private Reply NewFile(string name, string ext)
        {
            // The name goes without its extension, and dropFileType adds it, so "new1" with ".txt"
            // is listed as new1.txt.
            return owner.Browser.PostForm(A + "/disk.aspx", Form(new Dictionary<string, string> {
                { "txtNewFileName", name }, { "dropFileType", ext }, { "btnNewFile", "x" } }));
        }

        /// <summary>share "0" is a password folder, "1" an open one.</summary>
        private Reply NewFolder(string name, string share, string password)
        {
            return owner.Browser.PostForm(A + "/disk.aspx", Form(new Dictionary<string, string> {
                { "txtFolderName", name }, { "dropSelectShare", share }, { "txtFolderPassword", password }, { "btnNewFolder", "x" } }));
        }

        /// <summary>The UserSpace form's lists with their first values, and the given ones.</summary>
        private static Dictionary<string, string> Form(Dictionary<string, string> values)
        {
            // Given values overwrite defaults by key, so a caller's dropSelectShare replaces the
            // default "1" and a dropFileType replaces ".txt".
            Dictionary<string, string> form = new Dictionary<string, string> {
                { "upFileVisit", "0" }, { "dropSelectShare", "1" }, { "dropLimits", "LR" }, { "dropFileType", ".txt" },
                { "dropNewFileVisit", "0" }, { "dropNewFilePriceType", "1" } };
            foreach (KeyValuePair<string, string> v in values)
                form[v.Key] = v.Value;
            return form;
        }

        private string FolderLink(string name)
        {
            // Looks only at the top level of the disk page, fetched anew so that it shows the
            // latest changes.
            return Link(owner.Browser.Get(A + "/disk.aspx").Body, "/" + A + "/disk/[0-9A-F]+", name);
        }

        private string FileLink(string name)
        {
            return Link(owner.Browser.Get(A + "/disk.aspx").Body, "/" + A + "/file/[0-9A-F]+", name);
        }

        private static string Link(string body, string pattern, string name)
        {
            // Only the name is escaped, and the pattern stays a regex. For example, "up1.txt" in
            // href="/acct/disk/1A2B.aspx">up1.txt</a> gives "/acct/disk/1A2B" without the .aspx.
            Match m = Regex.Match(body, "href=\"(" + pattern + ")\\.aspx\">" + Regex.Escape(name) + "</a>");
            // The name is the failure message, so a missing row says which one.
            Assert.True(m.Success, name);
            return m.Groups[1].Value;
        }
    }
}
