/*
 * Lets the user create a download key for the current file, limited by a download count and a
 * number of valid days, and shows the download address built from that key. InitializeSkin looks
 * up the skin's controls and wires the button. BindKey then fills the 1–30 choices; if a key
 * already exists for this account and file, it hides the options and shows that key. The click
 * handler builds a FileKey record and derives its key from a DES-encrypted string. It stores the
 * record through FileKeys.AddFileKey and shows the same address panel.
 */
namespace Spaces.Controls {
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using System.ComponentModel.Design;
    using Spaces;

    /// <summary>
    /// FileKey 的摘要说明。
    /// </summary>
    public class FileKey : FileSkinnedWebControl {
        private Button btnFileKey;
        private HtmlTable tabAddress;
        private Literal Message;
        private TextBox txtAddress;
        private Literal FileName;
        private DropDownList DownCount;
        private DropDownList SaveDay;
        private HtmlTable tabOpt;
        private string skinFilename = "FileKey.ascx";

        public FileKey() {
            if (SkinFilename == null) {
                SkinFilename = skinFilename;
            }
        }

        /// <summary>
        /// 初始化皮肤
        /// </summary>
        /// <param name="skin"></param>
        protected override void InitializeSkin(Control skin) {
            // FindControl with "as" yields null for absent controls; only the button is
            // null-checked, and BindKey uses the other controls directly, so the skin must contain
            // them.
            btnFileKey = skin.FindControl("btnFileKey") as Button;
            tabAddress = skin.FindControl("tabAddress") as HtmlTable;
            Message = skin.FindControl("Message") as Literal;
            txtAddress = skin.FindControl("txtAddress") as TextBox;
            FileName = skin.FindControl("FileName") as Literal;
            DownCount = skin.FindControl("DownCount") as DropDownList;
            SaveDay = skin.FindControl("SaveDay") as DropDownList;
            tabOpt = skin.FindControl("tabOpt") as HtmlTable;

            if (btnFileKey != null) {
                btnFileKey.Click += new EventHandler(btnFileKey_Click);
            }
            this.BindKey();
        }

        /// <summary>
        /// 结果显示
        /// </summary>
        private void BindKey() {
            // The address table stays hidden unless an existing key is found below.
            this.tabAddress.Visible = false;
            // Adds the values 1 to 30 to both lists; the labels carry a unit suffix, and the
            // values are the plain numbers the click handler parses.
            for (int i = 1; i < 31; i++) {
                DownCount.Items.Add(new ListItem(i + "次", i.ToString()));
                SaveDay.Items.Add(new ListItem(i + "天", i.ToString()));
            }
            DownCount.SelectedIndex = 0;
            SaveDay.SelectedIndex = 0;
            string root = this.CurrentFile.Directory;
            // The name is HTML-encoded for display; the click handler decodes it back before using
            // it.
            FileName.Text = HttpUtility.HtmlEncode(this.CurrentFile.Name);
            int fileID = this.blogContext.FileID;
            // get file key
            string key = FileKeys.FileKeyExists(Account, fileID);
            // FileKeyExists returns an empty string when no key exists; any other value is reused
            // instead of offering to create a new key.
            if (key != string.Empty) { // exist
                tabOpt.Visible = false;
                Message.Text = Globals.Text["FileList_Keycode"] + "<br>"
                    + Globals.Text["FileList_Remember"] + "<font color=red>" + key + "</font>";
                // The address format here must match the one built in btnFileKey_Click.
                txtAddress.Text = string.Format("http://{0}{1}/Download.aspx?key={2}", SpacesContext.Current.Domain, Globals.ApplicationPath, key);
                tabAddress.Visible = true;
            }
        }

        /// <summary>
        /// 生成并保存KEY
        /// </summary>
        private void btnFileKey_Click(object sender, EventArgs e) {
            int fileID = SpacesContext.Current.FileID;
            // Both values come from list items 1–30, so int.Parse receives plain numbers.
            int downCount = int.Parse(DownCount.SelectedValue);
            int saveDay = int.Parse(SaveDay.SelectedValue);
            string fileName = HttpUtility.HtmlDecode(FileName.Text);
            // Appending the current time makes repeated clicks for the same file encrypt different
            // strings.
            string kstr = fileName + ":" + System.DateTime.Now.ToString();
            Spaces.FileKey fkey = new Spaces.FileKey() {
                Account = SpacesContext.Current.Account,
                FileID = fileID,
                DownCount = downCount,
                EndTime = System.DateTime.Now.AddDays(saveDay)
            };
            // the last block: it depends on the whole string (the first one only on the name's first 8 bytes)
            string encrypted = Des.Encrypt(kstr, "fileKeys");
            // Only the last 16 characters of the encrypted text become the key.
            fkey.Key = encrypted.Substring(encrypted.Length - 16);
            // 加入供载队列
            FileKeys.AddFileKey(fkey);
            // 显示
            tabOpt.Visible = false;
            Message.Text = Globals.Text["FileList_Success"] + "<br>"
                + Globals.Text["FileList_Remember"] + "<font color=red>" + fkey.Key + "</font>";
            txtAddress.Text = string.Format("http://{0}{1}/Download.aspx?key={2}", SpacesContext.Current.Domain, Globals.ApplicationPath, fkey.Key);
            // This shows the same panel BindKey shows for an existing key, now filled with the new
            // key.
            tabAddress.Visible = true;
        }
    }
}
