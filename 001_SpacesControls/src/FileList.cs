/*
 * Lists the files of the current disk directory in a repeater and fills each row's icon, name
 * link, key link and action link. InitializeSkin hides the create and file-option tables when the
 * Limits string lacks 'W', loads the files of CurrentDir, and hides the whole control when there
 * are none. Each bound row passes through FilesCreated, which lower-cases the file extension once
 * and hands it to SetOperate for the action link and to GetImagePath for the icon. Permission
 * letters are checked per row: 'W' for the checkbox and action link, 'R' for the download link.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using LanguagePack;

namespace Spaces.Controls {
	/// <summary>
	/// Summary description for FileList.
	/// </summary>
	public class FileList : DiskSkinnedWebControl {

		#region Property

		#endregion

		#region UI
        private Repeater rprFileList;
        private HtmlTable tabNewFile;
		private HtmlTable tabFileOpt;
		#endregion

		private string skinFilename = "FileList.ascx";

		/// <summary>
		/// Constructor
		/// </summary>
		public FileList() {
			if ( this.SkinFilename == null ) {
				this.SkinFilename = this.skinFilename;
			}
		}

		protected override void InitializeSkin( Control skin ) {
            this.rprFileList = skin.FindControl( "rprFileList" ) as Repeater;
			this.tabNewFile = skin.FindControl( "tabNewFile" ) as HtmlTable;
			this.tabFileOpt = skin.FindControl( "tabFileOpt" ) as HtmlTable;

			// Without 'W' the visitor gets neither the new-file table nor the file-option table.
			if ( this.tabNewFile != null && !Utils.VerifyLimit( this.Limits, 'W' ) ) {
				this.tabNewFile.Visible = false;
				this.tabFileOpt.Visible = false;
			}

            if ( this.rprFileList != null ) {
                // The handler must be attached before DataBind, because the repeater raises
                // ItemCreated while binding, and that is when e.Item.DataItem is available.
                rprFileList.ItemCreated += new RepeaterItemEventHandler( FilesCreated );

				List<UserFile> files = Files.GetFiles( CurrentDir.DirectoryID );
				// An empty directory hides this control entirely and leaves the repeater unbound.
				if ( files.Count < 1 ) {
					this.Visible = false;
					return;
				}

                rprFileList.DataSource = files;
                rprFileList.DataBind();
			}
		}

        private void FilesCreated( object sender, RepeaterItemEventArgs e ) {
			// Header, footer and separator items carry no data item, so only data rows are filled.
			if ( e.Item.ItemType == ListItemType.Item ||
				e.Item.ItemType == ListItemType.AlternatingItem ) {

                UserFile file = e.Item.DataItem as UserFile;
                if ( file != null ) {
					// Lower-casing lets the case-sensitive switches below match. For example,
					// 'Photo.JPG' gives '.jpg', so the row gets the view icon and a ReadPage link.
					// A name without an extension gives an empty string and falls to the default
					// cases.
					string ext = Path.GetExtension( file.Name ).ToLower();

					Image fileIcon = e.Item.FindControl( "fileIcon" ) as Image;
					HyperLink linkName = e.Item.FindControl( "linkName" ) as HyperLink;
					HyperLink linkFileKey = e.Item.FindControl( "linkFileKey" ) as HyperLink;
                    HyperLink linkOperate = e.Item.FindControl( "linkOperate" ) as HyperLink;
                    HtmlGenericControl fileChk = e.Item.FindControl( "fileChk" ) as HtmlGenericControl;

					if ( fileChk != null && !Utils.VerifyLimit( this.Limits, 'W' ) ) {
						fileChk.Visible = false;
					}

					if ( linkName != null ) {
						linkName.Text = file.Name;
						// The name is always shown, but it links to the download page only when
						// the Limits string grants 'R'.
						if ( Utils.VerifyLimit( this.Limits, 'R' ) ) {
							linkName.NavigateUrl = Globals.GetSiteUrls().DownloadPage( UserConfig.Account, file.FileID );
						}
					}
					
					// The file key link is filled only for administrators; for anyone else it
					// keeps whatever the skin gave it.
					if ( linkFileKey != null && this.IsAdministrator ) {
						linkFileKey.ImageUrl = string.Format( "{0}/images/icons/fileKey.gif", Globals.GetSkinPath() );
						linkFileKey.ToolTip = Globals.Text["FileList_FileCode"];

						linkFileKey.NavigateUrl = Globals.GetSiteUrls().FileKey( UserConfig.Account, file.FileID );
					}
                    if ( linkOperate != null ) {
                        SetOperate( linkOperate, ext, file );
					}
					if ( fileIcon != null ) {
                        fileIcon.ImageUrl = this.GetImagePath( ext );
					}
				}
			}
		}

        /// <summary>
        /// Chooses the action icon and target by extension. Editable text and page types get the
        /// edit icon and an EditDoc link, .jpg and .gif get a ReadPage view link, .swf gets a
        /// PlayFlash link, and the audio and video types get a PlayMP3 link. Without 'W' the link
        /// is hidden before any of this.
        /// </summary>
        private void SetOperate( HyperLink linkOperate, string ext, UserFile file ) {
			if ( !Utils.VerifyLimit( this.Limits, 'W' ) ) {
                linkOperate.Visible = false;
				return;
			}

			string img = string.Empty;
			string url = string.Empty;
			switch ( ext ) {
				case ".html":
				case ".htm":
					img = string.Format( "{0}/images/icons/edit.gif", Globals.GetSkinPath() );
					url = Globals.GetSiteUrls().EditDoc( UserConfig.Account, file.FileID );
					break;
				case ".inc":
				case ".css":
				case ".txt":
					img = string.Format( "{0}/images/icons/edit.gif", Globals.GetSkinPath() );
					url = Globals.GetSiteUrls().EditDoc( UserConfig.Account, file.FileID );
					break;
				// .js and .asp, like unknown extensions, get an icon but keep the empty URL, so
				// their link has no target.
				case ".js":
					img = string.Format( "{0}/images/icons/perl.gif", Globals.GetSkinPath() );
					break;
				case ".vbs":
					img = string.Format( "{0}/images/icons/edit.gif", Globals.GetSkinPath() );
					url = Globals.GetSiteUrls().EditDoc( UserConfig.Account, file.FileID );
					break;
				case ".asp":
					img = string.Format( "{0}/images/icons/asp.gif", Globals.GetSkinPath() );
					break;
				case ".asmx":
				case ".ascx":
				case ".aspx":
					img = string.Format( "{0}/images/icons/edit.gif", Globals.GetSkinPath() );
					url = Globals.GetSiteUrls().EditDoc( UserConfig.Account, file.FileID );
					break;
				case ".config":
				case ".xsd":
				case ".xsl":
				case ".xml":
					img = string.Format( "{0}/images/icons/edit.gif", Globals.GetSkinPath() );
					url = Globals.GetSiteUrls().EditDoc( UserConfig.Account, file.FileID );
					break;
				case ".jpg":
					img = string.Format( "{0}/images/icons/view.gif", Globals.GetSkinPath() );
					url = Globals.GetSiteUrls().ReadPage( UserConfig.Account, file.FileID );
					break;
				case ".gif":
					img = string.Format( "{0}/images/icons/view.gif", Globals.GetSkinPath() );
					url = Globals.GetSiteUrls().ReadPage( UserConfig.Account, file.FileID );
					break;
				case ".swf":
					img = string.Format( "{0}/images/icons/asf.gif", Globals.GetSkinPath() );
					url = Globals.GetSiteUrls().PlayFlash( UserConfig.Account, file.FileID );
					break;
				// For these executable, archive, database and Word types the link is hidden; the
				// image and URL below are still assigned, as empty strings.
				case ".exe":
                    linkOperate.Visible = false;
					break;
				case ".rar":
				case ".zip":
                    linkOperate.Visible = false;
					break;
				case ".mdb":
                    linkOperate.Visible = false;
					break;
				case ".doc":
                    linkOperate.Visible = false;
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
					img = string.Format( "{0}/images/icons/mid.gif", Globals.GetSkinPath() );
					url = Globals.GetSiteUrls().PlayMP3( UserConfig.Account, file.FileID );
					break;
				default:
					// unkownfile
					img = string.Format("{0}/images/icons/unknown.gif", Globals.GetSkinPath());
					break;
			}

            linkOperate.ImageUrl = img;
            linkOperate.NavigateUrl = url;
		}

		/// <summary>
		/// Maps an extension to an icon file under the skin's images/icons folder. For example,
		/// '.xml' gives '&lt;skin path&gt;/images/icons/xml.gif', and any unlisted extension gives
		/// unknown.gif. Unlike SetOperate, it has an icon for every case, including the types whose
		/// action link is hidden.
		/// </summary>
		private string GetImagePath( string ext ) {
			string imgPath = string.Empty;
			switch ( ext ) {
				case ".html":
				case ".htm":
					imgPath = "html.gif";
					break;
				case ".inc":
				case ".css":
				case ".txt":
					imgPath = "txt.gif";
					break;
				case ".js":
					imgPath = "perl.gif";
					break;
				case ".vbs":
					imgPath = "perl.gif";
					break;
				case ".asp":
					imgPath = "asp.gif";
					break;
				case ".asmx":
				case ".ascx":
				case ".aspx":
					imgPath = "asp.gif";
					break;
				case ".config":
				case ".xsd":
				case ".xsl":
				case ".xml":
					imgPath = "xml.gif";
					break;
				case ".jpg":
					imgPath = "jpg.gif";
					break;
				case ".gif":
					imgPath = "gif.gif";
					break;
				case ".swf":
					imgPath = "swf.gif";
					break;
				case ".exe":
					imgPath = "exe.gif";
					break;
				case ".rar":
				case ".zip":
					imgPath = "zip.gif";
					break;
				case ".mdb":
					imgPath = "access.gif";
					break;
				case ".doc":
					imgPath = "word.gif";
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
					imgPath = "mid.gif";
					break;
				default:
					imgPath = "unknown.gif";
					break;
			}
			return string.Format( "{0}/images/icons/{1}", Globals.GetSkinPath(), imgPath );
		}
	}
}
