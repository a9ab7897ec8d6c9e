/*
 * Builds the HTML for the blog home page and personal-space page modules from template part files
 * in the skin's html/part folder. LoadPart maps a ThemeCell's module name (a type, optionally
 * followed by ':' and an id) to one generator. Each generator loads its part through GetPartHtml
 * and LoadHtml, then replaces [#...] placeholders with data from the current user config. List
 * modules repeat the text between [$Loop] and [/$Loop] once per item and join it back between the
 * head and the tail. Most values are HTML-encoded before insertion; strings bound for script go
 * through JsString.
 */
namespace Spaces.Controls {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Text;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using System.IO;
    using Spaces;


    /// <summary>
    /// 与博客的首页、个性空间页的显示相关
    /// 在此完成首页、个性空间页的静态化展示
    /// 静态化子控件在SkinSubControl控件中加载,应排除首页、个性空间页内容修改操作影响到子控件
    /// </summary>
    public static class HtmlTemplate {
        /// <summary>
        /// 默认分割开始标记
        /// </summary>
        const string LoopBegin = "[$Loop]";
        /// <summary>
        /// 默认分割结束标记
        /// </summary>
        const string LoopEnd = "[/$Loop]";
        /// <summary>
        /// Skin替换标记
        /// </summary>
        public const string SkinPathTag = "[%SkinPath]";
        public const string ApplicationPath = "[%ApplicationPath]";
        /// <summary>
        /// Format slots: {0} author, {1} post link (the FeedBack anchor is appended), {2} feedback
        /// count, {3} view count, {4} read label, {5} reply label.
        /// </summary>
        const string postdescWithComments = "{0}┆ {4}({3}) ┆ <a href=\"{1}#FeedBack\" Title = \"comments, pingbacks, trackbacks\">{5} ({2})</a> ";
        /// <summary>
        /// 加载并缓存html
        /// </summary>
        /// <param name="key">缓存键值</param>
        /// <param name="path">文件路径</param>
        /// <param name="context">HttpContext</param>
        /// <returns></returns>
        public static string LoadHtml(string key, string path, HttpContext context) {
            // The cache is checked first, so an entry stored under the key is returned as is,
            // whatever the path.
            string html = context.Cache[key] as string;
            if (html == null) {
                // A missing file yields an empty string; the generators then run their
                // replacements on empty text and produce an empty module.
                if (!File.Exists(path))
                    return string.Empty;
                // Part files are read as UTF-8 in one piece.
                using (StreamReader reader = new StreamReader(path, Encoding.UTF8)) {
                    html = reader.ReadToEnd();
                }
            }
            return html;
        }

        /// <summary>
        /// 加载并缓存html
        /// </summary>
        /// <param name="key">缓存键值</param>
        /// <param name="path">文件路径</param>
        /// <returns></returns>
        public static string LoadHtml(string key, string path) {
            return LoadHtml(key, path, SpacesContext.Current.Context);
        }
        /// <summary>
        /// 加载并缓存html
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string LoadHtml(string key) {
            // The key doubles as the file path; GetPartHtml passes a full physical path, so that
            // path is also the cache key.
            return LoadHtml(key, key, SpacesContext.Current.Context);
        }
        /// <summary>
        /// 清除cache
        /// </summary>
        /// <param name="key"></param>
        public static void ClearHtmlCache(string key) {
            // Removes the cached text under the key, so the next LoadHtml for it reads the file
            // again.
            SpacesContext.Current.Context.Cache.Remove(key);
        }
        /// <summary>
        /// 加载部件文件
        /// </summary>
        /// <param name="partName"></param>
        /// <returns></returns>
        public static string GetPartHtml(string partName) {
            string skinPath = Globals.GetSkinPath();
            string path = string.Format("{0}/html/part", skinPath);
            // MapPath turns the virtual skin folder into a physical folder before the part file
            // name is combined with it.
            string serverPath = SpacesContext.Current.Context.Server.MapPath(path);
            string partFile = Path.Combine(serverPath, partName);
            string html = LoadHtml(partFile);
            return html;
        }

        internal static string LoadPart(ThemeCell tc) {
            // "rsspart:5" splits into ["rsspart","5"]; only rsspart and htmlpart read the id, and
            // without one they leave the result empty.
            string[] s = tc.ModuleName.Split(':');
            string html = string.Empty;
            // Matching is case-insensitive through ToLower; any unlisted type falls through and
            // yields an empty string.
            switch (s[0].ToLower()) {
                case "summary":
                    html = GetProfileHtml();
                    break;
                case "friendlink":
                    html = GetFriendLinks();
                    break;
                case "album":
                    html = GetAlbumHtml();
                    break;
                case "rsspart":
                    if (s.Length > 1) {
                        html = GetRssHtml(s[1]);
                    }
                    break;
                case "htmlpart":
                    if (s.Length > 1) {
                        // int.Parse throws when the id after ':' is not a number.
                        int id = int.Parse(s[1]);
                        html = GetHtmlHtml(id);
                    }
                    break;
                case "tagtop":
                    html = GetBlogTagTopHtml();
                    break;
                case "updatedblog":
                    html = GetUpdatedSpacesHtml();
                    break;
                case "newcomment":
                    html = GetCommentsHtml();
                    break;
                case "loginblog":
                    html = GetNewLoggedSpacesHtml();
                    break;
                case "blogcategory":
                    html = GetBlogCategoryHtml();
                    break;
                case "musicbox":
                    html = GetMusicBoxHtml();
                    break;
                case "blog":
                    html = GetBlogHtml();
                    break;
            }
            return html;
        }

        /// <summary>
        /// Finds the user list entry with the given id; its Title is encoded, but its Description
        /// is inserted as raw HTML. If no entry matches, the placeholders stay in the output.
        /// </summary>
        private static string GetHtmlHtml(int id) {
            string partName = "html.htm";
            //替换变量
            UserConfig user = Users.GetCurrentUserConfig();
            string html = GetPartHtml(partName);
            List<UserList> userLists = UserLists.GetUserListByAccount(user.Account);
            foreach (UserList item in userLists) {
                if (item.ID == id) {
                    html = html.Replace("[#Title]", HttpUtility.HtmlEncode(item.Title));
                    html = html.Replace("[#HtmlCode]", item.Description);
                    break;
                }
            }
            return html;
        }

        private static string GetBlogHtml() {
            string partName = "blog.htm";
            //替换变量
            UserConfig user = Users.GetCurrentUserConfig();
            string html = GetPartHtml(partName);
            // For "a[$Loop]b[/$Loop]c", IndexOf gives 1 and adding the 7-character tag gives 8;
            // loopEnd is 9, so the loop block is "b", the head is "a" and the tail is "c".
            int loopStart = html.IndexOf(LoopBegin) + LoopBegin.Length;
            int loopEnd = html.IndexOf(LoopEnd);
            if (loopStart == -1 || loopEnd == -1)
                return html;

            StringBuilder sb = new StringBuilder();
            string loopBlock = html.Substring(loopStart, loopEnd - loopStart);
            // The query asks for the user's normal posts, with a page size taken from
            // ShowPostCount.
            BlogThreadQuery topicQuery = new BlogThreadQuery(user.BlogID, 0, 1, user.ShowPostCount, PostType.Normal);
            List<WeblogPost> list = Blogs.GetWeblogPosts(topicQuery);
            foreach (WeblogPost topic in list) {
                string t = GetTopicHtml(loopBlock, topic);
                sb.Append(t);
            }

            StringBuilder newHtml = new StringBuilder();
            // loopStart minus the tag length is the index of [$Loop], so the head stops just
            // before the tag.
            newHtml.Append(html.Substring(0, loopStart - LoopBegin.Length));
            newHtml.Append(sb.ToString());
            // GetWeblogPosts fills TotalRecords; when more posts exist than one page holds,
            // [#MoreTopic] becomes a link to blog page 2, and otherwise the placeholder is
            // removed.
            if (topicQuery.TotalRecords > topicQuery.PageSize) {
                //翻页控件，查看更多
                string strTemp = "<a href=\"{0}\" />{1}</a>";
                // The tail is everything after [/$Loop].
                string footTag = html.Substring(loopEnd + LoopEnd.Length, html.Length - loopEnd - LoopEnd.Length);
                footTag = footTag.Replace("[#MoreTopic]", string.Format(strTemp, Globals.GetSiteUrls().BlogPage(user.Account, 2), "查看更多..."));
                newHtml.Append(footTag);
            } else {
                newHtml.Append(html.Substring(loopEnd + LoopEnd.Length, html.Length - loopEnd - LoopEnd.Length).Replace("[#MoreTopic]", ""));
            }
            return newHtml.ToString();
        }
        /// <summary>
        /// Fills one copy of the loop block for a single post; the title is encoded, and the body
        /// is passed through Formatter.FilterScript.
        /// </summary>
        private static string GetTopicHtml(string block, WeblogPost t) {
            string html = block;
            html = html.Replace("[#PostCreated]", "发表于:" + t.DateAdded.ToString("yyyy-MM-dd HH:mm"));

            string temp = "<a href=\"{0}\" />{1}</a>";
            string link = string.Format(temp, Globals.GetSiteUrls().BlogView(t.Account, t.ID), HttpUtility.HtmlEncode(t.Title));
            html = html.Replace("[#TitleUrl]", link);
            html = html.Replace("[#PostText]", Formatter.FilterScript(t.Text));
            string viewAll = string.Format(temp, Globals.GetSiteUrls().BlogView(t.Account, t.ID), "查看所有..."); ;
            html = html.Replace("[#ViewAll]", viewAll);
            // The post link is encoded here and placed in front of the #FeedBack anchor by the
            // format string.
            string postdesc = string.Format(postdescWithComments, HttpUtility.HtmlEncode(t.Author), HttpUtility.HtmlEncode(t.Link), t.FeedBackCount, t.ViewCount, "[阅读]", "[回复]");
            html = html.Replace("[#PostDesc]", postdesc);
            StringBuilder sb = new StringBuilder();
            // A post without tags turns [#Tags] into an empty string; for each tag, the name is
            // trimmed for the URL but shown untrimmed.
            if (t.Tags.Count > 0) {
                sb.Append("标签:");
                foreach (string tag in t.Tags) {
                    string url = Globals.GetSiteUrls().TagPage(t.Account, tag.TrimStart(' ').TrimEnd(' '));
                    sb.Append(string.Format(temp, HttpUtility.HtmlEncode(url), HttpUtility.HtmlEncode(tag)));
                    sb.Append(" ");
                }
            }
            html = html.Replace("[#Tags]", sb.ToString());
            return html;
        }

        /// <summary>
        /// Emits a script that defines the titles, aritsts and musics arrays, indexed by position
        /// in the music box. It also defines setPlayList, which builds a playlist table into
        /// music_play_list and calls the page functions chk_broswer and Music_jump.
        /// </summary>
        private static string GetMusicBoxHtml() {
            string partName = "MusicBox.htm";
            string html = GetPartHtml(partName);
            //替换变量
            UserConfig user = Users.GetCurrentUserConfig();
            List<UserFile> files = user.MusicBox;
            StringBuilder fileList = new StringBuilder();
            fileList.Append("<script TYPE=\"text/javascript\">\n");
            fileList.Append("var titles = new Array();\n");
            fileList.Append("var aritsts = new Array();\n");
            fileList.Append("var musics = new Array();\n");
            for (int i = 0; i < files.Count; i++) {
                // Apostrophes become spaces, and JsString then escapes what remains, so the value
                // fits inside the single-quoted literal.
                fileList.AppendFormat("titles[{0}]='{1}';", i, JsString(files[i].Name.Replace('\'', ' ')));
                // Media files play from their SourceName directly; other files play through the
                // site's download page. Both URLs are Base64-encoded.
                if (files[i].Attribute == FileAttribute.MediaFile)
                    fileList.AppendFormat("musics[{0}]='{1}';", i, Utils.EncodeBase64(files[i].SourceName));
                else
                    fileList.AppendFormat("musics[{0}]='{1}';", i, Utils.EncodeBase64(Globals.GetSiteUrls().DownloadPage(user.Account, files[i].FileID)));
                fileList.AppendFormat("aritsts[{0}]='{1}';", i, JsString(files[i].SourceName.Replace('\'', ' ')));
            }
            fileList.Append("function setPlayList(){\n");
            fileList.Append("if(chk_broswer() == true){\n");
            fileList.Append("var html_music_play_list = \"<table style='width:100%;margin:0'>\";\n");
            for (int i = 0; i < files.Count; i++) {
                // Slots: {0} name, {1} zero-based index used by Music_jump, {2} description, {3}
                // one-based row number. The text is HTML-encoded because it ends up in innerHTML,
                // and then escaped for the JS string.
                fileList.AppendFormat("html_music_play_list += \"<tr><td>{3}.<a style='margin:0 0 0 1px' href='javascript:Music_jump({1})' title='{1} - {2}'>{0}</a></td></tr>\";\n"
                    , JsString(HttpUtility.HtmlEncode(files[i].Name.Replace('\'', ' '))), i, JsString(HttpUtility.HtmlEncode(files[i].Description.Replace('\'', ' '))), (i + 1));
            }
            fileList.Append("html_music_play_list += \"</table>\";\n");
            fileList.Append("music_play_list.innerHTML = html_music_play_list;\n}\n\t}\n");
            fileList.Append("</script>\n");
            return html.Replace("[#MusicBox_List]", fileList.ToString());
        }

        private static string JsString(string value) {
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value) {
                if (c == '\\' || c == '"' || c == '\'' || c == '<' || c == '>' || c == '&' || c < ' ')
                    sb.AppendFormat("\\u{0:x4}", (int)c);
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Produces one loop block per blog category. Each block holds a feed link (an RSS icon
        /// opening in a new window) and a category page link in the same window, both built from
        /// one anchor template.
        /// </summary>
        private static string GetBlogCategoryHtml() {
            string partName = "blogCategories.htm";
            //替换变量
            UserConfig user = Users.GetCurrentUserConfig();
            string html = GetPartHtml(partName);
            int loopStart = html.IndexOf(LoopBegin) + LoopBegin.Length;
            int loopEnd = html.IndexOf(LoopEnd);
            if (loopStart == -1 || loopEnd == -1)
                return html;

            StringBuilder sb = new StringBuilder();
            string loopBlock = html.Substring(loopStart, loopEnd - loopStart);
            string rssIcon = string.Format(@"<img src=""{0}/images/xmlsmall.gif"" border=""0"" />", Globals.ApplicationPath);
            foreach (Blog.BlogCategory bc in user.BlogCategories) {
                string temp = " <a target=\"{2}\" href=\"{0}\" title=\"{3}\">{1}</a>";
                // The category feed is the account's weblog feed URL with a CategoryID query
                // added.
                string tempRss = string.Format(temp, string.Format("{0}?CategoryID={1}", Globals.GetSiteUrls().WeblogsFeed(SpacesContext.Current.Account), bc.CategoryID), rssIcon, "_blank", HttpUtility.HtmlEncode(bc.Title));
                string linkRss = loopBlock.Replace("[#blogCategories_RssLink]", tempRss);
                string tempCategory = string.Format(temp, Globals.GetSiteUrls().BlogCategory(user.Account, bc.CategoryID), HttpUtility.HtmlEncode(bc.Title), "_self", HttpUtility.HtmlEncode(bc.Title));
                string linkCategory = linkRss.Replace("[#blogCategories_CategoryLink]", tempCategory);
                sb.Append(linkCategory);
            }

            StringBuilder newHtml = new StringBuilder();
            newHtml.Append(html.Substring(0, loopStart - LoopBegin.Length));
            newHtml.Append(sb.ToString());
            newHtml.Append(html.Substring(loopEnd + LoopEnd.Length, html.Length - loopEnd - LoopEnd.Length));
            return newHtml.ToString();
        }

        /// <summary>
        /// Lists the ten most recently updated blogs from Cacher, each linked to its account's home
        /// page with the title encoded.
        /// </summary>
        private static string GetNewLoggedSpacesHtml() {
            string partName = "NewLoggedSpaces.htm";
            //替换变量
            UserConfig user = Users.GetCurrentUserConfig();
            string html = GetPartHtml(partName);
            int loopStart = html.IndexOf(LoopBegin) + LoopBegin.Length;
            int loopEnd = html.IndexOf(LoopEnd);
            if (loopStart == -1 || loopEnd == -1)
                return html;

            StringBuilder sb = new StringBuilder();
            string loopBlock = html.Substring(loopStart, loopEnd - loopStart);
            DataView dv = Cacher.GetNewUpdateBlog(10);
            foreach (DataRowView dr in dv) {
                string temp = "<a href=\"{0}\" target=\"_blank\">{1}</a>";
                temp = string.Format(temp, Globals.GetSiteUrls().Default(dr["Account"].ToString()), HttpUtility.HtmlEncode(dr["Title"].ToString()));
                string loop = loopBlock.Replace("[#LoggedSpaces_Link]", temp);
                sb.Append(loop);
            }

            StringBuilder newHtml = new StringBuilder();
            newHtml.Append(html.Substring(0, loopStart - LoopBegin.Length));
            newHtml.Append(sb.ToString());
            newHtml.Append(html.Substring(loopEnd + LoopEnd.Length, html.Length - loopEnd - LoopEnd.Length));
            return newHtml.ToString();
        }

        /// <summary>
        /// Lists the user's NewComments; the encoded title serves as both the link text and its
        /// tooltip.
        /// </summary>
        private static string GetCommentsHtml() {
            string partName = "Comments.htm";
            //替换变量
            UserConfig user = Users.GetCurrentUserConfig();
            string html = GetPartHtml(partName);
            int loopStart = html.IndexOf(LoopBegin) + LoopBegin.Length;
            int loopEnd = html.IndexOf(LoopEnd);
            if (loopStart == -1 || loopEnd == -1)
                return html;

            StringBuilder sb = new StringBuilder();
            string loopBlock = html.Substring(loopStart, loopEnd - loopStart);
            foreach (BlogComment comment in user.NewComments) {
                string temp = " <a target=\"_self\" href=\"{0}\" title=\"{1}\">{1} </a>";
                temp = string.Format(temp, HttpUtility.HtmlEncode(comment.Link), HttpUtility.HtmlEncode(comment.Title));
                string loop = loopBlock.Replace("[#Comments_Link]", temp);
                sb.Append(loop);
            }

            StringBuilder newHtml = new StringBuilder();
            newHtml.Append(html.Substring(0, loopStart - LoopBegin.Length));
            newHtml.Append(sb.ToString());
            newHtml.Append(html.Substring(loopEnd + LoopEnd.Length, html.Length - loopEnd - LoopEnd.Length));
            return newHtml.ToString();
        }

        /// <summary>
        /// Uses the same ten-blog source as GetNewLoggedSpacesHtml but fills the
        /// [#UpdatedSpaces_Link] placeholder.
        /// </summary>
        private static string GetUpdatedSpacesHtml() {
            string partName = "UpdatedSpaces.htm";
            //替换变量
            UserConfig user = Users.GetCurrentUserConfig();
            string html = GetPartHtml(partName);
            int loopStart = html.IndexOf(LoopBegin) + LoopBegin.Length;
            int loopEnd = html.IndexOf(LoopEnd);
            if (loopStart == -1 || loopEnd == -1)
                return html;

            StringBuilder sb = new StringBuilder();
            string loopBlock = html.Substring(loopStart, loopEnd - loopStart);
            DataView dv = Cacher.GetNewUpdateBlog(10);
            foreach (DataRowView dr in dv) {
                string temp = "<a href=\"{0}\" target=\"_blank\">{1}</a>";
                temp = string.Format(temp, Globals.GetSiteUrls().Default(dr["Account"].ToString()), HttpUtility.HtmlEncode(dr["Title"].ToString()));
                string loop = loopBlock.Replace("[#UpdatedSpaces_Link]", temp);
                sb.Append(loop);
            }

            StringBuilder newHtml = new StringBuilder();
            newHtml.Append(html.Substring(0, loopStart - LoopBegin.Length));
            newHtml.Append(sb.ToString());
            newHtml.Append(html.Substring(loopEnd + LoopEnd.Length, html.Length - loopEnd - LoopEnd.Length));
            return newHtml.ToString();
        }

        /// <summary>
        /// Lists the blog's top 20 tags with their reference counts.
        /// </summary>
        private static string GetBlogTagTopHtml() {
            string partName = "tag.htm";
            //替换变量
            UserConfig user = Users.GetCurrentUserConfig();
            List<PhotoCategory> pcategories = Photos.GetCategories(user.Account);
            string html = GetPartHtml(partName);
            List<TagItem> tags = Blogs.GetTagTop(user.BlogID, 20);
            // The title is replaced before the loop is cut out, so it works in the head or the
            // tail.
            html = html.Replace("[#Tag_Title]", "热门标签");
            int loopStart = html.IndexOf(LoopBegin) + LoopBegin.Length;
            int loopEnd = html.IndexOf(LoopEnd);
            if (loopStart == -1 || loopEnd == -1)
                return html;

            StringBuilder sb = new StringBuilder();
            string loopBlock = html.Substring(loopStart, loopEnd - loopStart);
            foreach (TagItem tag in tags) {
                string temp = "<a href=\"{0}\">{1}</a>";
                // The tag name is trimmed and URL-encoded for the link but shown HTML-encoded.
                temp = string.Format(temp, Globals.GetSiteUrls().TagPage(user.Account, HttpUtility.UrlEncode(tag.TagName.TrimStart(' ').TrimEnd(' '))), HttpUtility.HtmlEncode(tag.TagName));
                string loop = loopBlock.Replace("[#Tag_Link]", temp);
                loop = loop.Replace("[#Tag_RefCount]", tag.RefCount.ToString());
                sb.Append(loop);
            }

            StringBuilder newHtml = new StringBuilder();
            newHtml.Append(html.Substring(0, loopStart - LoopBegin.Length));
            newHtml.Append(sb.ToString());
            newHtml.Append(html.Substring(loopEnd + LoopEnd.Length, html.Length - loopEnd - LoopEnd.Length));
            return newHtml.ToString();
        }

        /// <summary>
        /// Inserts the raw id, then, for the matching user list entry, its encoded title and a
        /// RssProxy.aspx URL carrying the encoded source URL and Parameter as n. With no match,
        /// those placeholders remain.
        /// </summary>
        private static string GetRssHtml(string rssID) {
            string partName = "rss.htm";
            //替换变量
            UserConfig user = Users.GetCurrentUserConfig();
            string html = GetPartHtml(partName);
            List<UserList> rss = UserLists.GetUserListByAccount(user.Account);
            html = html.Replace("[#RSS_ID]", rssID);
            foreach (UserList item in rss) {
                if (item.ID.ToString() == rssID) {
                    html = html.Replace("[#Rss_Name]", HttpUtility.HtmlEncode(item.Title));
                    string rssProxyUrl = string.Format("{0}/RssProxy.aspx?url={1}&n={2}", Globals.ApplicationPath, HttpUtility.UrlEncode(item.SourceUrl), item.Parameter);
                    html = html.Replace("[#Rss_URL]", rssProxyUrl);
                    break;
                }
            }
            return html;
        }

        /// <summary>
        /// Builds a JavaScript array literal with one entry per photo category: [id, small image
        /// URL, 96, 96, name, photo count text, update text].
        /// </summary>
        private static string GetAlbumHtml() {
            string partName = "Album.htm";
            //替换变量
            UserConfig user = Users.GetCurrentUserConfig();
            List<PhotoCategory> pcategories = Photos.GetCategories(user.Account);
            string html = GetPartHtml(partName);
            StringBuilder sb = new StringBuilder();
            sb.Append('[');
            if (pcategories.Count > 0) {
                foreach (PhotoCategory pc in pcategories) {
                    string small = string.Empty;
                    // A MainPhotoID of -1 marks a category without a cover photo, which gets the
                    // NoPhoto image instead.
                    if (pc.MainPhotoID != -1)
                        small = string.Format("{0}/{1}/{2}/small/{3}", Config.GetConfig().PhotosUrl, user.Account, pc.ID, pc.Image);
                    else
                        small = string.Format("{0}/images/NoPhoto.gif", Globals.ApplicationPath);
                    sb.AppendFormat("['{0}','{1}',{2},{3},'{4}','{5}','{6}'],", pc.ID, small, 96, 96, JsString(pc.Name)
                        , string.Format("{0}张图片", pc.NumPhotos)
                        , string.Format("{0} 更新", pc.Updated.ToString("yyyy-M-dd")));
                }
                // Drops the comma after the last entry; this only runs when at least one entry was
                // appended, so two categories give "[[...],[...]]".
                sb.Remove(sb.Length - 1, 1);
            } else {
                // With no categories, a single placeholder entry keeps the array non-empty.
                sb.AppendFormat("['0','/images/nopic.gif',96,96,'i-favourite','0 张照片','还没有上传照片']");
            }
            sb.Append("]");
            html = html.Replace("[%Account]", user.Account);
            html = html.Replace("[#Album_Categories]", sb.ToString());
            return html;
        }

        /// <summary>
        /// Renders the user's default-type links; NewWindow adds target="_blank", and the URL, name
        /// and description are encoded.
        /// </summary>
        private static string GetFriendLinks() {
            string partName = "FriendLinks.htm";
            //替换变量
            UserConfig user = Users.GetCurrentUserConfig();
            string html = GetPartHtml(partName);
            int loopStart = html.IndexOf(LoopBegin) + LoopBegin.Length;
            int loopEnd = html.IndexOf(LoopEnd);
            if (loopStart == -1 || loopEnd == -1)
                return html;

            StringBuilder sb = new StringBuilder();
            string loopBlock = html.Substring(loopStart, loopEnd - loopStart);
            List<UserLink> links = UserLinks.GetLinks(user.Links, LinkType.DefaultLinks);
            foreach (UserLink link in links) {
                string temp = "<a href=\"{0}\" {1}/>{2}</a>";
                temp = string.Format(temp, HttpUtility.HtmlEncode(link.UrlAddress), link.NewWindow ? "target=\"_blank\"" : "", HttpUtility.HtmlEncode(link.LinkName));
                string loop = loopBlock.Replace("[#FriendLinks_Link]", temp);
                loop = loop.Replace("[#FriendLinks_Description]", HttpUtility.HtmlEncode(link.Description));
                sb.Append(loop);
            }

            StringBuilder newHtml = new StringBuilder();
            newHtml.Append(html.Substring(0, loopStart - LoopBegin.Length));
            newHtml.Append(sb.ToString());
            newHtml.Append(html.Substring(loopEnd + LoopEnd.Length, html.Length - loopEnd - LoopEnd.Length));
            return newHtml.ToString();
        }

        /// <summary>
        /// Fills the profile box; an empty avatar falls back to the default image. The title is
        /// encoded, while the description is inserted as raw HTML.
        /// </summary>
        private static string GetProfileHtml() {
            string partName = "Profile.htm";
            UserConfig user = Users.GetCurrentUserConfig();
            string html = GetPartHtml(partName);
            string avatarImage;
            if (user.AvatarImage == null || user.AvatarImage == string.Empty)
                avatarImage = string.Format("{0}/images/AvatarImage.gif", Globals.ApplicationPath);
            else
                avatarImage = string.Format("{0}/{1}/Avatar/{2}", Config.GetConfig().BlogAlbumUrl, user.Account, user.AvatarImage);
            html = html.Replace("[#Profile_AvatarImage]", avatarImage);
            html = html.Replace("[#Profile_Title]", HttpUtility.HtmlEncode(user.Title));
            html = html.Replace("[#Profile_Description]", user.Description);
            return html;
        }
    }
}
