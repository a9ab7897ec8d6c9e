/*
 * Builds the list of page parts a space can show and turns part names back into controls.
 * GetAllModules combines the parts derived from a user's own lists with the globally registered
 * modules for the application type. GetPartJs writes that list to client script, marking which
 * parts the configuration already uses. GetControlByName parses a name such as rsspart:12 into a
 * control, and LoadModule adds that control to a container when one is produced.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Text;
using Spaces.Club;
using System.Web;

namespace Spaces.Controls
{
    /// <summary>
    /// Modules 的摘要说明。
    /// </summary>
    public class Modules
    {
        public Modules()
        {
        }

        /// <summary>
        /// Returns the script prelude that declares the PartItems array and the PartItem
        /// constructor, which the entries written by GetPartJs rely on.
        /// </summary>
        private static string GetPartStruct()
        {

            string script = "<script>var PartItems=new Array();\n" +
                            "function PartItem(pid,name,title,selected){this.PartID=pid;this.Name=name;this.Title=title;this.Selected=selected;}\n" +
                            "</script>\n";

            return script;
        }
        //文件夹部件也已经模块化了
        public static List<Module> GetLayoutModules(IConfig cfg)
        {
            List<UserList> uls = null;
            List<Module> modules = new List<Module>();

            if (cfg == null)
                return modules;

            //用户博客
            if (ApplicationType.User == cfg.ApplicationType)
            {
                UserConfig uc = cfg as UserConfig;
                if (cfg != null)
                    uls = UserLists.GetUserListByAccount(uc.Account);
            }
             
            // For any application type other than User, uls stays null and the empty list is
            // returned; only user spaces have their own lists.
            if(uls==null)
                return modules;

            //转换为模块

            foreach (UserList ul in uls)
            {
                Module m = null;
                // RSS, link and HTML lists become modules named rsspart, linkpart or htmlpart
                // followed by a colon and the list ID, with the list title passed for both
                // remaining arguments; any other list type is skipped.
                switch (ul.ListType)
                {
                    case UserListTyle.RSS :
                        m = new Module(string.Format("rsspart:{0}",ul.ID), ul.Title, ul.Title);
                        break;
                    case  UserListTyle.LINK :
                        m = new Module(string.Format("linkpart:{0}", ul.ID), ul.Title, ul.Title);
                        break;
                    case  UserListTyle.HTML :
                        m = new Module(string.Format("htmlpart:{0}", ul.ID), ul.Title, ul.Title);
                        break;
                }

                if (m != null)
                    modules.Add(m);
            }
            return modules;
        }

        /// <summary>
        /// Layout modules come first, followed by the registered modules for the configuration's
        /// application type, so the indexes written by GetPartJs follow that order.
        /// </summary>
        public static List<Module> GetAllModules(IConfig cfg)
        {

            //获取文件夹部件
            List<Module> allModules = GetLayoutModules(cfg);
            //获取插件和类模块
            foreach (Module m in Globals.GetModules().GetModules(cfg.ApplicationType))
            {
                allModules.Add(m);
            }

            return allModules;
        }

        public static string GetPartJs(IConfig cfg)
        {
            StringBuilder sb = new StringBuilder();

            //JavaScript 生成约定，这些符号用来做组装字符串的
            sb.Append(GetPartStruct());
            sb.Append("\n<script>");

            // defLayout is emitted only when a layout string exists, and it is JavaScript-encoded
            // so that quotes in it cannot end the literal.
            if (cfg.Layout != null && cfg.Layout.Layout != null)
            {
                sb.AppendFormat("\r\n var defLayout='{0}' ;\r\n", HttpUtility.JavaScriptStringEncode(cfg.Layout.Layout));
            }

            int i = 0;
            foreach (Module m in GetAllModules(cfg))
            {
                // Each module becomes one PartItems entry, with its encoded name used for both pid
                // and name, plus its encoded title; a first module named blog that the
                // configuration already uses gives PartItems[0] =new
                // PartItem('blog','blog','Title',true).
                sb.AppendFormat("PartItems[{0}] =new PartItem('{1}','{1}','{2}',{3});\n", i, HttpUtility.JavaScriptStringEncode(m.Name), HttpUtility.JavaScriptStringEncode(m.Title), cfg.ModuleExists(m.Name) ? "true" : "false");
                i++;

            }
            sb.Append("</script>");
            return sb.ToString();
        }

        /// <summary>
        /// Creates the part control for a module name such as "blog" or "rsspart:12".
        /// </summary>
        /// <param name="name">The name of the module</param>
        /// <returns></returns>
        public static Control GetControlByName(string name)
        {
            Control c = null;
            // The name is split on colons: the first piece picks the part and any further pieces
            // carry arguments, so rsspart:12 gives arr = [rsspart, 12].
            string[] arr = name.Split(':');

            // Matching on the first piece is case-insensitive; profile and myprofile both produce
            // MyProfilePart, and playpicture and album both produce AlbumPart.
            switch (arr[0].ToLower())
            {
                case "updatedblog":
                    c = new UpdatedBlogPart();
                    return c;
                case "loginblog":
                    c = new LoginBlogPart();
                    return c;
                case "blogcategory":
                    c = new BlogCategoryPart();
                    return c;
                case "friendlink":
                    c = new FriendLinkPart();
                    return c;
                case "musicbox":
                    c = new MusicBoxPart();
                    return c;
                case "newcomment":
                    c = new NewCommentPart();
                    return c;
                case "playpicture":
                    c = new AlbumPart();
                    return c;
                case "profile":
                    c = new MyProfilePart();
                    return c;
                case "myprofile":
                    c = new MyProfilePart();
                    return c;
                case "blog":
                    c = new BlogPart();
                    return c;

                case "album":
                    c = new AlbumPart();
                    return c;

                case "tagtop":
                    c = new TagTopPart();
                    return c;
                case "rsspart":
                    // Without an ID piece the result is null, and a non-numeric ID makes int.Parse
                    // throw.
                    if (arr.Length > 1)
                    {
                        int rid = int.Parse(arr[1]);
                        c = new RssPart(rid);
                        return c;
                    }
                    return c;
                case "htmlpart":
                    if (arr.Length > 1)
                    {
                        int hid = int.Parse(arr[1]);
                        c = new UserHtmlPart(hid);
                        return c;
                    }
                    return c;
                case "visitor":
                    c = new VisitorPart();
                    return c;
                case "twealui":
                    c = new TwealUI();
                    return c;
                case "adpart":
                    c = new AdPart();
                    return c;
                case "friends":
                    c = new FriendsPart();
                    return c;
                case "nopermission":
                    c = new NoPermissionPart();
                    return c;
                case "clubdesc":
                    c = new ClubDescPart();
                    return c;
                case "clubpaper":
                    c = new ClubPaperPart();
                    return c;
                case "clubtags":
                    c = new ClubForumTagPart();
                    return c;
                case "clubmembers":
                    c = new ClubMembersPart();
                    return c;
                // clubdist and clubpov reuse ClubMembersPart with MemberType set to MEDAL or
                // GENERAL, while clubmembers keeps its default type.
                case "clubdist":
                    ClubMembersPart part2 = new ClubMembersPart();
                    part2.MemberType = ClubMemberType.MEDAL;
                    c = part2;
                    return c;
                case "clubpov":
                    ClubMembersPart part3 = new ClubMembersPart();
                    part3.MemberType = ClubMemberType.GENERAL;
                    c = part3;
                    return c;
                case "clubplay":
                    c = new ClubPlayPart();
                    return c;
                default:
                    {
                        // An unknown name with arguments loads a plug named by the lowercased
                        // second piece and passes every piece after the first; for x:foo:bar that
                        // is LoadPlug("foo", [foo, bar]).
                        if (arr.Length > 1)
                        {
                            string[] parms = new string[arr.Length - 1];
                            Array.Copy(arr, 1, parms, 0, arr.Length - 1);
                            c = UserPlug.LoadPlug(arr[1].ToLower(), parms);
                            return c;
                        }
                        break;
                    }
            }

            // An unknown name without a colon is loaded as a plug under its own lowercased name.
            c = UserPlug.LoadPlug(arr[0].ToLower());

            return c;
        }

        public static void LoadModule(Control col, string name)
        {
            // Nothing is added to the container when no control could be created.
            Control c = GetControlByName(name);
            if (c != null)
            {
                col.Controls.Add(c);
            }
        }
    }
}
