/*
 * Renders and handles one folder of a user's online disk as a skinned web control. The constructor
 * picks the account and folder from blogContext, checks the folder password against a per-account
 * cookie, and sets the Limits letter string that the rest of the class consults. InitializeSkin
 * then finds the skin's controls, fills in the quota display, shows or hides the tool tabs, and
 * binds the folder and file repeaters. The click and command handlers create files and folders,
 * take uploads and delete entries. They change both the upload directory on disk and the records
 * kept through Files and Directorys, then redirect or rebind.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Spaces.Controls;
using Wellalix.Upload;
using Wellalix.WebUI;

namespace Spaces.Controls
{
	/// <summary>
	/// Skinned control that shows one disk folder, loads its layout from skinFilename unless
	/// SkinFilename is already set, and keeps the per-request state shared by all handlers in the
	/// public fields below.
	/// </summary>
	public class UserSpace : SkinnedWebControl
	{
		/// <summary>
		/// Disk view for the folder being shown. CurrentFolder, Folders and Files are read by
		/// binding and by every handler when it builds paths and redirect targets.
		/// </summary>
		public UserDisk CurrentDisk;
		public UserConfig UserConfig;
		public bool IsAdministrator = false;
		/// <summary>
		/// Cookie named after the account. Its values are keyed by directory ID, and each holds a
		/// URL-encoded folder password.
		/// </summary>
		public HttpCookie limitsCookie;
		/// <summary>
		/// Permission letters for this request, each tested through Utils.VerifyLimit: 'L' lists
		/// contents, 'C' allows create, upload, settings and delete, and 'R' allows download links.
		/// </summary>
		public string Limits;

		/// <summary>
		/// Set by BindSpaceStatus once usage passes 100 percent. InitLimits, SetOperate and
		/// btnUpload_Click read it, so it has to be computed before they run.
		/// </summary>
		public bool IsFull = false;

		private Repeater FileList;
		private Repeater FolderList;
		private Button btnUpload;
		private DropDownList upFileVisit;
		private TextBox txtUpFilePrice;
		private DropDownList dropPriceType;
		private TextBox txtUpFileDesc;
		private HyperLink linkDiskHome;
		private HyperLink linkGoToUp;
		private Literal MsgJs;
		private TextBox txtFolderName;
		private DropDownList dropSelectShare;
		private DropDownList dropLimits;
		private TextBox txtFolderPassword;
		private TextBox txtFolderDesc;
		private Button btnNewFolder;
		private DropDownList dropFileType;
		private TextBox txtFileExt;
		private TextBox txtNewFileName;
		private DropDownList dropNewFileVisit;
		private TextBox txtNewFilePrice;
		private DropDownList dropNewFilePriceType;
		private Button btnNewFile;
		private HtmlGenericControl tabNewFolder;
		private HtmlGenericControl tabNewFile;
		private HtmlGenericControl tabUpload;
		private Literal spaceStatus;
		private HtmlGenericControl tabSpaceStatus;
		private Literal spacePercentage;
		private Literal litCurrentDir;
		private TextBox txtTags;
		/// <summary>
		/// Default skin file, used only when no SkinFilename was assigned before construction.
		/// </summary>
		private string skinFilename = "UserSpace.ascx";

		/// <summary>
		/// All access decisions are made here, before any skin control exists, so UserConfig,
		/// CurrentDisk, IsAdministrator and Limits are ready when InitializeSkin runs.
		/// </summary>
		public UserSpace()
		{
			if (this.SkinFilename == null)
			{
				this.SkinFilename = skinFilename;
			}

			// UserConfig comes from the request's blogContext, so the control always shows the
			// disk of the account in the current URL context, not the visitor's own disk.
			this.UserConfig = blogContext.UserConfig;
			// RootDirID -1 marks an account whose directory tree has not been created. The tree is
			// built, the cached config entry is dropped, and the config is read again so that
			// RootDirID holds the new root.
			if (this.UserConfig.RootDirID == -1)
			{
				Directorys.InitUserDirectorys(this.UserConfig.Account);
				IFCache.Remove(IFCache.KeyWords.UserConfigKey(this.UserConfig.Account));
				this.UserConfig = Users.GetUserConfig(this.UserConfig.Account);
			}

			// A DirectoryID below 1 in the context, for example 0 or -1, means no folder was
			// requested, so the account's root folder is opened instead.
			if (blogContext.DirectoryID < 1)
			{
				CurrentDisk = Files.GetUserDisk(this.UserConfig.RootDirID);
			}
			else
			{
				CurrentDisk = Files.GetUserDisk(blogContext.DirectoryID);
			}

			UserDirectory cdir = CurrentDisk.CurrentFolder;

			// The cookie name is the fixed prefix plus the account. A visitor with a cookie for
			// account "bob" keeps it under the prefix followed by "bob".
			limitsCookie = blogContext.Context.Request.Cookies["dorsania_" + this.UserConfig.Account];

			// The visitor counts as administrator only when the signed-in name equals the account
			// that owns this space. Anonymous visitors are never administrators unless the context
			// account matches their identity name.
			IsAdministrator = blogContext.Context.User.Identity.Name == blogContext.Account;

			// Non-owners of a password-protected folder are sent to the GoDirectory URL when they
			// have no cookie at all. They are also sent there when the cookie's value for this
			// directory ID, once URL-decoded, differs from the stored password.
			if (cdir.Password != string.Empty && !IsAdministrator)
			{
				if (!IsAdministrator && limitsCookie == null)
				{
					blogContext.Context.Response.Redirect(Globals.GetSiteUrls().GoDirectory(this.UserConfig.Account, cdir.DirectoryID));
				}
				// When the cookie exists, only the entry for this folder's ID is compared. A
				// cookie holding passwords for other folders still leads to the redirect.
				if (limitsCookie != null)
				{
					if (blogContext.Context.Server.UrlDecode(limitsCookie.Values[cdir.DirectoryID.ToString()]) != cdir.Password && !IsAdministrator)
					{
						blogContext.Context.Response.Redirect(Globals.GetSiteUrls().GoDirectory(this.UserConfig.Account, cdir.DirectoryID));
					}
				}
			}

			// A non-owner whose cookie value matches the folder password gets the folder's own
			// Limits. Any other non-owner, including a visitor with no cookie, falls back to the
			// account's GuestLimits.
			if (!IsAdministrator)
			{
				if (limitsCookie == null || blogContext.Context.Server.UrlDecode(limitsCookie.Values[cdir.DirectoryID.ToString()]) != cdir.Password)
				{
					Limits = this.UserConfig.GuestLimits;
				}
				else
				{
					Limits = cdir.Limits;
				}
			}
			else
			{
				// The owner gets a fixed letter set that contains 'L', 'C' and 'R', so every check
				// in this class passes for the owner.
				Limits = "LCERWD";
			}
		}

		/// <summary>
		/// Runs when the skin is loaded. It wires the controls found in the skin, then binds the
		/// lists unless listing is not allowed.
		/// </summary>
		protected override void InitializeSkin(Control skin)
		{
			// When the disk feature is switched off in site config, a localized message is written
			// and the response is ended before any control is bound.
			if (!Config.GetConfig().EnableDisk)
			{
				blogContext.Context.Response.Write(Globals.Text["Disk_UDrive"]);
				blogContext.Context.Response.End();
			}

			// MsgJs is looked up first because BindSpaceStatus, called next, checks it when
			// building the disk-full notice.
			MsgJs = skin.FindControl("MsgJs") as Literal;

			//控制文件设置工具
			InitSpaceStatus(skin);
			// InitSpaceStatus must stay before InitLimits, because it calls BindSpaceStatus, which
			// sets IsFull, and InitLimits hides the new-file and upload tabs based on that flag.
			InitLimits(skin);
			InitUpLoadSkin(skin);
			InitNewFolderSkin(skin);
			InitNewFileSkin(skin);

			//链接
			linkDiskHome = skin.FindControl("linkDiskHome") as HyperLink;
			linkGoToUp = skin.FindControl("linkGoToUp") as HyperLink;
			// The home and parent links get URLs only when a subfolder is shown. At the root they
			// keep whatever the skin defines.
			if (this.UserConfig.RootDirID != blogContext.DirectoryID)
			{
				if (linkDiskHome != null)
				{
					linkDiskHome.NavigateUrl = Globals.GetSiteUrls().DiskHome(this.UserConfig.Account);
				}
				if (linkGoToUp != null)
				{
					linkGoToUp.NavigateUrl = Globals.GetSiteUrls().UserDisk(this.UserConfig.Account, CurrentDisk.CurrentFolder.ParentID);
				}
			}

			this.FileList = skin.FindControl("FileList") as Repeater;
			this.FolderList = skin.FindControl("FolderList") as Repeater;
			//列出文件列表
			if (!Utils.VerifyLimit(Limits,'L'))
			{
				// Without 'L' both repeaters are hidden, and the method returns before BindList,
				// so no item handlers are attached.
				this.FileList.Visible = false;
				this.FolderList.Visible = false;
				return;
			}

			UserDirectory cdir = CurrentDisk.CurrentFolder;
			if (!IsAdministrator)
			{
				// Non-owners get the main area at full width and the supplemental panel hidden.
				HtmlControl MainFocus = skin.FindControl("MainFocus") as HtmlControl;
				if (MainFocus != null)
				{
					MainFocus.Attributes.Add("style", "width:100%");
				}
				HtmlControl SupplementalE = skin.FindControl("SupplementalE") as HtmlControl;
				if (SupplementalE != null)
				{
					SupplementalE.Visible = false;
				}
			}

			BindList();
		}

		/// <summary>
		/// Finds the status literals and the bar element in the skin, then fills them. Any of them
		/// may be missing from the skin, and BindSpaceStatus skips the missing ones.
		/// </summary>
		private void InitSpaceStatus(Control skin)
		{
			this.spaceStatus = skin.FindControl("spaceStatus") as Literal;
			this.tabSpaceStatus = skin.FindControl("tabSpaceStatus") as HtmlGenericControl;
			this.spacePercentage = skin.FindControl("spacePercentage") as Literal;

			this.litCurrentDir = (skin.FindControl("litCurrentDir") as Literal);

			BindSpaceStatus();
		}

		/// <summary>
		/// Shows the current directory and the used-space text, sets the bar width, and raises
		/// IsFull with a notice once the account is over quota. DeleteFileCommand calls it again so
		/// the figures stay current after a delete.
		/// </summary>
		private void BindSpaceStatus()
		{
			if (this.litCurrentDir != null)
			{
				this.litCurrentDir.Text = string.Format(Globals.Text["UserSpace_CurrentDirectory"], CurrentDisk.CurrentFolder.Directory);
			}

			// The usage figure comes from Cacher, so it stays the cached value until
			// Cacher.ClearSpaceSize is called after an upload or delete.
			long spaceKBSize = Cacher.GetUserSpaceSize(this.UserConfig.Account);
			// The percentage is the usage divided twice by 1024 on longs, so any remainder is
			// dropped before the float cast, then divided by TotalSize and multiplied by 100.
			// Example: 3,145,728 gives 3, and with a TotalSize of 10 the result is 30.
			float fspaceMbSize = (float)((float)(spaceKBSize / 1024 / 1024) / (float)this.UserConfig.TotalSize) * 100;
			// Rounded to two decimals with a percent sign appended, for example "30%". The same
			// string sets the bar's width attribute and the percentage text.
			string spaceMbSize = System.Math.Round((float)fspaceMbSize, 2) + "%";

			if (this.spaceStatus != null) this.spaceStatus.Text = string.Format(Globals.Text["UserDisk_DiskStatus"], this.UserConfig.TotalSize, Utils.FormatSpaceSize(spaceKBSize));

			if (this.tabSpaceStatus != null)
			{
				tabSpaceStatus.Attributes.Add("width", spaceMbSize);
			}

			if (this.spacePercentage != null)
			{
				this.spacePercentage.Text = spaceMbSize;
			}

			// Only usage strictly above 100 percent counts as full, so exactly 100 still allows
			// creating and uploading.
			if (fspaceMbSize > 100)
			{
				IsFull = true;
				// With a MsgJs literal in the skin, a dialog script is assembled and handed to
				// Msg. Otherwise only the localized disk-full text is passed.
				if (this.MsgJs != null)
				{
					System.Text.StringBuilder message = new StringBuilder();
					message.Append(" <script>\n");
					message.Append("var sDialog = new dialog();\n");
					message.Append("sDialog.init();");
					message.AppendFormat("sDialog.event('{0}','');", Globals.Text["Spaces_DiskFull"]);
					message.Append("sDialog.button('dialogOk','void 0');");
					message.Append("</script>");
					this.Msg(message.ToString());
				}
				else
					this.Msg(Globals.Text["Spaces_DiskFull"]);
			}
		}

		/// <summary>
		/// Hides the tool tabs the visitor may not use: new file and upload need 'C', new folder
		/// needs the owner, and a full disk hides new file and upload even for the owner.
		/// </summary>
		private void InitLimits(Control skin)
		{
			this.tabNewFolder = skin.FindControl("tabNewFolder") as HtmlGenericControl;
			this.tabNewFile = skin.FindControl("tabNewFile") as HtmlGenericControl;
			this.tabUpload = skin.FindControl("tabUpload") as HtmlGenericControl;

			if (!Utils.VerifyLimit(Limits, 'C'))
			{
				if (tabNewFile != null) tabNewFile.Visible = false;
				if (tabUpload != null) tabUpload.Visible = false;
			}

			if (!IsAdministrator)
			{
				if (tabNewFolder != null) tabNewFolder.Visible = false;
			}
			if (IsFull)
			{
				if (tabNewFile != null) tabNewFile.Visible = false;
				if (tabUpload != null) tabUpload.Visible = false;
			}
		}
		/// <summary>
		/// Finds the new-file form controls and attaches the click handler. The controls are used
		/// only when btnNewFile_Click runs.
		/// </summary>
		private void InitNewFileSkin(Control skin)
		{
			dropFileType = skin.FindControl("dropFileType") as DropDownList;
			txtFileExt = skin.FindControl("txtFileExt") as TextBox;
			txtNewFileName = skin.FindControl("txtNewFileName") as TextBox;
			dropNewFileVisit = skin.FindControl("dropNewFileVisit") as DropDownList;
			txtNewFilePrice = skin.FindControl("txtNewFilePrice") as TextBox;
			dropNewFilePriceType = skin.FindControl("dropNewFilePriceType") as DropDownList;
			btnNewFile = skin.FindControl("btnNewFile") as Button;
			if (btnNewFile != null)
			{
				btnNewFile.Click += new EventHandler(btnNewFile_Click);
			}
		}

		/// <summary>
		/// Strips one leading dot and upper-cases the rest, so ".txt" becomes "TXT" and "txt" also
		/// becomes "TXT".
		/// </summary>
		string GetFileType(string ext)
		{
			if (ext.StartsWith("."))
				return ext.Substring(1, ext.Length - 1).ToUpper();
			return ext.ToUpper();
		}

		/// <summary>
		/// Creates an empty file from a template in the current folder, writes it to disk, and
		/// records it through Files.CreateFile. It redirects to the folder on success and on
		/// rejected names, but it returns without a redirect when the file already exists.
		/// </summary>
		void btnNewFile_Click(object sender, EventArgs e)
		{
			if (!Utils.VerifyLimit(Limits, 'C'))
			{
				return;
			}

			string filename = txtNewFileName.Text.Trim();
			// Names that are blank or rejected by Utils.CheckFolder cause a redirect back to the
			// folder without creating anything.
			if (filename.Trim() == string.Empty || !Utils.CheckFolder(filename))
			{
				blogContext.Context.Response.Redirect(Globals.GetSiteUrls().UserDisk(this.UserConfig.Account, CurrentDisk.CurrentFolder.DirectoryID));
				return;
			}

			// A selected value of "0" means the extension is typed by hand in txtFileExt. Any
			// other value is used as the extension itself and is appended directly to the name.
			string fileExt = dropFileType.SelectedValue.ToString();
			if (fileExt == "0")
				fileExt = txtFileExt.Text.Trim();
			filename = filename + fileExt;
			// The check runs on the combined name, so an invalid character in the typed extension
			// also rejects the file.
			if (filename.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
			{
				blogContext.Context.Response.Redirect(Globals.GetSiteUrls().UserDisk(this.UserConfig.Account, CurrentDisk.CurrentFolder.DirectoryID));
				return;
			}

			int fileVisit = 0;
			// A price is read only when visibility "1" is chosen. Text that does not parse leaves
			// the price at 0, because the exception is swallowed.
			if (dropNewFileVisit.SelectedValue == "1")
			{
				try
				{
					fileVisit = int.Parse(txtNewFilePrice.Text.Trim());
				}
				catch { }
				dropNewFilePriceType.Visible = false;
			}

			UserFile file = new UserFile();
			file.DirectoryID = CurrentDisk.CurrentFolder.DirectoryID;
			file.Created = file.Updated = DateTime.Now;
			file.FileSize = 0;
			file.Hits = 0;
			file.Name = file.SourceName = filename;
			file.Price = fileVisit;
			file.Attribute = FileAttribute.Common;
			file.Description = "";

			string filecontent = FileTemplate.CreateText(fileExt);
			// The physical path is the upload root, the account, the folder path with forward
			// slashes turned into backslashes, and the file name. The next line passes it through
			// Utils.Replace with a pattern that matches runs of either slash character.
			string SavePath = string.Format(@"{0}\{1}\{2}\{3}", Config.GetConfig().UploadFilesPath, this.UserConfig.Account, CurrentDisk.CurrentFolder.Directory.Replace(@"/", @"\"), filename);
			SavePath = Utils.Replace(SavePath, @"[\\/]+", "/");
			// An existing file with the same name is never overwritten. The handler just returns,
			// and no database record is added.
			if (System.IO.File.Exists(SavePath))
			{
				return;
			}

			// The template text is written with code page 936. FileSize is read from the
			// underlying stream after Flush, so it counts the encoded bytes rather than
			// characters.
			Encoding encode = Encoding.GetEncoding(936);
			using (StreamWriter sw = new StreamWriter(SavePath, false, encode))
			{
				sw.Write(filecontent);
				sw.Flush();
				file.FileSize = sw.BaseStream.Length;
			}

			int key = Files.CreateFile(file);
			file.FileID = key;
			blogContext.Context.Response.Redirect(Globals.GetSiteUrls().UserDisk(this.UserConfig.Account, CurrentDisk.CurrentFolder.DirectoryID));
		}

		/// <summary>
		/// Only the owner gets the upload form wired, so for other visitors btnUpload and the other
		/// upload fields stay null.
		/// </summary>
		private void InitUpLoadSkin(Control skin)
		{
			if (!IsAdministrator) return;
			btnUpload = skin.FindControl("btnUpload") as Button;
			upFileVisit = skin.FindControl("upFileVisit") as DropDownList;
			txtUpFilePrice = skin.FindControl("txtUpFilePrice") as TextBox;
			dropPriceType = skin.FindControl("dropPriceType") as DropDownList;
			txtUpFileDesc = skin.FindControl("txtUpFileDesc") as TextBox;
			txtTags = skin.FindControl("txtTags") as TextBox;
			if (btnUpload != null)
			{
				UploadHelper uh = new UploadHelper();
				// The byte limit for the upload is the remaining quota, TotalSize * 1024 * 1025
				// minus current usage, capped by the site's MaxDiskFileLength. Example: TotalSize
				// 100 with 4,960,000 used leaves 100,000,000, and a site limit of 50,000,000 then
				// wins.
				long maxActualLength = Cacher.GetUserSpaceSize(this.UserConfig.Account);
				maxActualLength = this.UserConfig.TotalSize * 1024 * 1025 - maxActualLength;
				long uplen = Globals.GetSiteSettings().MaxDiskFileLength;
				if (uplen > maxActualLength)
				{
					uplen = maxActualLength;
				}

				uh.RegisterProgressBar(btnUpload, false, uplen, Globals.GetSiteSettings().AllowExts);
				btnUpload.Click += new EventHandler(btnUpload_Click);
			}

			// The visibility list is rebuilt on every load with "0" for free and "1" for priced.
			// btnUpload_Click reads a price only when "1" is selected.
			upFileVisit.Items.Clear();
			if (dropPriceType != null) dropPriceType.Visible = false;
			ListItem fi = new ListItem();
			fi.Value = "0";
			fi.Text = Globals.Text["UserDisk_Share_Item1"];
			upFileVisit.Items.Add(fi);
			ListItem fi2 = new ListItem();
			fi2.Value = "1";
			fi2.Text = Globals.Text["UserDisk_Share_Item2"];
			upFileVisit.Items.Add(fi2);
		}

		/// <summary>
		/// Finds the new-folder form controls, attaches the click handler, and refills the share
		/// and limit lists.
		/// </summary>
		private void InitNewFolderSkin(Control skin)
		{
			txtFolderName = skin.FindControl("txtFolderName") as TextBox;
			dropSelectShare = skin.FindControl("dropSelectShare") as DropDownList;
			dropLimits = skin.FindControl("dropLimits") as DropDownList;
			txtFolderPassword = skin.FindControl("txtFolderPassword") as TextBox;
			txtFolderDesc = skin.FindControl("txtFolderDesc") as TextBox;
			btnNewFolder = skin.FindControl("btnNewFolder") as Button;
			if (btnNewFolder != null)
			{
				btnNewFolder.Click += new EventHandler(btnNewFolder_Click);
			}

			// The share list holds "0" and "1". In btnNewFolder_Click, "0" produces a
			// password-protected folder and "1" produces a folder using the chosen limits.
			dropSelectShare.Items.Clear();
			ListItem fi = new ListItem();
			fi.Value = "0";
			fi.Text = Globals.Text["UserDisk_ShareOpen"];
			dropSelectShare.Items.Add(fi);

			ListItem fi3 = new ListItem();
			fi3.Value = "1";
			fi3.Text = Globals.Text["UserDisk_ShareClose"];
			dropSelectShare.Items.Add(fi3);

			// Each limit value is a letter string stored as the folder's Limits: "L" lists only,
			// "LR" also reads, and "LRC" also creates.
			dropLimits.Items.Clear();

			ListItem fi4 = new ListItem();
			fi4.Value = "L";
			fi4.Text = Globals.Text["UserDisk_Limits_1"];
			dropLimits.Items.Add(fi4);

			ListItem fi5 = new ListItem();
			fi5.Value = "LR";
			fi5.Text = Globals.Text["UserDisk_Limits_2"];
			dropLimits.Items.Add(fi5);

			ListItem fi6 = new ListItem();
			fi6.Value = "LRC";
			fi6.Text = Globals.Text["UserDisk_Limits_3"];
			dropLimits.Items.Add(fi6);

		}

		/// <summary>
		/// Owner-only handler that creates a subfolder both on disk and as a UserDirectory record,
		/// then redirects back to the current folder.
		/// </summary>
		private void btnNewFolder_Click(object sender, EventArgs e)
		{
			if (!IsAdministrator) return;
			// Every ".." is removed before use, so "a..b" becomes "ab" and ".." alone becomes
			// empty and is rejected below.
			string foldername = txtFolderName.Text.Trim().Replace("..", "");
			if (foldername.Trim() == string.Empty)
			{
				blogContext.Context.Response.Redirect(Globals.GetSiteUrls().UserDisk(this.UserConfig.Account, CurrentDisk.CurrentFolder.DirectoryID));
				return;
			}

			UserDirectory dir = new UserDirectory();

			string parentFolder = CurrentDisk.CurrentFolder.Directory;
			// The logical path is the parent path plus "/" plus the name, with "//" collapsed
			// through Utils.Replace. This covers the root, whose path would otherwise produce a
			// double slash.
			dir.Directory = Utils.Replace(string.Format("{0}/{1}", parentFolder, foldername), "//", "/");
			dir.ParentID = CurrentDisk.CurrentFolder.DirectoryID;
			dir.Account = this.UserConfig.Account;
			dir.Created = dir.Updated = DateTime.Now;
			dir.Description = txtFolderDesc.Text;

			dir.Password = string.Empty;
			string script;
			// Choice "0" forces the Encrypt attribute and "LRC" limits and requires a password. A
			// blank password shows an alert and returns without creating anything. The password is
			// stored through Utils.EncryptDir.
			if (dropSelectShare.SelectedValue == "0")
			{
				dir.Attribute = DirAttribute.Encrypt;
				dir.Limits = "LRC";
				if (txtFolderPassword.Text.Trim() == string.Empty)
				{
					script = "<script>alert('" + Globals.Text["UserDisk_ShareCloseMsg"] + "');</script>";
					Page.ClientScript.RegisterClientScriptBlock(GetType(), "alertMsg", script);
					return;
				}
				dir.Password = Utils.EncryptDir(txtFolderPassword.Text.Trim());
			}
			else
			{
				dir.Limits = dropLimits.SelectedValue;
				dir.Password = "";
			}

			// The physical path is the upload root, the account and the logical path, with all
			// backslashes turned into forward slashes.
			string TrueDirectoryPath = System.IO.Path.Combine(Config.GetConfig().UploadFilesPath, this.UserConfig.Account);
			TrueDirectoryPath = (TrueDirectoryPath + "\\" + dir.Directory.Replace("/", "\\")).Replace('\\', '/');

			// On a name clash the counter is appended to the already-extended name, so "docs"
			// becomes "docs1", then "docs12", then "docs123". The logical path and the physical
			// path are rebuilt each time.
			int i = 0;
			while (System.IO.Directory.Exists(TrueDirectoryPath))
			{
				i++;
				foldername = foldername + i.ToString();
				dir.Directory = Utils.Replace(string.Format("{0}/{1}", parentFolder, foldername), "//", "/");
				TrueDirectoryPath = System.IO.Path.Combine(Config.GetConfig().UploadFilesPath, this.UserConfig.Account);
				TrueDirectoryPath = (TrueDirectoryPath + "\\" + dir.Directory.Replace("/", "\\")).Replace('\\', '/');
			}
			// The disk directory is created before the database record, so the stored Directory
			// always matches the name chosen after any clash.
			System.IO.Directory.CreateDirectory(TrueDirectoryPath);

			Directorys.CreateDirectory(dir);
			blogContext.Context.Response.Redirect(Globals.GetSiteUrls().UserDisk(this.UserConfig.Account, CurrentDisk.CurrentFolder.DirectoryID));
		}

		/// <summary>
		/// Attaches Files_ItemCreated to both repeaters before DataBind so the handler runs for
		/// every item. Folders come from CurrentDisk.Folders and files from CurrentDisk.Files.
		/// </summary>
		private void BindList()
		{
			if (this.FolderList != null)
			{
				this.FolderList.ItemCreated += new RepeaterItemEventHandler(Files_ItemCreated);
				this.FolderList.DataSource = this.CurrentDisk.Folders;
				this.FolderList.DataBind();
			}
			if (this.FileList != null)
			{
				this.FileList.ItemCreated += new RepeaterItemEventHandler(Files_ItemCreated);
				this.FileList.DataSource = this.CurrentDisk.Files;
				this.FileList.DataBind();
			}
		}

		/// <summary>
		/// True only when the visitor is signed in as the account whose disk is shown. It decides
		/// whether delete icons are drawn.
		/// </summary>
		private bool chkUser()
		{
			if (!blogContext.Context.User.Identity.IsAuthenticated)
			{
				return false;
			}
			if (this.UserConfig.Account != blogContext.Context.User.Identity.Name)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Shared item handler for both repeaters. The type of DataItem, UserDirectory or UserFile,
		/// picks which branch fills the item's controls.
		/// </summary>
		private void Files_ItemCreated(object sender, RepeaterItemEventArgs e)
		{
			if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				HyperLink Name = e.Item.FindControl("Name") as HyperLink;
				Literal FileSize = e.Item.FindControl("FileSize") as Literal;
				Image fileIcon = e.Item.FindControl("fileIcon") as Image;
				Literal Type = e.Item.FindControl("Type") as Literal;
				Literal Created = e.Item.FindControl("Created") as Literal;
				HyperLink Settings = e.Item.FindControl("Settings") as HyperLink;
				LinkButton Delete = e.Item.FindControl("Delete") as LinkButton;
				PlaceHolder pnlOpt = e.Item.FindControl("pnlOpt") as PlaceHolder;
				HyperLink FileKey = e.Item.FindControl("FileKey") as HyperLink;
				UserDirectory ufolder = e.Item.DataItem as UserDirectory;
				if (ufolder != null)
				{
					// The folder icon file is named by the numeric value of the folder's
					// attribute, for example "1.gif".
					fileIcon.ImageUrl = string.Format("{0}/images/icons/{1}.gif", Globals.GetSkinPath(), (int)ufolder.Attribute);

					Name.Text = Utils.GetDirName(ufolder.Directory);
					Name.ToolTip = ufolder.Description;
					Name.NavigateUrl = Globals.GetSiteUrls().UserDisk(this.UserConfig.Account, ufolder.DirectoryID);
					Name.ToolTip = ufolder.Description;
					Created.Text = Formatter.FormatDate(ufolder.Created);
					Type.Text = "Folder";

					Delete.Controls.Clear();
					if (chkUser())
					{
						Image deli = new Image();
						deli.ImageUrl = string.Format("{0}/images/icons/icon_del.gif", Globals.GetSkinPath());
						// The folder matching Config's DefaultMusic path never gets a delete icon,
						// and its whole item is hidden just below.
						if (ufolder.Directory != Config.GetConfig().DefaultMusic)
							Delete.Controls.Add(deli);
					}
					if (ufolder.Directory == Config.GetConfig().DefaultMusic)
					{
						e.Item.Visible = false;
						return;
					}

					// With 'C' the delete button carries the folder ID as its argument and raises
					// DeleteFolderCommand. Without 'C' both delete and settings are hidden.
					if (Utils.VerifyLimit(Limits,'C'))
					{
						Delete.CommandName = "delete";
						Delete.CommandArgument = ufolder.DirectoryID.ToString();
						
						Delete.Command += new CommandEventHandler(DeleteFolderCommand);
					}
					else
					{
						Delete.Visible = false;
					}
					if (Utils.VerifyLimit(Limits,'C'))
					{
						Settings.ImageUrl = string.Format("{0}/images/icons/icon_edit.gif", Globals.GetSkinPath());
						Settings.NavigateUrl = Globals.GetSiteUrls().SetFolder(this.UserConfig.Account, ufolder.DirectoryID);
					}
					else
					{
						Settings.Visible = false;
					}
				}

				UserFile ufile = e.Item.DataItem as UserFile;
				if (ufile != null)
				{
					// The extension comes from SourceName, the stored disk name, and is
					// lower-cased so that ".JPG" matches the ".jpg" cases in SetOperate and
					// GetImagePath.
					string fileExt = System.IO.Path.GetExtension(ufile.SourceName).ToLower();
					Name.Text = Utils.FormatFileName(ufile.Name, 5);
					if (Utils.VerifyLimit(Limits, 'R'))
					{
						// With 'R', a price below 1 gives a download link and the operation icons.
						// A priced file keeps no link and instead shows its price in a tooltip.
						if (ufile.Price < 1)
						{
							Name.NavigateUrl = Globals.GetSiteUrls().DownloadPage(this.UserConfig.Account, ufile.FileID);
							Name.ToolTip = ufile.Description;
							if (pnlOpt != null)
							{
								SetOperate(pnlOpt, fileExt, ufile);
							}
							Name.ToolTip = ufile.Description;
						}
						else
						{
							Name.ToolTip = string.Format("访问该文件需{0}个银豆",ufile.Price);
						}
					}
					fileIcon.ImageUrl = GetImagePath(fileExt);
					FileSize.Text = Utils.FormatSpaceSize(ufile.FileSize);
					Type.Text = GetFileType(fileExt);
					Settings.ImageUrl = string.Format("{0}/images/icons/icon_edit.gif", Globals.GetSkinPath());
					if (Utils.VerifyLimit(Limits, 'C'))
					{
						Settings.NavigateUrl = Globals.GetSiteUrls().UpdateFile(this.UserConfig.Account, ufile.FileID);
					}
					else
					{
						Settings.Visible = false;
					}
					Created.Text = Formatter.FormatDateTime(ufile.Created);

					Delete.Controls.Clear();
					if (chkUser())
					{
						Image deli = new Image();
						deli.ImageUrl = string.Format("{0}/images/icons/icon_delfile.gif", Globals.GetSkinPath());
						Delete.Controls.Add(deli);
					}

					// With 'C' the delete button carries the file ID and raises DeleteFileCommand.
					// Otherwise it is hidden.
					if (Utils.VerifyLimit(Limits, 'C'))
					{
						Delete.CommandName = "delete";
						Delete.Command += new CommandEventHandler(DeleteFileCommand);
						Delete.CommandArgument = ufile.FileID.ToString();
					}
					else
					{
						Delete.Visible = false;
					}
					// Only the owner gets the file-key link, which points to the FileKey URL for
					// this file.
					if (IsAdministrator)
					{
						FileKey.ImageUrl = string.Format("{0}/images/icons/Filekey.GIF", Globals.GetSkinPath());
						FileKey.NavigateUrl = Globals.GetSiteUrls().FileKey(this.UserConfig.Account, ufile.FileID);
						FileKey.ToolTip = Globals.Text["UserDisk_FileKey_ToolTip"];
					}
				}
			}
		}

		/// <summary>
		/// Saves the uploaded form file "file1" into the current folder's directory and records it.
		/// It stops early when the disk is full, when 'C' is missing, or when the owner-only upload
		/// controls were never found.
		/// </summary>
		private void btnUpload_Click(object sender, EventArgs e)
		{
			if (IsFull) return;
			if (!Utils.VerifyLimit(Limits, 'C'))
			{
				return;
			}
			string UploadFilesPath = Config.GetConfig().UploadFilesPath;
			if (!System.IO.Directory.Exists(UploadFilesPath))
			{
				System.IO.Directory.CreateDirectory(UploadFilesPath);
			}

			if (this.upFileVisit == null || this.txtUpFilePrice == null)
			{
				return;
			}

			string username = this.UserConfig.Account;
			string userPath = System.IO.Path.Combine(Config.GetConfig().UploadFilesPath, username);
			UserDirectory curDir = CurrentDisk.CurrentFolder;

			// The folder path is appended to the account path, a trailing separator is ensured,
			// and every backslash becomes a forward slash, giving the form root/account/folder/.
			userPath = string.Format("{0}{1}", userPath, curDir.Directory.Replace("/", "\\"));
			if (!userPath.EndsWith(@"\")) userPath += @"\";
			userPath = userPath.Replace('\\', '/');
			UploadFile upfile = UploadHelper.GetUploadFile("file1");

			// A null upload is explained by UploadFile.GetStatus. A banned extension or an
			// oversize file gets its own message, and anything else falls through to the generic
			// error below.
			if (upfile == null)
			{
				UploadState temp = UploadFile.GetStatus();
				if (temp != UploadState.FilePropErr)
				{
					if (temp == UploadState.ExtBanned)
					{
						Msg(Globals.Text["UserDisk_ExtBanned_Msg"]);
						return;
					}
					if (temp == UploadState.FileLengthBanned)
					{
						Msg(Globals.Text["UserDisk_FileLengthBanned_Msg"]);
						return;
					}
				}
			}

			if (upfile == null || upfile.FileName == null)
			{
				Msg(Globals.Text["UserDisk_UnknownErrMsg"]);
				return;
			}

			string filename = System.IO.Path.GetFileName(upfile.FileName);
			UserFile file = new UserFile();
			file.SourceName = filename;
			int i = 0;
			if (filename == string.Empty)
			{
				return;
			}
			// Clashing names gain a counter before the extension, and the counter is added to the
			// already-renamed name: "a.txt" becomes "a1.txt", then "a12.txt". SourceName keeps the
			// name used on disk.
			while (System.IO.File.Exists(System.IO.Path.Combine(userPath, filename)))
			{
				i++;
				filename = file.SourceName = System.IO.Path.GetFileNameWithoutExtension(filename) + i.ToString() + System.IO.Path.GetExtension(filename);
			}
			UploadState upstates; 
			// SaveAs returns a state that is checked for the same banned-extension and size cases
			// as before.
			upstates = upfile.SaveAs(System.IO.Path.Combine(userPath, filename));

			if (upstates != UploadState.FilePropErr)
			{
				if (upstates == UploadState.ExtBanned)
				{
					Msg(Globals.Text["UserDisk_ExtBanned_Msg"]);
					return;
				}
				if (upstates == UploadState.FileLengthBanned)
				{
					Msg(Globals.Text["UserDisk_FileLengthBanned_Msg"]);
					return;
				}
			}

			if (txtTags != null)
			{
				file.Tags = Utils.GetTags(this.txtTags.Text);
			}

			file.FileSize = upfile.ContentLength;
			file.DirectoryID = curDir.DirectoryID;
			file.Attribute = FileAttribute.Common;
			// Name keeps the uploader's original file name, while SourceName holds the possibly
			// renamed disk name that DeleteFileCommand uses to locate the file.
			file.Name = System.IO.Path.GetFileName(upfile.FileName);
			file.Description = this.txtUpFileDesc.Text;
			file.Hits = 0;

			// Visibility "0" makes the file free. Otherwise the price text is parsed, and
			// unparseable text gives 0.
			if (upFileVisit.SelectedValue == "0")
			{
				file.Price = 0;
			}
			else
			{
				int price = 0;
				int.TryParse(this.txtUpFilePrice.Text.Trim(), out price);
				file.Price = price;
			}

			// The cached usage is cleared before the record is added, so the next BindSpaceStatus
			// reads a fresh figure through Cacher.
			Cacher.ClearSpaceSize(this.UserConfig.Account);
			int key = Files.CreateFile(file);
			file.FileID = key;
			blogContext.Context.Response.Redirect(Globals.GetSiteUrls().UserDisk(this.UserConfig.Account, CurrentDisk.CurrentFolder.DirectoryID));
		}

		/// <summary>
		/// Fills a file row's operation panel by extension. Text and markup files get edit and read
		/// links, images get a view link, Flash gets play and read links, and audio or video gets a
		/// play link.
		/// </summary>
		private void SetOperate(PlaceHolder pnlOpt, string ext, UserFile file)
		{
			pnlOpt.Controls.Clear();
			switch (ext)
			{
				case ".html":
				case ".htm":
				case ".inc":
				case ".css":
				case ".txt":
				case ".js":
				case ".vbs":
				case ".asp":
				case ".asmx":
				case ".ascx":
				case ".aspx":
				case ".config":
				case ".xsd":
				case ".xsl":
				case ".xml":
					HyperLink hlkEdit = new HyperLink();
					hlkEdit.ImageUrl = string.Format("{0}/images/icons/edit.gif", Globals.GetSkinPath());
					hlkEdit.NavigateUrl = Globals.GetSiteUrls().EditDoc(this.UserConfig.Account, file.FileID);
					hlkEdit.Target = "_blank";
					pnlOpt.Controls.Add(hlkEdit);
					pnlOpt.Controls.Add(new LiteralControl("&nbsp;"));
					// When the disk is full, text-like files keep only the edit link, and the read
					// link is skipped.
					if (IsFull) break;
					HyperLink hlkDownfile = new HyperLink();
					hlkDownfile.ImageUrl = string.Format("{0}/images/icons/IE.GIF", Globals.GetSkinPath());
					hlkDownfile.NavigateUrl = Globals.GetSiteUrls().ReadPage(this.UserConfig.Account, file.FileID);
					hlkDownfile.Target = "_blank";
					pnlOpt.Controls.Add(hlkDownfile);

					break;
				case ".jpg":
				case ".gif":
					HyperLink hlkView = new HyperLink();
					hlkView.ImageUrl = string.Format("{0}/images/icons/view.gif", Globals.GetSkinPath());
					hlkView.NavigateUrl = Globals.GetSiteUrls().ReadPage(this.UserConfig.Account, file.FileID);
					hlkView.Target = "_blank";
					pnlOpt.Controls.Add(hlkView);
					break;
				case ".swf":
					HyperLink hlkPlayFlash = new HyperLink();
					hlkPlayFlash.ImageUrl = string.Format("{0}/images/icons/asf.gif", Globals.GetSkinPath());
					hlkPlayFlash.NavigateUrl = Globals.GetSiteUrls().PlayFlash(this.UserConfig.Account, file.FileID);
					pnlOpt.Controls.Add(hlkPlayFlash);
					pnlOpt.Controls.Add(new LiteralControl("&nbsp;"));
					HyperLink hlkDownMytfile = new HyperLink();
					hlkDownMytfile.ImageUrl = string.Format("{0}/images/icons/IE.GIF", Globals.GetSkinPath());
					hlkDownMytfile.NavigateUrl = Globals.GetSiteUrls().ReadPage(this.UserConfig.Account, file.FileID);
					hlkDownMytfile.Target = "_blank";
					pnlOpt.Controls.Add(hlkDownMytfile);
					break;
				case ".asf":
				case ".wma":
				case ".wmv":
				case ".avi":
				case ".wav":
				case ".mpeg":
				case ".midi":
				case ".aiff":
				case ".au":
				case ".mp3":
					HyperLink hlkPlay = new HyperLink();
					hlkPlay.ImageUrl = string.Format("{0}/images/icons/mid.gif", Globals.GetSkinPath());
					hlkPlay.NavigateUrl = Globals.GetSiteUrls().PlayMP3(this.UserConfig.Account, file.FileID);
					pnlOpt.Controls.Add(hlkPlay);
					break;
				// Archive, executable, database and document extensions add no links, but the
				// cleared panel stays visible. Unlisted extensions hide the panel.
				case ".exe":
				case ".rar":
				case ".zip":
				case ".mdb":
				case ".doc":
					break;
				default:
					pnlOpt.Visible = false;
					break;
			}
		}

		/// <summary>
		/// Deletes an empty folder. Its disk view is loaded by ID, and a folder that still holds
		/// files or subfolders is refused with a message and left in place.
		/// </summary>
		private void DeleteFolderCommand(object sender, CommandEventArgs e)
		{
			if (e.CommandName == "delete")
			{
				int directoryID = System.Convert.ToInt32(e.CommandArgument);

				UserDisk disk = Files.GetUserDisk(directoryID);
				if (disk.FileCount > 0)
				{
					Msg(Globals.Text["Disk_DeleteFile"]);
					return;
				}
				else if (disk.FolderCount > 0)
				{
					Msg(Globals.Text["Disk_DeleteDirectory"]);
					return;
				}

				// The physical directory is removed first, and any failure there is ignored. The
				// record and the in-memory list entry are removed anyway, then the lists are
				// rebound.
				string path = System.IO.Path.Combine(Config.GetConfig().UploadFilesPath, this.UserConfig.Account);
				path = (path + "\\" + disk.CurrentFolder.Directory.Replace("/", "\\")).Replace('\\', '/');
				try
				{
					System.IO.Directory.Delete(path);
				}
				catch { }
				Directorys.DelFolder(directoryID);
				Directorys.Remove(this.CurrentDisk.Folders, directoryID);
				BindList();
			}
		}

		/// <summary>
		/// Deletes one file by ID. The disk path is built from the file's directory and its
		/// SourceName, and a failed disk delete is ignored before the record is removed.
		/// </summary>
		private void DeleteFileCommand(object sender, CommandEventArgs e)
		{
			if (e.CommandName == "delete")
			{
				int fileID = System.Convert.ToInt32(e.CommandArgument);
				UserFile ufile = Files.GetFile(fileID);
				string path = System.IO.Path.Combine(Config.GetConfig().UploadFilesPath, this.UserConfig.Account);
				path = (path + ufile.Directory.Replace("/", "\\") + "\\" + ufile.SourceName).Replace('\\', '/');
				try
				{
					System.IO.File.Delete(path);
				}
				catch { }
				Files.DelFile(fileID);
				// The usage cache is cleared and the status rebound before the list, so the quota
				// bar reflects the deleted file on the same response.
				Cacher.ClearSpaceSize(this.UserConfig.Account);
				Files.Remove(this.CurrentDisk.Files, fileID);
				BindSpaceStatus();
				BindList();
			}
		}

		/// <summary>
		/// Wraps the text in a script alert inside single quotes and puts it in the MsgJs literal
		/// when the control has one. Otherwise it registers the script as a page block under the
		/// key "alertMsg".
		/// </summary>
		private void Msg(string msg)
		{
			string script = string.Format("<script>alert('{0}');</script>", msg);
			Literal MsgJsInfo = this.FindControl("MsgJs") as Literal;

			if (MsgJsInfo != null)
			{
				MsgJsInfo.Text = script;
			}
			else
				this.Page.RegisterClientScriptBlock("alertMsg", script);
		}

		/// <summary>
		/// Maps a lower-cased extension to an icon file under the skin's images/icons folder. Any
		/// extension not listed, including an empty one, maps to "unknown.gif".
		/// </summary>
		private string GetImagePath(string ext)
		{
			string imgUrl = string.Empty;
			switch (ext)
			{
				case ".html":
				case ".htm":
					imgUrl = "html.gif";
					break;
				case ".inc":
				case ".css":
				case ".txt":
					imgUrl = "txt.gif";
					break;
				case ".js":
					imgUrl = "perl.gif";
					break;
				case ".vbs":
					imgUrl = "perl.gif";
					break;
				case ".asp":
					imgUrl = "asp.gif";
					break;
				case ".asmx":
				case ".ascx":
				case ".aspx":
					imgUrl = "asp.gif";
					break;
				case ".config":
				case ".xsd":
				case ".xsl":
				case ".xml":
					imgUrl = "xml.gif";
					break;
				case ".jpg":
					imgUrl = "jpg.gif";
					break;
				case ".gif":
					imgUrl = "gif.gif";
					break;
				case ".swf":
					imgUrl = "swf.gif";
					break;
				case ".exe":
					imgUrl = "exe.gif";
					break;
				case ".rar":
				case ".zip":
					imgUrl = "zip.gif";
					break;
				case ".mdb":
					imgUrl = "access.gif";
					break;
				case ".doc":
					imgUrl = "word.gif";
					break;
				case ".asf":
				case ".wma":
				case ".wmv":
				case ".avi":
				case ".wav":
				case ".mpeg":
				case ".midi":
				case ".aiff":
				case ".au":
				case ".mp3":
					imgUrl = "mid.gif";
					break;
				default:
					imgUrl = "unknown.gif";
					break;
			}
			return string.Format("{0}/images/icons/{1}", Globals.GetSkinPath(), imgUrl);
		}

	}
}
