/*
 * Renders one user's music folder as a skinned web control, with forms to upload a file or add a
 * link, and a delete button on each entry. The constructor finds the account's default music disk
 * and checks the folder password cookie. It then fixes the Limits string that the upload and
 * delete handlers test. InitializeSkin runs later: it sets IsFull, wires the owner-only upload and
 * link forms, and binds the folder's music files to the repeater. Every handler that changes data
 * updates the cached lists it touches and then redirects back to the music box page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using System.Text;

using Spaces;
using Wellalix.Upload;
using System.IO;

namespace Spaces.Controls
{
	/// <summary>
	/// Handlers depend on state set earlier: CurrentDisk and Limits come from the constructor, and
	/// IsFull comes from InitSpaceStatus during InitializeSkin.
	/// </summary>
	public class MusicFolder : SkinnedWebControl
	{
        private Repeater musicList;
        /// <summary>
        /// Disk for the configured default music folder under the user's root; its Files list feeds
        /// the repeater and is the set that delete requests are checked against.
        /// </summary>
        public UserDisk CurrentDisk;
        private HtmlGenericControl TbMusicLink;
		private HtmlGenericControl tbUpload;


        /// <summary>
        /// Set only by InitSpaceStatus, and only when used bytes exceed the quota; it stays false
        /// otherwise.
        /// </summary>
        private bool IsFull;
		private TextBox txtLinkMusicName;
		private TextBox txtLinkMusicAddress;
		private Button btnAddLink;
		private TextBox txtLinkSinger;
		private Button btnUpload;
		private TextBox txtUpMusicName;
		private DropDownList upFileVisit;
		private TextBox txtUpFilePrice;
		private DropDownList dropPriceType;
		private TextBox txtUpSinger;
        private TextBox txtTags;

		public UserConfig UserConfig;
		public bool IsAdministrator;
		public HttpCookie limitsCookie;

		/// <summary>
		/// Permission letters tested with Utils.VerifyLimit: 'C' gates upload and 'D' gates delete.
		/// </summary>
		public string Limits;

		private string skinFilename = "MusicFolder.ascx";

		public MusicFolder()
		{
			if (SkinFilename == null)
			{
				SkinFilename = skinFilename;
			}
			UserConfig = blogContext.UserConfig;
			// A RootDirID of -1 means the directories were never created; after creating them the
			// cached config is dropped and reloaded so RootDirID holds a real value before it is
			// used below.
			if (UserConfig.RootDirID == -1)
			{
				Directorys.InitUserDirectorys(UserConfig.Account);
				//刷新下用户配置
				IFCache.Remove(IFCache.KeyWords.UserConfigKey(UserConfig.Account));
				UserConfig = Users.GetUserConfig(UserConfig.Account);
			}

			//取得当前文件夹实例
			CurrentDisk = Files.GetUserDiskByName(UserConfig.RootDirID, Config.GetConfig().DefaultMusic);
			UserDirectory dir = CurrentDisk.CurrentFolder;

			//是否需要验证密码
            limitsCookie = blogContext.Context.Request.Cookies["dorsania_" + UserConfig.Account];
			// The viewer counts as owner only when the logged-in identity name equals the account
			// being viewed.
			IsAdministrator = (blogContext.Context.User.Identity.Name == blogContext.Account);

			// Only non-owners hitting a password-protected folder are checked; a missing cookie,
			// or a URL-decoded entry for this folder ID that differs from the password, redirects
			// them to the password page.
			if (dir.Password != string.Empty && !IsAdministrator)
			{
				//是管理员的话,不用验证了

				//用户进来没带密码的话,就返回记录密码的页面
				if (!IsAdministrator && limitsCookie == null)
				{
					blogContext.Context.Response.Redirect(Globals.GetSiteUrls().GoDirectory(UserConfig.Account, dir.DirectoryID));
				}

				//如果有,则验证cookie中的是否正确
				if (limitsCookie != null)
				{
					if (blogContext.Context.Server.UrlDecode(limitsCookie.Values[dir.DirectoryID.ToString()]) != dir.Password && !IsAdministrator)
					{
						//如果密码不正确,也返回记录密码页面
						blogContext.Context.Response.Redirect(Globals.GetSiteUrls().GoDirectory(UserConfig.Account, dir.DirectoryID));
					}
				}
			}

			//是否有操作该文件夹权限
			if (!IsAdministrator)
			{
				// The same cookie comparison decides rights: a matching password gives the
				// folder's own Limits, anything else gives the account's guest limits.
				if (limitsCookie == null || blogContext.Context.Server.UrlDecode(limitsCookie.Values[dir.DirectoryID.ToString()]) != dir.Password)
				{
					Limits = UserConfig.GuestLimits;
				}
				else
				{
                    Limits = dir.Limits;
				}
			}
			else
			{
				// The owner gets a fixed string that contains both 'C' and 'D'.
				Limits = "LCERWD";
			}
		}

		protected override void InitializeSkin(Control skin)
		{
            //查看链接添加音乐
			TbMusicLink = skin.FindControl("tbMusicLink") as HtmlGenericControl;

            //查看上传音乐
			tbUpload = skin.FindControl("tbUpload") as HtmlGenericControl;

            //显示空间状态
			InitSpaceStatus(skin);

			// The owner sees the upload form (only when the disk feature is enabled in config) and
			// the link form; other viewers get both panels hidden.
			if (IsAdministrator)
			{
				//管理员状态显示上传控件
				if (Config.GetConfig().EnableDisk)
				{
					InitUpMusicSkin(skin);
				}
				else if (tbUpload != null)
				{
                    tbUpload.Visible = false;
				}

                //在这里初始化链接添加音乐的控件
				InitLinkMusicSkin(skin);
			}
			else
			{
				//非管理员,不显示这些控件
				if (TbMusicLink != null)
				{
                    TbMusicLink.Visible = false;
				}
				if (tbUpload != null)
				{
                    tbUpload.Visible = false;
				}
			}

			//显示该文件夹下的文件
			musicList = skin.FindControl("MusicList") as Repeater;

			//显示文件
			BindList();
		}

        //初始化用户空间
		private void InitSpaceStatus(Control skin)
		{
			// The quota is in megabytes and is converted to bytes; for example, TotalSize 50 gives
			// 52,428,800, and any larger used size marks the space full.
			long TotalSize = Cacher.GetUserSpaceSize(UserConfig.Account);
			//剩余空间
			if (TotalSize > UserConfig.TotalSize * 1024 * 1024)
			{
				IsFull = true;
			}

			//空间满了,显示提示
			if (IsFull)
			{
				Literal MsgJs = skin.FindControl("MsgJs") as Literal;
				if (MsgJs != null)
				{
					StringBuilder sb = new StringBuilder();
					
					// Builds a dialog script for the MsgJs literal, with the localized text placed
					// inside single quotes.
					sb.Append(" <script>\n");
					sb.Append("var sDialog = new dialog();\n");
					sb.Append("sDialog.init();");
					sb.AppendFormat("sDialog.event('{0}','');", Globals.Text["Spaces_DiskFull"]);
					sb.Append("sDialog.button('dialogOk','void 0');");
					sb.Append("</script>");

					MsgJs.Text = sb.ToString();
				}
			}
		}

        //初始化链接添加的控件
		private void InitLinkMusicSkin(Control skin)
		{
			txtLinkMusicName = skin.FindControl("txtLinkMusicName") as TextBox;
			txtLinkMusicAddress = skin.FindControl("txtLinkMusicAddress") as TextBox;
			txtLinkSinger = skin.FindControl("txtLinkSinger") as TextBox;
			
			btnAddLink = skin.FindControl("btnAddLink") as Button;
			
			txtLinkSinger = skin.FindControl("txtLinkSinger") as TextBox;

			// The handler is attached only when the button exists, and it then reads the three
			// link text boxes without checking them.
			if (btnAddLink != null)
			{
				btnAddLink.Click += new System.EventHandler(btnAddLink_Click);
			}
		}

		//点击"添加链接"按钮
		private void btnAddLink_Click(object sender, System.EventArgs e)
		{
			string FileName = txtLinkMusicName.Text;
			string linkUrl = txtLinkMusicAddress.Text;
			
			// Link entries have size 0 and price 0, keep the URL in SourceName and the singer in
			// Description.
			UserFile upFile = new UserFile();
			upFile.Name = FileName;
			upFile.FileSize = 0;
            upFile.DirectoryID = CurrentDisk.CurrentFolder.DirectoryID;
			upFile.Attribute = FileAttribute.Link;
			upFile.SourceName = linkUrl;
			upFile.Price = 0;
			upFile.Description = txtLinkSinger.Text.Trim();
			upFile.Hits = 0;

			// The ID returned by Files.CreateFile is copied back so the cached lists hold the
			// stored ID.
			int fileid = Files.CreateFile(upFile);
			upFile.FileID = fileid;
			// Adding the entry to both the disk list and the MusicBox makes the new item visible
			// from cache before the redirect re-renders the page.
			if (CurrentDisk.Files != null)
			{
				CurrentDisk.Files.Add(upFile);
			}

			UserConfig BlogUser = blogContext.UserConfig;
			BlogUser.MusicBox.Add(upFile);

			//返回
			blogContext.Context.Response.Redirect(Globals.GetSiteUrls().MusicBox(UserConfig.Account));
		}

		//取得文件名
		private string GetFileName(string p)
		{
			string temp = string.Empty;
			if (p.Trim() == string.Empty)
				return temp;

			int last = p.LastIndexOf('/');
			if (last != -1)
			{
				temp = p.Substring(last);
			}
			return temp;
		}

		/// <summary>
        /// 绑定
		/// </summary>
		private void BindList()
		{
			if (musicList != null)
			{
				// The event handlers are attached before DataBind so ItemCreated runs for each row
				// built during binding.
				musicList.DataSource = Files.GetMusicFiles(CurrentDisk.Files);
				musicList.ItemCreated += new RepeaterItemEventHandler(musicList_ItemCreated);
				musicList.ItemCommand += new RepeaterCommandEventHandler(musicList_ItemCommand);
				musicList.DataBind();
			}
		}

		private void musicList_ItemCommand(object source, RepeaterCommandEventArgs e)
		{
			// A delete needs 'D' in Limits, and the ID must be in the current folder's file list,
			// so a posted argument cannot remove files outside this folder.
			if (e.CommandName == "delete")
			{
				if (!Utils.VerifyLimit(Limits, 'D'))
					return;

				int fileid = Convert.ToInt32(e.CommandArgument);
				if (!IsInCurrentFolder(fileid))
					return;

				UserFile file = Files.GetFile(fileid);
				if (file == null)
					return;

				//删除的时候，需要把物理文件删除掉
				string filePath = Path.Combine(Config.GetConfig().UploadFilesPath, UserConfig.Account);
				filePath = (filePath + file.Directory.Replace("/", "\\") + "\\" + file.SourceName).Replace('\\', '/');
				// A failed physical delete is swallowed, so the database record and cached entries
				// are still removed.
				try
				{
					File.Delete(filePath);
				}
				catch{}

				Files.DelFile(fileid);
				ClearMusicFile(fileid);
				blogContext.Context.Response.Redirect(Globals.GetSiteUrls().MusicBox(UserConfig.Account));
			}
		}

		private bool IsInCurrentFolder(int fileID)
		{
			if (CurrentDisk.Files == null)
				return false;

			foreach (UserFile f in CurrentDisk.Files)
			{
				if (f.FileID == fileID)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Clearing the cached space size makes the next quota check recompute it; the method
		/// returns straight after removing the first match, so the MusicBox loop never continues
		/// over the changed list.
		/// </summary>
		private void ClearMusicFile(int fileID)
		{
            Cacher.ClearSpaceSize(UserConfig.Account);
			Files.Remove(this.CurrentDisk.Files, fileID);

			foreach (UserFile file in UserConfig.MusicBox)
			{
				if (file.FileID == fileID)
				{
                    UserConfig.MusicBox.Remove(file);
					return;
				}
			}
		}

		private void InitUpMusicSkin(Control skin)
		{
			btnUpload = skin.FindControl("btnUpload") as Button;
			txtUpMusicName = skin.FindControl("txtUpMusicName") as TextBox;
			upFileVisit = skin.FindControl("upFileVisit") as DropDownList;
			txtUpFilePrice = skin.FindControl("txtUpFilePrice") as TextBox;
			dropPriceType = skin.FindControl("dropPriceType") as DropDownList;
			
			txtUpSinger = skin.FindControl("txtUpSinger") as TextBox;
            txtTags = skin.FindControl("txtTags") as TextBox;


			// The price type list is always hidden.
			if (dropPriceType!=null)
			{
				dropPriceType.Visible = false;
			}

			if (btnUpload != null)
			{
				UploadHelper upload = new UploadHelper();
                long userFreeSize = Cacher.GetUserSpaceSize(UserConfig.Account);
				// The upload limit is the site maximum capped at the free space; for example, a 50
				// MB quota, 45 MB used and a 10 MB site maximum give 5,242,880 bytes.
				userFreeSize = UserConfig.TotalSize * 1024 * 1024 - userFreeSize;

				//空间不足，最大为剩余空间
				long UploadLength = Globals.GetSiteSettings().MaxDiskFileLength;
				if (UploadLength > userFreeSize)
				{
					UploadLength = userFreeSize;
				}

				upload.RegisterProgressBar(btnUpload, false, UploadLength, Globals.GetSiteSettings().AllowExts);
				btnUpload.Click += new EventHandler(btnUpload_Click);
			}

			// The visibility list is rebuilt with two values: the upload handler treats "0" as
			// free, and for any other value it reads the price box.
			upFileVisit.Items.Clear();
			ListItem item1 = new ListItem();
			item1.Value = "0";
			item1.Text = Globals.Text["UserDisk_Share_Item1"];
			upFileVisit.Items.Add(item1);
			ListItem item2 = new ListItem();
			item2.Value = "1";
			item2.Text = Globals.Text["UserDisk_Share_Item2"];
			upFileVisit.Items.Add(item2);
		}

		/// <summary>
		/// The upload is refused when the space is full or Limits lacks 'C'.
		/// </summary>
		private void btnUpload_Click(object sender, EventArgs e)
		{
			//如果空间已经满了,那么返回不做处理
			if (IsFull)
				return;

			if (!Utils.VerifyLimit(Limits, 'C'))
				return;

			UploadFile file = UploadHelper.GetUploadFile("file1");

			//说明上传目录物理路径
			string UploadPath = Config.GetConfig().UploadFilesPath;

			//检查这个文件夹存不存在,如果不存在则生成
			if (!Directory.Exists(UploadPath))
			{
				Directory.CreateDirectory(UploadPath);
			}

			// Returns before anything is saved if either form control is missing.
			if (upFileVisit == null || txtUpFilePrice == null)
				return;

			//当前用户

			string currentUser = UserConfig.Account ;
			
			//说明生成该用户目录
			string workDir = Path.Combine(Config.GetConfig().UploadFilesPath, currentUser);

			//把该文件上传到指定的文件夹
			workDir = string.Format("{0}{1}", workDir, CurrentDisk.CurrentFolder.Directory.Replace("/", "\\"));
			if (!workDir.EndsWith("\\"))
				workDir = workDir + "\\";
			workDir = workDir.Replace('\\', '/');

			//上传文档,如果已经存在,那么加上数字
			int i = 0;
            UserFile upFile = new UserFile();
			// When no file arrived, the upload status tells whether the extension or the length
			// blocked it; any other status falls through to the generic error below.
			if (file == null)
			{
				UploadState state = UploadFile.GetStatus();
				if (state == UploadState.ExtBanned)
				{
					Msg(Globals.Text["UserDisk_ExtBanned_Msg"]);
					return;
				}
				if (state == UploadState.LengthBanned)
				{
					Msg(Globals.Text["UserDisk_FileLengthBanned_Msg"]);
					return;
				}
			}

			if (file == null || file.FileName == null)
			{
				Msg(Globals.Text["UserDisk_UnknownErrMsg"]);
				return;
			}

			string fileName = Path.GetFileName(file.FileName);
			if (fileName == string.Empty)
				return;
			
			//文件名重复则加数字
			upFile.SourceName = fileName;
			// Name clashes append a counter to the current name: if "song.mp3" exists, the name
			// becomes "song1.mp3", and if that also exists, the next name is "song12.mp3".
			while (File.Exists(Path.Combine(workDir, fileName)))
			{
				i++;
				upFile.SourceName = fileName = Path.GetFileNameWithoutExtension(fileName) + i.ToString() + Path.GetExtension(fileName);
			}

			//保存
			UploadState saveState = file.SaveAs(Path.Combine(workDir, upFile.SourceName));
			if (saveState != UploadState.Ok)
			{
				if (saveState == UploadState.ExtBanned)
				{
					Msg(Globals.Text["UserDisk_ExtBanned_Msg"]);
					return;
				}
				if (saveState == UploadState.LengthBanned)
				{
					Msg(Globals.Text["UserDisk_FileLengthBanned_Msg"]);
					return;
				}
			}

			//保存成功，存入数据库
			upFile.Name = txtUpMusicName.Text;
			upFile.FileSize = file.ContentLength;
			upFile.DirectoryID = CurrentDisk.CurrentFolder.DirectoryID;
			// Uploaded files are marked Document; the list uses this against Link to choose the
			// play URL.
			upFile.Attribute = FileAttribute.Document;
			upFile.SourceName = fileName;
			upFile.Description = txtUpSinger.Text.Trim();
            upFile.Tags = Utils.GetTags(txtTags.Text);
			upFile.Hits = 0;
            // Visibility "0" forces a price of 0; otherwise an unparsable price box gives 0
            // through TryParse.
            if (upFileVisit.SelectedValue == "0")
            {
                upFile.Price = 0;
            }
            else
            {
                int price = 0;
                int.TryParse(txtUpFilePrice.Text.Trim(), out price);
                upFile.Price = price;
            }

            // The space cache is cleared so the next size read includes the new file.
            Cacher.ClearSpaceSize(UserConfig.Account);
            int fileid = Files.CreateFile(upFile);
			upFile.FileID = fileid;
			UserConfig.MusicBox.Add(upFile);

			//返回
			blogContext.Context.Response.Redirect(Globals.GetSiteUrls().MusicBox(UserConfig.Account));
		}
        
		/// <summary>
		/// Prefers the MsgJs literal, replacing any space-full dialog already in it, and otherwise
		/// registers a script block under the key "alertMsg"; the message is placed inside single
		/// quotes.
		/// </summary>
		private void Msg(string msg)
		{
			string str = string.Format("<script>alert('{0}');</script>", msg);
			Literal liject = this.FindControl("MsgJs") as Literal;
			if (liject != null)
			{
				liject.Text = str;
			}
			else
			{
				Page.RegisterClientScriptBlock("alertMsg", str);
			}
		}

		private void musicList_ItemCreated(object sender, RepeaterItemEventArgs e)
		{
			// Only data rows are filled; DataItem is available because this runs during DataBind.
			if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				UserFile file = e.Item.DataItem as UserFile;
				if (file != null)
				{
					string ext = Path.GetExtension(file.SourceName);

					//说明文件图标
					Image icon = e.Item.FindControl("icon") as Image;
					if (icon != null)
					{
						//设置图标
						icon.ImageUrl = string.Format("{0}/images/icons/{1}", Globals.GetSkinPath(), GetIcon(ext));
					}

					//文件名
					HyperLink singName = e.Item.FindControl("singName") as HyperLink;
					if (singName != null)
					{
						singName.Text = HttpUtility.HtmlEncode(file.Name);
						singName.ToolTip = string.Format(Globals.Text["MusicFolder_Music_ToolTip"], file.Name, file.Description, Formatter.FormatDateTime(file.Created));
					}

					//音乐类型
					Literal musicType = e.Item.FindControl("musicType") as Literal;
					if (musicType != null)
					{
						musicType.Text = GetMusicType(ext);
					}

					//歌唱者
					Literal singer = e.Item.FindControl("singer") as Literal;
					if (singer != null)
					{
						singer.Text = HttpUtility.HtmlEncode(file.Description);
					}

					//日期
					Literal created = e.Item.FindControl("created") as Literal;
					if (created != null)
					{
						created.Text = Formatter.FormatDateTime(file.Created);
					}

					//点击播放
					HyperLink playMusic = e.Item.FindControl("playMusic") as HyperLink;
					if (playMusic != null)
					{
						playMusic.ImageUrl = string.Format("{0}/images/icons/play.gif", Globals.GetSkinPath());
						// Link entries play from Utils.GetMusicURL of the stored URL, and uploaded
						// files play through the download page; either URL is Base64-encoded
						// before being passed to the script function.
						if (file.Attribute == FileAttribute.Link)
						{
							//内置连接
							playMusic.NavigateUrl = string.Format("javascript:dorsania_PlayMusic('{0}');", Utils.EncodeBase64(Utils.GetMusicURL(file.SourceName)));
						}
						else
						{
							//真实文件
							playMusic.NavigateUrl = string.Format("javascript:dorsania_PlayMusic('{0}');", Utils.EncodeBase64(Globals.GetSiteUrls().DownloadPage(UserConfig.Account, file.FileID)));
						}
					}

					//下载
					HyperLink download = e.Item.FindControl("download") as HyperLink;
					if (download != null)
					{
						download.ImageUrl = string.Format("{0}/images/icons/download.gif", Globals.GetSkinPath());
						download.NavigateUrl = Globals.GetSiteUrls().DownloadPage(UserConfig.Account, file.FileID);
					}

					LinkButton delMusic = e.Item.FindControl("delMusic") as LinkButton;
					if (delMusic != null)
					{
						// Only the owner gets a delete button; its CommandArgument carries the
						// file ID that musicList_ItemCommand parses.
						if (IsAdministrator)
						{
							delMusic.Text = Globals.Text["MusicFolder_Button_Delete"];
							delMusic.CommandArgument = file.FileID.ToString();
							delMusic.OnClientClick = "return confirm('" + Globals.Text["MusicFolder_DeleteConfirmation"] + "')";
						}
						else
						{
							delMusic.Visible = false;
						}
					}
				}
			}
		}

		//截取扩展名
		private string GetMusicType(string ext)
		{
			// ".mp3" becomes "MP3", and an empty extension gives an empty string.
			if (ext.StartsWith("."))
			{
				return ext.Substring(1, ext.Length - 1).ToUpper();
			}
			return ext.ToUpper();
		}

		//截取图标
		private string GetIcon(string ext)
		{
			string temp = "";
			// The match is case-sensitive: only ".rm" and ".swf" get their own icons, and
			// everything else, including ".RM" or an empty extension, uses wma.gif.
			switch (ext)
			{
				case ".rm":
					temp = "rm.gif";
					break;
				case ".swf":
					temp = "swf.gif";
					break;
				default:
					temp = "wma.gif";
					break;
			}
			return temp;
		}
	}
}
