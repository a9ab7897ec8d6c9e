/*
 * Form for editing one disk folder: its name, type, sharing mode, password, limits and
 * description. InitializeSkin finds the form controls, wires the update button and fills the form
 * from CurrentDir through BindDir, which sends visitors other than the folder's owner back to the
 * disk home. OnLoad adds a client script that swaps the folder icon when the type changes. OnClick
 * checks ownership and the new name and applies the sharing choice. It renames the folder on disk
 * when the name changed, saves the record and redirects to the parent folder's listing.
 */
using System;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;

namespace Spaces.Controls
{
    public class UpdateDir : DiskSkinnedWebControl
    {
        private Literal Message;
        private Image dirIco;
        private TextBox txtFolderName;
        private DropDownList DropFolderType;
        private DropDownList dropSelectShare;
        private DropDownList dropLimits;
        private TextBox txtFolderPassword;
        private TextBox txtFolderDesc;
        private Button btnUpdateFolder;

        private string skinFilename = "UpdateDir.ascx";

        public UpdateDir()
        {
            if (this.SkinFilename == null)
            {
                this.SkinFilename = skinFilename;
            }
        }

        protected override void InitializeSkin(Control skin)
        {
            Message = skin.FindControl("Message") as Literal;
            dirIco = skin.FindControl("dirIco") as Image;
            txtFolderName = skin.FindControl("txtFolderName") as TextBox;
            DropFolderType = skin.FindControl("DropFolderType") as DropDownList;
            dropSelectShare = skin.FindControl("dropSelectShare") as DropDownList;
            dropLimits = skin.FindControl("dropLimits") as DropDownList;
            txtFolderPassword = skin.FindControl("txtFolderPassword") as TextBox;
            txtFolderDesc = skin.FindControl("txtFolderDesc") as TextBox;
            btnUpdateFolder = skin.FindControl("btnUpdateFolder") as Button;

            if (btnUpdateFolder != null)
            {
                // The click handler is attached while the skin is bound, so a postback from the
                // button reaches OnClick.
                btnUpdateFolder.Click += new EventHandler(OnClick);
            }
            BindDir();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The onchange script sets the icon image to "/images/icons/" plus the selected option
            // value plus ".jpg" under the skin path, which matches the URL BindDir builds from the
            // folder attribute.
            if (DropFolderType != null)
            {
                string strValue = string.Format("document.images['" + dirIco.ClientID + "'].src='{0}/images/icons/'+options[selectedIndex].value+'.jpg';",
                    Globals.GetSkinPath());
                DropFolderType.Attributes.Add("onchange", strValue);
            }
        }

        protected void BindDir()
        {
            string name = blogContext.Context.User.Identity.Name;
            // An anonymous visitor, or a signed-in user who does not own this folder, is
            // redirected to the owner's disk home before any field is filled.
            if (name == string.Empty || CurrentDir.Account != name)
            {
                //非法用户
                blogContext.Context.Response.Redirect(Globals.GetSiteUrls().DiskHome(CurrentDir.Account));
            }

            txtFolderName.Text = Utils.GetDirName(CurrentDir.Directory);

            try
            {
                // A stored password means the folder is shared by password. The password is
                // decrypted into its box and share option "0" is selected. Otherwise option "1" is
                // selected, along with the limits option whose value equals the folder's limit
                // string.
                if (CurrentDir.Password != string.Empty)
                {
                    txtFolderPassword.Text = Utils.DecryptDir(CurrentDir.Password);

                    // 选中第一个公开项
                    foreach (ListItem item in dropSelectShare.Items)
                    {
                        // Every item is deselected first so that exactly the matching item ends up
                        // selected.
                        item.Selected = false;
                        if (item.Value == "0")
                        {
                            item.Selected = true;
                        }
                    }
                }
                else
                {
                    // 选中第二个公开项
                    foreach (ListItem item in dropSelectShare.Items)
                    {
                        item.Selected = false;
                        if (item.Value == "1")
                        {
                            item.Selected = true;
                        }
                    }

                    foreach (ListItem item in dropLimits.Items)
                    {
                        item.Selected = false;

                        if (item.Value == CurrentDir.Limits)
                        {
                            item.Selected = true;
                        }
                    }
                }
            }
            catch
            {
            }
            // Any exception in the sharing block above is discarded, and the description and type
            // are still filled.
            txtFolderDesc.Text = CurrentDir.Description;

            foreach (ListItem item in DropFolderType.Items)
            {
                item.Selected = false;

                // Folder type options are matched on the attribute's integer value written as
                // text.
                if (item.Value == ((int)CurrentDir.Attribute).ToString())
                {
                    item.Selected = true;
                }
            }

            // 系统受保护的文件夹，修改部分属性
            if (CurrentDir.Directory == Config.GetConfig().DefaultMusic)
            {
                // For the configured default music folder, the name and type cannot be edited, but
                // the other fields stay editable.
                txtFolderName.Enabled = false;
                DropFolderType.Enabled = false;
            }

            dirIco.ImageUrl = string.Format("{0}/images/icons/{1}.jpg", Globals.GetSkinPath(), (int)CurrentDir.Attribute);
        }

        protected void OnClick(object sender, EventArgs e)
        {
            // Every ".." is removed from the trimmed name before validation; for example, "..a..b"
            // becomes "ab".
            string txt = txtFolderName.Text.Trim().Replace("..", "");
            // The ownership check is repeated on postback; a non-owner gets the message text and
            // an alert, and nothing changes.
            if (!IsAdministrator)
            {
                this.Message.Text = Globals.Text["UpdateDir_permission_Msg"];
                Message.Text += "<script>alert('" + Globals.Text["UpdateDir_permission_Msg"] + "')</script>";
                return;
            }

            if (!Utils.CheckFolder(txt))
            {
                this.Message.Text = Globals.Text["UpdateDir_Name_Wrong"];
                Message.Text += "<script>alert('" + Globals.Text["UpdateDir_Name_Wrong"] + "')</script>";
                return;
            }

            string oldDir = CurrentDir.Directory;
            string parentDir = Utils.GetUpDir(CurrentDir.Directory);
            // The new path is the parent path plus the new name. If GetUpDir returns "/a/" and the
            // name is "b", the result is "/a/b".
            string newDir = string.Format("{0}{1}", parentDir, txt);

            CurrentDir.Directory = newDir;
            CurrentDir.Description = txtFolderDesc.Text;
            CurrentDir.Updated = DateTime.Now;
            CurrentDir.Attribute = (DirAttribute)(int.Parse(DropFolderType.SelectedValue));
            // Option "0" sets the limits to "LRC" and needs a password, which is stored encrypted.
            // Any other option takes the limits from the drop-down and clears the password.
            if (this.dropSelectShare.SelectedValue == "0")
            {
                CurrentDir.Limits = "LRC";
                if (txtFolderPassword.Text.Trim() == string.Empty)
                {
                    string msg = "<script>alert('" + Globals.Text["UpdateDir_shar_Pass"] + "');</script>";
                    this.Page.RegisterClientScriptBlock("alertMsg", msg);
                    // Returning here leaves CurrentDir changed in memory, but UpdateDirectory is
                    // never called, so nothing is saved.
                    return;
                }

                CurrentDir.Password = Utils.EncryptDir(txtFolderPassword.Text.Trim());
            }
            else
            {
                CurrentDir.Limits = dropLimits.SelectedValue;
                CurrentDir.Password = string.Empty;
            }

            // The disk folder is moved only when the path actually changed.
            if (CurrentDir.Directory != oldDir)
            {
                try
                {
                    string oldPath = string.Format("{0}\\{1}\\{2}", Config.GetConfig().UploadFilesPath, Account, oldDir.Replace("/", "\\"));
                    string newPath = string.Format("{0}\\{1}\\{2}", Config.GetConfig().UploadFilesPath, Account, CurrentDir.Directory.Replace("/", "\\"));
                    DirectoryInfo d = new DirectoryInfo(Utils.Replace(oldPath, @"[\\/]+", "/"));
                    d.MoveTo(Utils.Replace(newPath, @"[\\/]+", "/"));
                }
                catch
                {
                    // If the move fails, the old path is restored so the saved record still names
                    // the folder that exists on disk.
                    CurrentDir.Directory = oldDir;
                }
            }

            Directorys.UpdateDirectory(CurrentDir);
            // After saving, the browser goes to the listing of the folder's parent.
            blogContext.Context.Response.Redirect(Globals.GetSiteUrls().UserDisk(Account, CurrentDir.ParentID));
        }
    }
}
