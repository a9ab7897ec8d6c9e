/*
 * Checks the data provider directly, without HTTP. Each test runs a lambda inside the TestHost
 * application through Run and takes the provider from SpacesDataProvider.Instance(). It creates
 * its own members with Host.NewAccount and returns what it read as a string array, compared in one
 * Assert.Equal. Account names get a random suffix, so rows of different tests stay apart in the
 * shared database. Expected arrays reuse generated names from the returned array itself. The Site
 * fixture builds the application once for the class from the web.config template and the site's
 * SiteUrls.config.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Security;
using Spaces.Blog;
using Spaces.Data;
using Xunit;

namespace Spaces.Tests
{
    /// <summary>
    /// MySqlDataProvider against the private MariaDB that test.sh starts (database spaces_test,
    /// loaded from site/spaces.sql; connection string in SPACES_TEST_CS). The provider is taken
    /// from SpacesDataProvider.Instance() as the site gets it, inside a small ASP.NET application
    /// (TestHost) whose web.config names it.
    /// </summary>
    public class DataTests : IClassFixture<DataTests.Site>
    {
        /// <summary>
        /// The fixture xUnit injects through IClassFixture, shared by every test of the class.
        /// </summary>
        private readonly Site site;

        public DataTests(Site site)
        {
            this.site = site;
        }

        /// <summary>
        /// Runs f through site.Host.Run, the test application the summary describes. Every provider
        /// call sits inside f, and tests hand back only strings, so assertions work on plain
        /// values.
        /// </summary>
        private T Run<T>(Func<T> f)
        {
            return site.Host.Run(f);
        }

        [Fact]
        public void UserWithConfigIsCreatedAndReadBack()
        {
            string[] v = Run(() =>
            {
                ISpacesProvider p = SpacesDataProvider.Instance();
                string acc = Host.NewAccount(p);
                User u = p.GetUser(acc);
                UserConfig uc = p.GetUserConfig(acc);
                // Looking the config up by its BlogID must lead back to the same account.
                UserConfig byBlog = p.GetUserConfigByBlogID(uc.BlogID);
                // The generated title is kept before it is changed, so the array reports both the
                // stored default and the update.
                string title = uc.Title;
                u.City = "Hangzhou";
                u.DateLastLogin = new DateTime(2024, 5, 6, 7, 8, 9);
                p.UpdateUser(u);
                uc.Title = "New title";
                uc.FriendSet = (FriendSet)2;
                p.UpdateUserConfig(uc);
                User u2 = p.GetUserByAccount(acc);
                UserConfig uc2 = p.GetUserConfig(acc);
                // Array positions line up one by one with the expected array, so adding a value
                // means adding it at the same index in both.
                return new[] { u.Account, u.Username, u.Email, u.NickName, u.Gender.ToString(), u.RegIP, p.AccountExists(acc).ToString(),
                    uc.Account, title, uc.Theme, uc.Language, uc.GroupName, uc.TotalSize.ToString(), (uc.BlogID > 0).ToString(),
                    uc.RootDirID.ToString(), uc.EnableBlog.ToString(), byBlog.Account,
                    u2.City, u2.DateLastLogin.ToString("s"), uc2.Title, ((int)uc2.FriendSet).ToString(),
                    p.AccountExists(acc + "x").ToString(), (p.GetDayRegIPCount("10.1.2.3") >= 1).ToString() };
            });
            // The config defaults that CreateUser fills are checked here: theme Default, group
            // 普通会员, TotalSize 100, a positive BlogID, and RootDirID -1 while no directory exists.
            // GetDayRegIPCount is at least 1 because NewAccount registers with that IP.
            Assert.Equal(new[] { v[0], "u_" + v[0], v[0] + "@example.org", "Nick " + v[0], "Female", "10.1.2.3", "True",
                v[0], "Space of " + v[0], "Default", "zh-CN", "普通会员", "100", "True",
                "-1", "True", v[0],
                "Hangzhou", "2024-05-06T07:08:09", "New title", "2",
                "False", "True" }, v);
        }

        [Fact]
        public void BlogPostWithTagsAndCategoryIsPagedAndDeleted()
        {
            string[] v = Run(() =>
            {
                ISpacesProvider p = SpacesDataProvider.Instance();
                string acc = Host.NewAccount(p);
                int blogID = p.GetUserConfig(acc).BlogID;
                BlogCategory bc = new BlogCategory { BlogID = blogID, Title = "Travel", IsActive = true, Description = "trips" };
                // CreateBlogCategory returns the new id, which is stored back for the Link
                // objects.
                bc.CategoryID = p.CreateBlogCategory(bc);
                List<int> ids = new List<int>();
                // Three posts dated the first, second and third of a month, all tagged sea. Post 2
                // also gets hill, the others sun.
                for (int i = 1; i <= 3; i++)
                {
                    WeblogPost post = Host.NewPost(blogID, acc, "Post " + i, new DateTime(2024, 3, i));
                    post.Tags = new List<string> { "sea" + acc, i == 2 ? "hill" + acc : "sun" + acc };
                    // The Link list ties each post to the category.
                    ids.Add(p.CreatePost(post, new List<Link> { new Link { BlogID = blogID, CategoryID = bc.CategoryID } }));
                }
                int total;
                // Newest first with two per page: page one holds Post 3 and Post 2, page two only
                // Post 1. total is 3.
                List<WeblogPost> page2 = p.GetPagedPost(new PagedPost { BlogID = blogID, CategoryID = bc.CategoryID, PostType = PostType.BlogPost, PageIndex = 2, PageSize = 2 }, out total);
                WeblogPost got = p.GetPost(ids[1], blogID);
                int byTagTotal;
                List<WeblogPost> byTag = p.GetPagedPostsByTag(new PagedTag { TagName = "hill" + acc, PageIndex = 1, PageSize = 10 }, out byTagTotal);
                // Expected counts: sea 3, sun 2, hill 1, with the account suffix stripped for
                // comparison.
                List<TagItem> top = p.GetTagTop(blogID, 10);
                List<BlogCategory> cats = p.GetBlogCategoryByPostID(ids[0]);
                // Page 1 of 10 blog posts in the category. The query's TotalRecords is filled by
                // GetWeblogPosts.
                BlogThreadQuery q = new BlogThreadQuery(blogID, bc.CategoryID, 1, 10, PostType.BlogPost);
                List<WeblogPost> threads = p.GetWeblogPosts(q);
                // After DelPost the post is gone and the hill tag page is empty. byTagTotal is
                // reused as the out value, so it ends at 0.
                int deleted = p.DelPost(ids[1]);
                List<WeblogPost> afterDelete = p.GetPagedPostsByTag(new PagedTag { TagName = "hill" + acc, PageIndex = 1, PageSize = 10 }, out byTagTotal);
                return new[] { total.ToString(), string.Join(",", page2.Select(x => x.Title)), got.Title, got.Account, string.Join(",", got.Tags),
                    got.Link, string.Join(",", byTag.Select(x => x.Title)),
                    string.Join(",", top.Select(t => t.TagName.Replace(acc, "") + ":" + t.RefCount)),
                    string.Join(",", cats.Select(c => c.Title)), string.Join(",", threads.Select(x => x.Title)), q.TotalRecords.ToString(),
                    (deleted > 0).ToString(), (p.GetPost(ids[1], blogID) == null).ToString(), byTagTotal.ToString(), afterDelete.Count.ToString() };
            });
            // got.Link is only checked for its /account/blog/ prefix and its .aspx ending, because
            // its last segment is taken from the value itself.
            Assert.Equal(new[] { "3", "Post 1", "Post 2", v[3], "sea" + v[3] + ",hill" + v[3],
                "/" + v[3] + "/blog/" + v[5].Split('/').Last(), "Post 2",
                "sea:3,sun:2,hill:1",
                "Travel", "Post 3,Post 2,Post 1", "3",
                "True", "True", "0", "0" }, v);
            Assert.EndsWith(".aspx", v[5]);
        }

        [Fact]
        public void FoldersAndFilesMakeTheUsersDisk()
        {
            string[] v = Run(() =>
            {
                ISpacesProvider p = SpacesDataProvider.Instance();
                string acc = Host.NewAccount(p);
                // Creates the root "/" and "/music" as system folders. From then on, the config's
                // RootDirID points at the root, and /music has the root as parent.
                p.CreateDirectorys(new List<UserDirectory> {
                    new UserDirectory { Account = acc, Directory = "/", Attribute = DirAttribute.System, Limits = "LR", Password = "", Description = "" },
                    new UserDirectory { Account = acc, Directory = "/music", Attribute = DirAttribute.System, Limits = "LR", Password = "", Description = "" } });
                int root = p.GetUserConfig(acc).RootDirID;
                // /docs is a default folder under the root.
                p.CreateDirectorys(new List<UserDirectory> {
                    new UserDirectory { Account = acc, Directory = "/docs", ParentID = root, Attribute = DirAttribute.Default, Limits = "LR", Password = "", Description = "my docs" } });
                UserDirectory docs = p.GetUserDirectorys(acc, root).First(d => d.Directory == "/docs");
                // CreateFile returns the new id. CreateFiles adds a second file but returns none.
                int fileID = p.CreateFile(new UserFile { DirectoryID = docs.DirectoryID, Attribute = FileAttribute.Common, SourceName = "a1.txt", Name = "a.txt",
                    Description = "first", FileSize = 1234, Tags = new List<string> { "notes" + acc } });
                p.CreateFiles(new List<UserFile> { new UserFile { DirectoryID = docs.DirectoryID, Attribute = FileAttribute.Common, SourceName = "b1.txt", Name = "b.txt",
                    Description = "", FileSize = 10, Tags = new List<string>() } });
                // The root holds folders /docs and /music and no files. /docs lists b.txt before
                // a.txt, each with the folder's path and attribute.
                UserDisk rootDisk = p.GetUserDisk(root);
                UserDisk docsDisk = p.GetUserDisk(docs.DirectoryID);
                UserDisk music = p.GetUserDiskByName(root, "/music");
                UserFile f = p.GetFile(fileID);
                // The file reports the folder's Limits, LR, and its account. The account part is
                // matched only against itself in the expected array.
                string read = f.FileSize + ":" + f.Limits + ":" + f.Account + ":" + string.Join(",", f.Tags).Replace(acc, "");
                f.Name = "renamed.txt";
                f.Tags = new List<string> { "memo" + acc };
                // The update renames the file and replaces its tags, so the tag page for memo
                // finds one file.
                p.UpdateFile(f);
                UserFile f2 = p.GetFile(fileID);
                PageQuery pq = new PageQuery { Tag = "memo" + acc, PageIndex = 1, PageSize = 10 };
                List<UserFile> tagged = p.GetFilePageByTag(pq);
                // "txt" is matched within names, sorted ascending: b.txt then renamed.txt.
                List<UserFile> found = p.SearchFiles(new FileQuery { Account = acc, FileName = "txt", SortBy = SortFilesBy.Name, Order = SortOrder.Ascending });
                p.DelFile(fileID);
                // One of the two files remains after deleting the first.
                int left = p.GetFiles(docs.DirectoryID).Count;
                // Renames /docs to /papers and makes it encrypted with a password, read back
                // through GetUserDirectory.
                p.UpdateDirectory(new UserDirectory { DirectoryID = docs.DirectoryID, Account = acc, Directory = "/papers", ParentID = root,
                    Attribute = DirAttribute.Encrypt, Password = "pw", Limits = "R", Description = "x" });
                UserDirectory papers = p.GetUserDirectory(acc, docs.DirectoryID);
                // After DelFolder, the directory lookup returns null.
                p.DelFolder(docs.DirectoryID);
                return new[] { rootDisk.CurrentFolder.Directory, string.Join(",", rootDisk.Folders.Select(d => d.Directory)), rootDisk.Files.Count.ToString(),
                    docsDisk.CurrentFolder.Description, string.Join(",", docsDisk.Files.Select(x => x.Name + ":" + x.Directory + ":" + x.FolderAttribute)),
                    music.CurrentFolder.Directory, (music.CurrentFolder.ParentID == root).ToString(),
                    read,
                    f2.Name + ":" + string.Join(",", f2.Tags).Replace(acc, ""), pq.TotalRecords + ":" + string.Join(",", tagged.Select(x => x.Name)),
                    string.Join(",", found.Select(x => x.Name)), left.ToString(),
                    papers.Directory + ":" + papers.Password + ":" + papers.Attribute, (p.GetUserDirectory(acc, docs.DirectoryID) == null).ToString() };
            });
            Assert.Equal(new[] { "/", "/docs,/music", "0",
                "my docs", "b.txt:/docs:Default,a.txt:/docs:Default",
                "/music", "True",
                "1234:LR:" + v[7].Split(':')[2] + ":notes",
                "renamed.txt:memo", "1:renamed.txt",
                "b.txt,renamed.txt", "1",
                "/papers:pw:Encrypt", "True" }, v);
        }

        [Fact]
        public void PhotoCategoryHoldsAPhoto()
        {
            string[] v = Run(() =>
            {
                ISpacesProvider p = SpacesDataProvider.Instance();
                string acc = Host.NewAccount(p);
                int catID = p.Photo_CreateCategory(new PhotoCategory { Account = acc, Name = "Holiday", Password = "", Limits = "LR", Description = "2024" });
                int photoID = p.Photo_CreatePhoto(new Photo { CategoryID = catID, Image = "beach.jpg", SmallPic = "beach_s.jpg", Title = "Beach", Size = 2048,
                    Width = 640, Height = 480, Detail = "sand", Tags = new List<string> { "beach" + acc } });
                // Single() holds because the fresh account has only this category, and its
                // NumPhotos is 1.
                PhotoCategory cat = p.Photo_GetCategories(acc).Single();
                cat.MainPhotoID = photoID;
                cat.Updated = DateTime.Now;
                // Once MainPhotoID is set, the category's Image reads back as that photo's
                // SmallPic.
                p.Photo_UpdateCategory(cat);
                PhotoCategory cat2 = p.Photo_GetCategory(catID);
                Photo ph = p.Photo_GetPhoto(photoID);
                List<Photo> inCat = p.Photo_GetPhotos(acc, catID);
                // Searching by the tag fills TotalRecords, and so does the tag page through
                // PageQuery.
                PhotoQuery q = new PhotoQuery { Account = acc, Tags = new List<string> { "beach" + acc } };
                List<Photo> searched = p.SearchPhotos(q);
                PageQuery pq = new PageQuery { Tag = "beach" + acc, PageIndex = 1, PageSize = 10 };
                List<Photo> tagged = p.GetPhotoPageByTag(pq);
                // After deleting the photo, it reads back null, the category's count falls to 0
                // and the tag page is empty. That last query sets no page index or size.
                p.Photo_DelPhoto(photoID);
                return new[] { cat.Name, cat.NumPhotos.ToString(), cat2.MainPhotoID == photoID ? "main" : "-", cat2.Image,
                    ph.Title, ph.Account, ph.Image, ph.SmallPic, ph.Size + "x" + ph.Width + "x" + ph.Height, string.Join(",", ph.Tags).Replace(acc, ""),
                    string.Join(",", inCat.Select(x => x.Title)), q.TotalRecords + ":" + searched.Count, pq.TotalRecords + ":" + tagged.Count,
                    (p.Photo_GetPhoto(photoID) == null).ToString(), p.Photo_GetCategory(catID).NumPhotos.ToString(),
                    p.GetPhotoPageByTag(new PageQuery { Tag = "beach" + acc }).Count.ToString() };
            });
            Assert.Equal(new[] { "Holiday", "1", "main", "beach_s.jpg",
                "Beach", v[5], "beach.jpg", "beach_s.jpg", "2048x640x480", "beach",
                "Beach", "1:1", "1:1",
                "True", "0", "0" }, v);
        }

        [Fact]
        public void MessageGoesFromOneUserToAnother()
        {
            string[] v = Run(() =>
            {
                ISpacesProvider p = SpacesDataProvider.Instance();
                string from = Host.NewAccount(p), to = Host.NewAccount(p);
                p.CreateMessage(new Message { Account = to, FromAccount = from, Subject = "Hello", Body = "How are you?", MsgType = MsgType.Private, ReceiveDated = DateTime.Now });
                // One unread message before it is opened.
                int unread = p.GetNewMsgCount(to);
                List<Message> inbox = p.GetMessagesFromUser(to);
                // Reading the message through GetMessage marks it Readed and drops the unread
                // count to 0.
                Message m = p.GetMessage(inbox[0].ID);
                int unreadAfter = p.GetNewMsgCount(to);
                p.DeleteMessage(m.ID);
                // FromNickName comes from the sender's member record, "Nick " plus the account.
                // The sender's own unread count stays 0.
                return new[] { unread.ToString(), inbox.Count.ToString(), inbox[0].Subject, inbox[0].FromNickName, m.Body, m.FromAccount, m.Readed.ToString(),
                    unreadAfter.ToString(), p.GetMessagesFromUser(to).Count.ToString(), p.GetNewMsgCount(from).ToString() };
            });
            Assert.Equal(new[] { "1", "1", "Hello", "Nick " + v[5], "How are you?", v[5], "True", "0", "0", "0" }, v);
        }

        [Fact]
        public void FriendsVisitorsLinksAndListsOfASpace()
        {
            string[] v = Run(() =>
            {
                ISpacesProvider p = SpacesDataProvider.Instance();
                string a = Host.NewAccount(p), b = Host.NewAccount(p);
                p.AddFriend(a, b, FriendType.Friend);
                // Adding the same friend twice still leaves one friend.
                p.AddFriend(a, b, FriendType.Friend);
                List<Friend> friends = p.GetFriends(a);
                p.Visitor_UpdateList(a, b, "10.0.0.5", new DateTime(2024, 1, 1));
                // Two visits by the same visitor leave one row, holding the later IP address.
                p.Visitor_UpdateList(a, b, "10.0.0.6", new DateTime(2024, 1, 2));
                DataView visitors = p.Visitor_GetList(a, 10);
                // The link is created, renamed and then deleted, which leaves no links.
                p.CreateUserLink(new UserLink { Account = a, UrlAddress = "http://example.org/", LinkName = "Example", LinkType = LinkType.Link, NewWindow = true });
                UserLink link = p.GetUserLinks(a).Single();
                link.LinkName = "Example site";
                p.UpdateUserLink(link);
                string linkName = p.GetUserLinks(a).Single().LinkName;
                p.DelUserLinks(new List<int> { link.LinkID });
                // The list is read back with the same id and type, then deleted.
                int listID = p.CreateUserList(new UserList { Account = a, ListType = UserListTyle.RSS, Title = "News", Parameter = "10", SourceUrl = "http://example.org/rss" });
                UserList list = p.GetUserListByAccount(a).Single();
                p.DelUserList(listID);
                p.RemoveFriend(a, b);
                // Friend rows carry the friend's nickname and home page, "/" plus the account plus
                // "/".
                return new[] { friends.Count.ToString(), friends[0].NickName == "Nick " + b ? "nick" : friends[0].NickName, friends[0].HomePage == "/" + b + "/" ? "home" : friends[0].HomePage,
                    visitors.Count.ToString(), (string)visitors[0]["IPAddress"], link.NewWindow.ToString(), linkName, p.GetUserLinks(a).Count.ToString(),
                    (list.ID == listID).ToString(), list.Title + ":" + list.ListType, p.GetUserListByAccount(a).Count.ToString(), p.GetFriends(a).Count.ToString() };
            });
            Assert.Equal(new[] { "1", "nick", "home", "1", "10.0.0.6", "True", "Example site", "0", "True", "News:RSS", "0", "0" }, v);
        }

        [Fact]
        public void SiteSettingsRolesPermissionsAndWords()
        {
            string[] v = Run(() =>
            {
                ISpacesProvider p = SpacesDataProvider.Instance();
                SiteSettings s = p.LoadSiteSettings();
                s.SiteName = "Test site";
                s.DisabledSpaces = false;
                // These site settings are shared across the database, so the name stays set for
                // every later reader.
                p.SaveSiteSettings(s);
                string siteName = p.LoadSiteSettings().SiteName;
                string acc = Host.NewAccount(p);
                string roleName = "Editors" + acc;
                int roleID = p.Roles_CreateRole(new Role { Name = roleName, Description = "edit" });
                p.AddUserToRole(acc, roleName);
                // The mask is a flags value, so Post | Edit prints as "Post, Edit".
                p.UpdatePermission(new PermissionBase { RoleID = roleID, ApplicationType = ApplicationType.Weblog, AllowMask = Permission.Post | Permission.Edit });
                List<PermissionBase> perms = p.GetPermssions(roleID, ApplicationType.Weblog);
                string userRoles = string.Join(",", p.GetUserRoles(acc).Select(r => r.Name));
                // RoleID -1 with ApplicationType.All reads every role's permissions. Exactly one
                // Administrator row must hold SystemAdmin for System.
                int admins = p.GetPermssions(-1, ApplicationType.All).Count(x => x.RoleName == "Administrator" && x.ApplicationType == ApplicationType.System
                    && x.AllowMask == Permission.SystemAdmin);
                p.Roles_RemoveUserFromRole(acc, roleID);
                // After the user is removed and the role deleted, Roles_GetRole returns null and
                // the user has no roles.
                p.DeleteRole(roleID);
                p.CreateDisallowedWords(new List<string> { "bad", "worse" }, CheckType.Content);
                // The expected list is exactly "bad,worse", so no other content words may be
                // stored.
                string words = string.Join(",", p.GetDisallowedWords(CheckType.Content));
                // Exactly one default group, expected as 普通会员 with a DiskSize of 100.
                UserGroup g = p.GetUserGroups().Single(x => x.DefaultGroup);
                SiteStatus st = p.GetSiteStatus();
                return new[] { siteName, p.Roles_GetRole(roleID, "") == null ? "deleted" : "kept", perms.Single().AllowMask.ToString(), userRoles == roleName ? "in role" : userRoles,
                    admins.ToString(), words, g.Name + ":" + g.DiskSize, (st.UserCount > 0).ToString(), p.GetUserRoles(acc).Count.ToString() };
            });
            Assert.Equal(new[] { "Test site", "deleted", "Post, Edit", "in role", "1", "bad,worse", "普通会员:100", "True", "0" }, v);
        }

        [Fact]
        public void ClubForumTopicAndReply()
        {
            string[] v = Run(() =>
            {
                ISpacesProvider p = SpacesDataProvider.Instance();
                string owner = Host.NewAccount(p), member = Host.NewAccount(p);
                // Clubs.CreateClub, not the provider, creates the club and its forums.
                int club = Spaces.Club.Clubs.CreateClub(new Spaces.Club.ClubInfo { Name = "Hikers", Owner = owner, Creator = owner, Created = DateTime.Now });
                // The owner plus the joined member give a MemberCount of 2.
                p.Club_Join(new Spaces.Club.ClubMember { ClubID = club, Account = member, MemberType = Spaces.Club.ClubMemberType.Member });
                List<Spaces.Club.ClubForum> forums = p.Club_GetClubForums(club);
                // The topic goes into forums[1], the second forum created with the club.
                int topic = p.Bbs_CreateTopic(new Spaces.BBS.Topic { ForumID = forums[1].ID, Account = owner, Subject = "First walk", Content = "Sunday?",
                    PublishDate = DateTime.Now, Tags = new List<string>() });
                p.Bbs_AddReply(new Spaces.BBS.PostItem { TopicID = topic, Account = member, Title = "Re", Content = "Yes", PublishDate = DateTime.Now });
                // The four-argument query pages topics of the club. The three-argument one pages
                // the posts of a single topic.
                ForumThreadQuery topics = new ForumThreadQuery(club, -1, 1, 10);
                List<Spaces.BBS.Topic> list = p.Bbs_GetPostPaged(topics);
                ForumThreadQuery thread = new ForumThreadQuery(topic, 1, 10);
                // A thread lists the topic itself first as a post that is not a reply, then the
                // reply, so TotalRecords is 2.
                List<Spaces.BBS.PostItem> posts = p.Bbs_GetPostViewPaged(thread);
                return new[] { p.Club_GetInfo(club).MemberCount.ToString(), string.Join(",", forums.Select(f => f.Name)),
                    p.Club_GetClubMember(club, owner).MemberType.ToString(), p.Club_GetPermissions(club).Single(x => x.MemberType == Spaces.Club.ClubMemberType.Member).Post.ToString(),
                    topics.TotalRecords + ":" + list[0].Subject + ":" + list[0].ReplyCount + ":" + list[0].ClubID.Equals(club),
                    thread.TotalRecords + ":" + string.Join(",", posts.Select(x => x.Title + "/" + x.IsReply)) };
            });
            Assert.Equal(new[] { "2", "Hikers讨论区,Hikers默认版块", "Owner", "True", "1:First walk:1:True", "2:First walk/False,Re/True" }, v);
        }

        // ---- faults of the given SQL, mended

        /// <summary>The searches paged with an offset in pages ("limit PageIndex-1,PageSize").</summary>
        [Fact]
        public void SearchPagesSkipWholePages()
        {
            string[] v = Run(() =>
            {
                ISpacesProvider p = SpacesDataProvider.Instance();
                // A random six-character prefix keeps these five accounts the only matches for the
                // query.
                string prefix = "pg" + Guid.NewGuid().ToString("N").Substring(0, 6);
                for (int i = 1; i <= 5; i++)
                    Host.NewAccount(p, prefix + i);
                // Account matches by prefix, sorted ascending. Page 2 of size 2 skips (2-1)*2 = 2
                // rows and gets suffixes 3 and 4 out of 5.
                UserQuery q = new UserQuery { Account = prefix, SortBy = SortUsersBy.Account, Order = SortOrder.Asc, PageIndex = 2, PageSize = 2 };
                DataView dv = p.SearchUsers(q);
                return new[] { q.TotalRecords.ToString(), string.Join(",", dv.Cast<DataRowView>().Select(r => ((string)r["Account"]).Substring(prefix.Length))) };
            });
            Assert.Equal(new[] { "5", "3,4" }, v);
        }

        /// <summary>The tag page counted the rows of the first tag instead of the tags.</summary>
        [Fact]
        public void TagPageCountsTags()
        {
            string[] v = Run(() =>
            {
                ISpacesProvider p = SpacesDataProvider.Instance();
                string acc = Host.NewAccount(p);
                int blogID = p.GetUserConfig(acc).BlogID;
                // Three posts each carry the shared tag ka and one of kb0, kb1 or kb2, so there
                // are four tags and ka has three references.
                for (int i = 0; i < 3; i++)
                {
                    WeblogPost post = Host.NewPost(blogID, acc, "T" + i, DateTime.Now);
                    post.Tags = new List<string> { "k" + acc + "a", "k" + acc + "b" + i };
                    p.CreatePost(post);
                }
                // The keyword matches all four tags. Two per page means two pages whose counts add
                // up to 4, with ka first at 3.
                PageQuery pq = new PageQuery { TagType = TagType.BlogTopic, KeyWord = "k" + acc, PageIndex = 1, PageSize = 2 };
                List<TagItem> first = p.SearchTags(pq);
                int searched = pq.TotalRecords;
                pq.PageIndex = 2;
                List<TagItem> second = p.SearchTags(pq);
                // With a page size of 1000, TotalRecords equals the page's count only while the
                // site has no more than 1000 blog tags.
                PageQuery all = new PageQuery { TagType = TagType.BlogTopic, PageIndex = 1, PageSize = 1000 };
                List<TagItem> page = p.GetTagPage(all);
                return new[] { searched.ToString(), first[0].TagName.Replace(acc, "") + ":" + first[0].RefCount, (first.Count + second.Count).ToString(),
                    (all.TotalRecords == page.Count).ToString(), (page.Count >= 4).ToString() };
            });
            Assert.Equal(new[] { "4", "ka:3", "4", "True", "True" }, v);
        }

        /// <summary>A favourite layout's date was written in the culture's format, which MySQL rejects.</summary>
        [Fact]
        public void FavouriteLayoutKeepsItsDate()
        {
            string[] v = Run(() =>
            {
                // Sets the thread culture to en-US before the date is written. The date must then
                // read back exact to the second.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                ISpacesProvider p = SpacesDataProvider.Instance();
                string acc = Host.NewAccount(p);
                // Added with id 0 and the Favorites flag. It is read with All, deleted, and
                // Favorites then finds none.
                p.Fav_AddLayout(new FavLayout(0, acc, "mine", "Default", FavoriteFlag.Favorites, new UserLayout()) { FavDated = new DateTime(2024, 12, 25, 18, 30, 0) });
                List<FavLayout> favs = p.Fav_GetLayouts(acc, FavoriteFlag.All);
                p.Fav_DelLayout(favs[0].ID);
                return new[] { favs.Count.ToString(), favs[0].Name, favs[0].FavDated.ToString("s"), p.Fav_GetLayouts(acc, FavoriteFlag.Favorites).Count.ToString() };
            });
            Assert.Equal(new[] { "1", "mine", "2024-12-25T18:30:00", "0" }, v);
        }

        /// <summary>Searching posts of a category failed: "parentID" was ambiguous with blog_categories.ParentID.</summary>
        [Fact]
        public void WeblogSearchFiltersByCategory()
        {
            string[] v = Run(() =>
            {
                ISpacesProvider p = SpacesDataProvider.Instance();
                string acc = Host.NewAccount(p);
                int blogID = p.GetUserConfig(acc).BlogID;
                int cat = p.CreateBlogCategory(new BlogCategory { BlogID = blogID, Title = "Notes", IsActive = true });
                // The post and a comment on it share the category.
                int postID = p.CreatePost(Host.NewPost(blogID, acc, "Noted", DateTime.Now), new List<Link> { new Link { BlogID = blogID, CategoryID = cat } });
                WeblogPost reply = Host.NewPost(blogID, acc, "Re: Noted", DateTime.Now);
                reply.PostType = PostType.Comment;
                reply.ParentID = postID;
                p.CreatePost(reply, new List<Link> { new Link { BlogID = blogID, CategoryID = cat } });
                // Expects one result, the comment "Re: Noted", while the post's FeedBackCount is
                // 1.
                WeblogQuery q = new WeblogQuery { CategoryID = cat, Account = acc };
                List<WeblogPost> found = p.SearchWeblogs(q);
                return new[] { q.TotalRecords.ToString(), string.Join(",", found.Select(x => x.Title)), p.GetPost(postID, blogID).FeedBackCount.ToString() };
            });
            Assert.Equal(new[] { "1", "Re: Noted", "1" }, v);
        }

        /// <summary>Comment_Create stored the owner as the author's account.</summary>
        [Fact]
        public void CommentKeepsItsAuthorsAccount()
        {
            string[] v = Run(() =>
            {
                ISpacesProvider p = SpacesDataProvider.Instance();
                string owner = Host.NewAccount(p), author = Host.NewAccount(p);
                // Owner and author are two different accounts, so the two fields must read back
                // apart.
                int id = p.Comment_Create(new Comment { EntityID = 42, IdentityType = IdentityType.Member, CommentType = CommentType.Photo, Owner = owner,
                    AuthorAccount = author, Author = "Nick", Title = "Nice", Content = "Nice photo", IPAddress = "10.0.0.9", CommentStatus = CommentStatus.Normal, DateAdded = DateTime.Now });
                Comment c = p.Comment_Get(id);
                CommentQuery q = new CommentQuery { Owner = owner, CommentType = CommentType.Photo };
                List<Comment> found = p.Comment_Search(q);
                c.Content = "Changed";
                p.Comment_Update(c);
                string changed = p.Comment_Get(id).Content;
                // Deleting by owner removes the comment, and Comment_Get then returns null.
                p.Comment_Delete(new CommentQuery { Owner = owner });
                return new[] { c.Owner == owner ? "owner" : c.Owner, c.AuthorAccount == author ? "author" : c.AuthorAccount, q.TotalRecords.ToString(), found[0].Title,
                    changed, (p.Comment_Get(id) == null).ToString() };
            });
            Assert.Equal(new[] { "owner", "author", "1", "Nice", "Changed", "True" }, v);
        }

        /// <summary>Video_Delete took the comments' type from ForumType, not CommentType.Video; Video_Search wrote its date bounds in the culture's format.</summary>
        [Fact]
        public void DeletedVideoTakesItsCommentsAlong()
        {
            string[] v = Run(() =>
            {
                ISpacesProvider p = SpacesDataProvider.Instance();
                string acc = Host.NewAccount(p);
                int videoID = p.Video_Create(new Spaces.Video.Video { Account = acc, Title = "Clip", Content = "c", FileName = "clip.flv", Extension = ".flv",
                    Image = "clip.jpg", Tags = new List<string>(), DateAdded = DateTime.Now });
                // A Video-type comment on the video raises its ReplyCount to 1.
                p.Comment_Create(new Comment { EntityID = videoID, IdentityType = IdentityType.Guest, CommentType = CommentType.Video, Owner = acc,
                    Author = "guest", Content = "cool", IPAddress = "10.0.0.1", CommentStatus = CommentStatus.Normal, DateAdded = DateTime.Now });
                int replies = p.Video_Get(videoID).ReplyCount;
                // Creation dates within a day on either side of now find the video once.
                Spaces.Video.VideoQuery today = new Spaces.Video.VideoQuery { Account = acc, SearchDateCreated = true,
                    StartDateCreated = DateTime.Now.AddDays(-1), EndDateCreated = DateTime.Now.AddDays(1), PageIndex = 1, PageSize = 10 };
                int found = p.Video_Search(today).Count;
                p.Video_Delete(videoID);
                // After Video_Delete, a search for comments of that video finds none.
                CommentQuery q = new CommentQuery { EntityID = videoID, CommentType = CommentType.Video };
                p.Comment_Search(q);
                return new[] { replies.ToString(), (p.Video_Get(videoID) == null).ToString(), q.TotalRecords.ToString(), found.ToString() };
            });
            Assert.Equal(new[] { "1", "True", "0", "1" }, v);
        }

        /// <summary>The test application: the web.config below on the test database, and the site's SiteUrls.config.</summary>
        public class Site : TestHost.Site<Host>
        {
            /// <summary>
            /// The connection string goes into an XML attribute, so SecurityElement.Escape escapes
            /// characters such as &amp; and quotes that would otherwise break the document.
            /// </summary>
            public Site() : base("data", "web.config", string.Format(WebConfig, SecurityElement.Escape(TestSite.Database(false))),
                "SystemFiles/SiteUrls.config", File.ReadAllText(Path.Combine(TestSite.Root, "SystemFiles", "SiteUrls.config")))
            {
            }

            /// <summary>
            /// A string.Format template: {0} receives the connection string, and {{0}} in
            /// defaultDomain comes out as a literal {0}. Quotes are doubled because the string is
            /// verbatim. defaultProvider names MySqlDataProvider from the SpacesData assembly, the
            /// provider that SpacesDataProvider.Instance() returns here.
            /// </summary>
            private const string WebConfig = @"<configuration>
  <configSections>
    <sectionGroup name=""spaces""><section name=""spaces"" type=""Spaces.ConfigHandler, Spaces"" /></sectionGroup>
  </configSections>
  <spaces>
    <spaces defaultProvider=""MySqlDataProvider"" uploadFilesPath=""Upload"" domainFix=""www"" defaultLanguage=""zh-CN"" defaultDomain=""/{{0}}/""
      defaultMusic=""music"" enableBlog=""true"" enableDisk=""false"" enableVideo=""false"" enableVisitorLog=""false""
      blogAlbumPath=""album"" blogAlbumUrl=""/album"" photosPath=""photos"" photosUrl=""/photos"" urlRewriteType=""0""
      userPasswordFormat=""3"" timezoneOffset=""8"" dateFormat=""yyyy-MM-dd"" timeFormat=""HH:mm"">
      <providers>
        <add name=""MySqlDataProvider"" type=""Spaces.Data.MySqlDataProvider, SpacesData"" connectionString=""{0}"" />
      </providers>
    </spaces>
  </spaces>
</configuration>";
        }

        /// <summary>Makes members and posts in the test application's domain.</summary>
        public class Host : TestHost
        {
            /// <summary>Registers a new member (account "d" + a fresh suffix unless given) and returns the account.</summary>
            public static string NewAccount(ISpacesProvider p, string account = null)
            {
                // Without an account, the name is "d" plus ten hex digits of a new Guid.
                if (account == null)
                    account = "d" + Guid.NewGuid().ToString("N").Substring(0, 10);
                User u = new User
                {
                    Account = account, Username = "u_" + account, Email = account + "@example.org", Password = "5EF50BDFAEBA5BE9DABDC9804099A663",
                    NickName = "Nick " + account, Gender = Gender.Female, RegIP = "10.1.2.3", Birthday = new DateTime(1990, 1, 2)
                };
                UserConfig uc = new UserConfig
                {
                    Account = account, Title = "Space of " + account, Language = "zh-CN", Theme = "Default", Timezone = 8,
                    DateFormat = "yyyy-MM-dd", TimeFormat = "HH:mm", Description = "About " + account, Layout = new UserLayout()
                };
                // CreateUser writes the member and the config together. The user and config test
                // shows it also fills BlogID, the group and TotalSize.
                p.CreateUser(u, uc);
                return account;
            }

            public static WeblogPost NewPost(int blogID, string account, string title, DateTime added)
            {
                // A blog post with comments on, the account as author, and the same date for added
                // and updated.
                return new WeblogPost(PostType.BlogPost)
                {
                    BlogID = blogID, Account = account, Author = account, Title = title, TitleUrl = "", Text = "Text of " + title,
                    EnableComment = true, DateAdded = added, DateUpdated = added
                };
            }
        }
    }
}
