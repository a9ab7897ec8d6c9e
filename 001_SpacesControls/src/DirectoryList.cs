/*
 * Lists the subfolders of the current disk directory and lets a user with the 'C' limit create a
 * new one. InitializeSkin first handles a posted "addnewfoldername" form through NewAddDirectory,
 * so the folder just created appears in the list that is loaded next. It then binds the subfolders
 * to a repeater, whose ItemCreated handler fills each row's link, icon and edit/delete links.
 * CreateDirList builds the same rows as raw HTML into the FolderList literal, and GetParamList
 * gathers the posted "limit_" fields for a new folder's limits.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Spaces.Controls
{
    /// <summary>
    /// Inherited members such as Limits, CurrentDir, UserConfig, Account and IsAdministrator supply
    /// the permission flags and the directory being viewed.
    /// </summary>
    public class DirectoryList : DiskSkinnedWebControl
    {
        private Literal FolderList;
        private HtmlTable TabNewTable;
        private Repeater rptFolderList;
        string skinFilename = "DirectoryList.ascx";
        /// <summary>
        /// The default skin name is used only when SkinFilename is still null here, so a value set
        /// earlier, for example by the base constructor, is kept.
        /// </summary>
        public DirectoryList()
        {
            if (this.SkinFilename == null)
                this.SkinFilename = skinFilename;

        }
        protected override void InitializeSkin(Control skin)
        {
            this.FolderList = skin.FindControl("FolderList") as Literal;
            this.TabNewTable = skin.FindControl("TabNewTable") as HtmlTable;
            this.rptFolderList = skin.FindControl("rptFolderList") as Repeater;

            // The folder is created before the list query runs, so a successful post shows up in
            // the same response.
            if (blogContext.Context.Request.Form["addnewfoldername"] != null
             && blogContext.Context.Request.Form["addnewfoldername"] != string.Empty)
            {
                this.NewAddDirectory();
            }

            if (this.TabNewTable != null)
            {
                // The "new folder" table is hidden unless the user has the 'C' limit or is an
                // administrator.
                if (!Utils.VerifyLimit(Limits, 'C') && !this.IsAdministrator)
                    this.TabNewTable.Visible = false;
            }

            List<UserDirectory> list = Directorys.GetDirectorys(UserConfig.Account, CurrentDir.DirectoryID);

            // An empty folder list hides the whole control only when the user also lacks the 'C'
            // limit; with 'C', the control stays visible so the create form is still shown.
            if (list.Count < 1 && !Utils.VerifyLimit(Limits, 'C'))
            {
                this.Visible = false;
                return;
            }

            if (rptFolderList != null)
            {
                // The handler is attached before DataBind because ItemCreated fires during
                // binding, and DataItem is only set at that point.
                rptFolderList.ItemCreated += rptFolderList_OnItemCreated;
                rptFolderList.DataSource = list;
                rptFolderList.DataBind();
            }

        }

        /// <summary>
        /// Runs for each repeater item; header, footer and separator items are skipped by the type
        /// check.
        /// </summary>
        private void rptFolderList_OnItemCreated(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item
                || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                UserDirectory data = e.Item.DataItem as UserDirectory;

                if (data != null)
                {
                    HyperLink DirLink = e.Item.FindControl("DirLink") as HyperLink;
                    if (DirLink != null)
                    {
                        DirLink.Text = GetDirName(data.Directory);
                        DirLink.NavigateUrl = Globals.GetSiteUrls().UserDisk(data.Account, data.DirectoryID);
                    }

                    Image icon = e.Item.FindControl("DirIcon") as Image;
                    if (icon != null)
                        icon.ImageUrl = string.Format("{0}/images/icons/{1}.jpg", Globals.GetSkinPath(), (int)data.Attribute);

                    HyperLink editicon = e.Item.FindControl("UpdateDir") as HyperLink;
                    if (editicon != null)
                    {
                        // The edit and delete links are shown only to a user with the 'C' limit or
                        // an administrator; otherwise the controls are hidden.
                        if (Utils.VerifyLimit(Limits, 'C') || this.IsAdministrator)
                        {
                            editicon.ImageUrl = string.Format("{0}/images/icons/editicon.gif", Globals.GetSkinPath());
                            editicon.NavigateUrl = Globals.GetSiteUrls().SetFolder(data.Account, data.DirectoryID);
                        }
                        else
                            editicon.Visible = false;
                    }

                    HyperLink delicon = e.Item.FindControl("btnDelDir") as HyperLink;
                    if (delicon != null)
                    {
                        if (Utils.VerifyLimit(Limits, 'C') || this.IsAdministrator)
                        {
                            // The delete link gets a child Image control instead of ImageUrl, so
                            // the icon is rendered inside the anchor.
                            Image imgdelete = new Image();
                            imgdelete.ImageUrl = string.Format("{0}/images/icons/delicon.gif", Globals.GetSkinPath());
                            delicon.Controls.Add(imgdelete);
                            delicon.NavigateUrl = Globals.GetSiteUrls().DelFolder(data.Account, data.DirectoryID);
                        }
                        else
                            delicon.Visible = false;
                    }
                }
            }
        }
        /// <summary>
        /// Writes one table row per directory into the FolderList literal. Each row has a link to
        /// the folder plus small POST forms for the edit and delete actions that carry the folder
        /// name in a hidden field. FolderList must have been found in the skin first.
        /// </summary>
        public void CreateDirList(List<UserDirectory> list)
        {
            StringBuilder sb = new StringBuilder();

            string html = "";
            string dirname = "";
            string delLink, editLink, DirLink, delIcon, editIcon;



            sb.Append("<table cellSpacing=\"1\" cellPadding=\"1\" width=\"100%\" align=\"center\">");
            foreach (UserDirectory dir in list)
            {

                dirname = GetDirName(dir.Directory);

                delLink = Globals.GetSiteUrls().DelFolder(dir.Account, dir.DirectoryID);

                editLink = Globals.GetSiteUrls().SetFolder(dir.Account, dir.DirectoryID);

                DirLink = Globals.GetSiteUrls().UserDisk(dir.Account, dir.DirectoryID);

                // The delete form's image button calls the client function f_DelFolder, and
                // returning false from it cancels the submit.
                delIcon = "<form action=\"" + delLink + "\" method=\"post\">"
                + "<input type=\"image\" src=\"" + Globals.GetSkinPath() + "/images/delicon.gif\"  name=\"del\" value=\"删除\" class=\"btnicon\" onclick=\"return f_DelFolder();\">"
                + "<input type=\"hidden\" name=\"folderName\" value=\"" + dirname + "\" size=\"1\">\n"
                + "</form>";

                editIcon = "<form action=\"" + editLink + "\" method=\"post\">\n"
                + "&nbsp;<input type=\"image\" src=\"" + Globals.GetSkinPath() + "/images/editicon.gif\"value=\"设置\" class=\"btnicon\" > "
                + "<input type=\"hidden\" name=\"folderName\" value=\"" + dirname + "\" size=\"1\">"
                + "</form>";


                // Unlike the repeater path, this icon path is built from Globals.ApplicationPath,
                // not from the skin path.
                sb.Append("<tr>\n<td height=\"16\" wigth=>&nbsp;</td>\n<td><img src=\"" + string.Format("{0}/images/icons/{1}.jpg", Globals.ApplicationPath, (int)dir.Attribute) + "\">\n");
                sb.Append("<a href=\"" + DirLink + "\">" + dirname + "</a></td><td>&nbsp;</td><td align=\"left\">\n");
                sb.Append(editIcon);

                sb.Append("\n</td>\n<td>");
                sb.Append(delIcon);
                sb.Append("\n\n</td>\n</tr>\n");

            }
            sb.Append("</table>");
            FolderList.Text = sb.ToString();
        }

        //================================================================
        /// <summary>
        /// 新建文件夹
        /// </summary>

        protected void NewAddDirectory()
        {
            if (!Utils.VerifyLimit(Limits, 'C'))
                return;

            string folderName = blogContext.Context.Request.Form["addnewfoldername"];

            if (folderName != null && folderName.Trim() != string.Empty)
            {
                // An invalid name gets an alert script written straight into the response, and no
                // folder is created.
                if (!Utils.CheckFolder(folderName))
                {
                    blogContext.Context.Response.Write(string.Format("<script>alert('" + Globals.Text["DirectoryList_Folder"] + "')</script>"));
                    return; //非法文件夹
                }
                // Trimming happens after the validity check, so Utils.CheckFolder sees the
                // untrimmed name.
                folderName = folderName.Trim();
                UserDirectory dir = new UserDirectory();
                // The DirType form field must parse as an integer; int.Parse throws on anything
                // else.
                dir.Attribute = (DirAttribute)int.Parse(blogContext.Context.Request.Form["DirType"]);

                string pass = blogContext.Context.Request.Form["dirPassword"];
                if (pass.Trim() != string.Empty)
                {
                    // A non-blank password is stored through Utils.EncryptDir; a blank one is
                    // saved as an empty string.
                    dir.Password = Utils.EncryptDir(pass);
                }
                else
                    dir.Password = "";

                dir.Description = blogContext.Context.Request.Form["dirDesc"];
                dir.ParentID = CurrentDir.DirectoryID;
                // Joins the current directory path and the new name with a slash, and the "//" to
                // "/" replacement covers a current directory that ends in a slash: "/" plus "docs"
                // gives "/docs".
                dir.Directory = Utils.Replace(string.Format("{0}/{1}", CurrentDir.Directory, folderName), "//", "/");
                dir.Account = Account;

                // For example, posted fields limit_a="R" and limit_b="W" give "R,W" from
                // GetParamList, which becomes "RW" here.
                dir.Limits = GetParamList("limit_").Replace(",", "");

                // Backslashes are turned into forward slashes so the configured upload path, the
                // account and the directory join into one path.
                string dirpath = string.Format("{0}\\{1}\\{2}", Config.GetConfig().UploadFilesPath, Account, dir.Directory).Replace('\\', '/');
                // Returns silently when the resolved path falls outside the account's upload
                // folder, for example when ".." segments climb out of it.
                if (!IsUnderFolder(string.Format("{0}/{1}", Config.GetConfig().UploadFilesPath, Account), dirpath))
                    return;
                DirectoryInfo option = new DirectoryInfo(dirpath);
                // An existing folder on disk ends the method with no record written and no
                // message.
                if (option.Exists)
                    return;
                // The disk folder is created before the record is stored.
                option.Create();
                Directorys.CreateDirectory(dir);
            }

        }

        /// <summary>
        /// Both paths are made absolute, and the base gets exactly one trailing separator, so
        /// "/up/bob" does not match "/up/bobby". The base folder itself therefore does not count as
        /// under itself. The comparison ignores case.
        /// </summary>
        private static bool IsUnderFolder(string basePath, string path)
        {
            string root = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Walks the posted form fields in order and joins the values of those whose key starts
        /// with fix using commas, then drops the trailing comma. It returns an empty string when
        /// there is no HTTP context or nothing matches. The prefix match is case-sensitive.
        /// </summary>
        public string GetParamList(string fix)
        {
            HttpContext hc = blogContext.Context;
            if (hc == null)
                return string.Empty;
            NameValueCollection nvc = hc.Request.Form;

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < nvc.Count; ++i)
            {
                if (nvc.GetKey(i).StartsWith(fix))
                {
                    sb.AppendFormat("{0},", nvc[i]);
                }
            }
            if (sb.Length > 0)
                sb.Remove(sb.Length - 1, 1);

            return sb.ToString();
        }
    }
}
