/*
 * Streams a stored user file to the browser as an attachment, but only after read permission and
 * the site's download-limit checks pass. When a check fails, it writes a red HTML message into the
 * response instead. The only entry point is skin initialization: InitializeSkin calls
 * DownloadFile. DownloadFile checks the control's Limits, then the site DownloadLimitType (skipped
 * for files in the configured default music directory), then the file attribute, then whether the
 * file exists on disk. Early exits write markup and return without ending the response; only the
 * streaming path reaches Response.End.
 */
namespace Spaces.Controls {
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.IO;
    using System.Web;
    using System.Text;
    using Spaces;

    /// <summary>
    /// FileDownload 的摘要说明。
    /// </summary>
    public class FileDownload : FileSkinnedWebControl {
        private string skinFilename = "FileDownload.ascx";

        /// <summary>
        /// The default skin file is applied only when SkinFilename is still null, so a value
        /// assigned earlier wins.
        /// </summary>
        public FileDownload() {
            if (SkinFilename == null) {
                SkinFilename = skinFilename;
            }
        }

        /// <summary>
        /// 初始化皮肤
        /// </summary>
        /// <param name="skin"></param>
        protected override void InitializeSkin(Control skin) {
            // The whole download runs during skin initialization; the skin control passed in is
            // not used.
            this.DownloadFile();
        }

        private void PrintMsg(string msg) {
            blogContext.Context.Response.Write(msg);
        }

        /// <summary>
        /// 文件下载
        /// </summary>
        private void DownloadFile() {
            // 浏览权限
            if (!Utils.VerifyLimit(this.Limits, 'R')) {
                blogContext.Context.Response.Write(string.Format("<font color=red>{0}</font>", Globals.Text["FileDownload_Permission"]));
                return;
            }
            // 下载权限
            string account = this.UserConfig.Account;
            UserFile file = this.CurrentFile;
            // Files in the default music directory skip the referrer and login checks so they can
            // be played online.
            if (file.Directory != Config.GetConfig().DefaultMusic) { // 允许在线听音乐
                DownloadLimitType limitType = Globals.GetSiteSettings().DownloadLimitType;
                // 内部链接
                if (limitType == DownloadLimitType.Internal) {
                    // In Internal mode the request needs a referrer whose host equals the server's
                    // Server_Name; a request with no referrer, such as a typed address, is
                    // rejected as well.
                    if (blogContext.Context.Request.UrlReferrer == null
                        || blogContext.Context.Request.UrlReferrer.Host != blogContext.Context.Request.ServerVariables["Server_Name"]) {
                        PrintMsg(string.Format("<font color=red>{0}</font><br>", Globals.Text["FileDownload_outside"]));
                        return;
                    }
                }
                if (limitType == DownloadLimitType.Login) {
                    // An anonymous request has an empty identity name, which is treated here as
                    // not logged in.
                    if (blogContext.Context.User.Identity.Name == string.Empty) {
                        PrintMsg(string.Format("<font color=red>{0}</font><br>", Globals.Text["FileDownload_login"]));
                        return;
                    }
                }
            }
            string path = Tools.GetFilePath(account, file);
            // 外部链接
            if (file.Attribute == FileAttribute.HyperLink
                || file.Attribute == FileAttribute.MediaFile
                || file.Attribute == FileAttribute.Rss) {
                blogContext.Context.Response.Write(string.Format("<font color=red>{0}</font><br>", Globals.Text["FileDownload_Link"]));
                blogContext.Context.Response.Write(string.Format("<a href=\"{0}\">{1}</a>", HttpUtility.HtmlEncode(file.SourceName), HttpUtility.HtmlEncode(file.Name)));
                return;
            }
            // Only local files reach this point; a missing file produces a message rather than an
            // exception.
            if (!System.IO.File.Exists(path)) {
                blogContext.Context.Response.Write(string.Format("<font color=red>{0}</font>", Globals.Text["FileDownload_File"]));
                return;
            }
            Stream iStream = null;
            byte[] buffer = new Byte[10000];
            int length;
            long dataToRead;
            string filename = Path.GetFileName(path);
            try {
                iStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
                // dataToRead counts the bytes still to send; for a 25000-byte file the loop reads
                // 10000, 10000 and 5000 and stops at 0.
                dataToRead = iStream.Length;
                blogContext.Context.Response.ContentType = "application/octet-stream";
                // The name's UTF-8 bytes are URL-encoded so that non-ASCII file names survive
                // inside the header.
                blogContext.Context.Response.AddHeader("Content-Disposition", "attachment; filename=" + HttpUtility.UrlEncode(Encoding.UTF8.GetBytes(filename)));
                while (dataToRead > 0) {
                    // A disconnected client sets dataToRead to -1, which leaves the loop without
                    // reading the rest of the file.
                    if (blogContext.Context.Response.IsClientConnected) {
                        length = iStream.Read(buffer, 0, 10000);
                        blogContext.Context.Response.OutputStream.Write(buffer, 0, length);
                        // Each chunk is flushed as soon as it is written, so the file is not
                        // buffered whole in memory.
                        blogContext.Context.Response.Flush();
                        buffer = new Byte[10000];
                        dataToRead = dataToRead - length;
                    } else {
                        dataToRead = -1;
                    }
                }
            } catch (Exception ex) {
                // The error text goes into the same response, possibly after some file bytes have
                // already been sent.
                blogContext.Context.Response.Write("Error : " + ex.Message);
            } finally {
                // The stream is closed on every path: completion, disconnect or exception.
                if (iStream != null) {
                    iStream.Close();
                }
            }
            // Ending the response stops page processing, so no page markup gets appended to the
            // file bytes.
            blogContext.Context.Response.End();
        }

    }
}
