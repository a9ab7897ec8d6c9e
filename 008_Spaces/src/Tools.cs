/*
 * Static helpers for the current request's space. They read the account, directory and file from
 * SpacesContext.Current and turn them into upload-folder paths, mostly checked against the upload
 * root by EnsureUnderRoot. They also decide the viewer's access limits and fetch remote pages over
 * HTTP, decoding the body by the response's charset.
 */
using System;
using System.Web.Security;
using System.Net;
using System.IO;
using System.Text;

namespace Spaces
{
	public class Tools
	{
		public Tools()
		{

		}

		/// <summary>
		/// The owner gets the full limit string. Anyone else gets Utils.GetLimits applied to the
		/// space's guest limits and the directory's own limits.
		/// </summary>
		public static string GetLimits(string directoryLimits)
		{
			if (IsManage)
			{
				return "LCERWD";
			}

			return Utils.GetLimits(GetCurrentUserConfig().GuestLimits, directoryLimits);
		}

		
		/// <summary>
		/// True only when the authenticated name equals the space's account exactly; string == is
		/// ordinal and case-sensitive.
		/// </summary>
		public static bool IsManage
		{
			get
			{
				return SpacesContext.Current.Context.User.Identity.Name == SpacesContext.Current.Account;
			}
		}


		/// <summary>
		/// dir is appended by plain concatenation, so it should begin with a slash. For root "R",
		/// account "u1", dir "/docs/" and file "a.txt" the result is "R/u1/docs/a.txt", all
		/// backslashes turned into forward slashes.
		/// </summary>
		public static string GetFilePath(string account, string dir, string fileName)
		{
			string root = Config.GetConfig().UploadFilesPath;
			string path = Path.Combine(root, account);
			path += dir.Replace("/", "\\");
			path = Path.Combine(path, fileName).Replace('\\', '/');
			return EnsureUnderRoot(root, path);
		}

		/// <summary>
		/// Both paths are made absolute, and one separator is forced onto the end of the root so
		/// that a sibling such as "R2" does not pass as being under "R". An empty root resolves to
		/// the current directory. The comparison ignores case. The path is returned unchanged
		/// rather than in its absolute form, and an escape throws ApplicationException.
		/// </summary>
		private static string EnsureUnderRoot(string root, string path)
		{
			string fullRoot = Path.GetFullPath(string.IsNullOrEmpty(root) ? "." : root)
				.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string fullPath = Path.GetFullPath(path);
			if (!fullPath.StartsWith(fullRoot, StringComparison.OrdinalIgnoreCase))
				throw new ApplicationException("文件不存在！");
			return path;
		}

		/// <summary>
		/// An ID below 1 means the account's root directory. Any other directory must belong to the
		/// current account, compared ignoring case, or ApplicationException is thrown.
		/// </summary>
		public static UserDirectory GetCurrentDirectory()
		{
			int directoryID = SpacesContext.Current.DirectoryID;
			string account = SpacesContext.Current.Account;
			if (directoryID < 1)
				return Directorys.GetUserRootDirectory(
						SpacesContext.Current.Account);
			UserDirectory directory = Directorys.GetDirectory(directoryID);
			if (directory.Account.ToLower() != account.ToLower())
				throw new ApplicationException("该目录不存在！");
			return directory;
		}

		public static UserFile GetCurrentFile()
		{
			int fileID = SpacesContext.Current.FileID;
			UserFile uf = Files.GetFile(fileID);
			return uf;
		}
		
		
		/// <summary>
		/// Only string.Empty short-circuits to null; any other value, null included, goes on to
		/// Users.GetUserConfig.
		/// </summary>
		public static UserConfig GetCurrentUserConfig()
		{
			string account = SpacesContext.Current.Account;
			if (account == string.Empty)
				return null;

			return Users.GetUserConfig(account);
		}

		/// <summary>
		/// The later lines rely on Response.End ending the request, which in ASP.NET aborts the
		/// thread. The owner check here is case-sensitive, unlike the one in GetCurrentDirectory.
		/// </summary>
		public static string GetFilePath()
		{
			string account = SpacesContext.Current.Account;
			string fileName = SpacesContext.Current.FileName;
			if (!Utils.CheckFileName(fileName))
			{
				SpacesContext.Current.Context.Response.Write("错误的文件名！");
				SpacesContext.Current.Context.Response.End();
			}
			
			int dirID = SpacesContext.Current.DirectoryID;

			UserDirectory dir = Directorys.GetDirectory(dirID);
			if (dir == null || dir.Account != account)
			{
				SpacesContext.Current.Context.Response.Write("文件不存在！");
				SpacesContext.Current.Context.Response.End();
			}

			return GetFilePath(account, dir.Directory, fileName);
		}

		public static void GetFilePath(out string filePath)
		{
			string account = SpacesContext.Current.Account;
			string dir = SpacesContext.Current.CurrentDirectory;
			string fileName = SpacesContext.Current.FileName;
			string root = Config.GetConfig().UploadFilesPath;
			string path = Path.Combine(root, account);
			// In CurrentDirectory, commas act as separators; ".." is removed before the
			// EnsureUnderRoot check, and the backslashes are left as they are.
			path += dir.Replace(",", "\\").Replace("..", "");
			path = Path.Combine(path, fileName);
			filePath = EnsureUnderRoot(root, path);
		}

        /// <summary>
        /// Cuts at the last '/' and makes sure the result ends with one: "/a/b" gives "/a/", and
        /// "/a/b/" gives itself. A string without '/' throws ArgumentOutOfRangeException.
        /// </summary>
        public static string GetUpDir(string dir)
        {
            string Updir = string.Empty;
            Updir = dir.Substring(0, dir.LastIndexOf('/'));
            if (!Updir.EndsWith("/"))
                Updir += "/";
            return Updir;
        }

		public static User GetUserBySession()
		{
			string username = SpacesContext.Current.Context.User.Identity.Name;

			return SpacesDataProvider.Instance().GetUser(username);
		}

		/// <summary>
		/// Builds root/account/directory/source name as the three-argument overload does, but
		/// strips ".." from the directory instead of calling EnsureUnderRoot, and returns forward
		/// slashes. GetFileDirectory does the same without the file name.
		/// </summary>
		public static string GetFilePath(string account, UserFile uf)
		{
			string path = Path.Combine(Config.GetConfig().UploadFilesPath, account);
			path += uf.Directory.Replace("/", "\\").Replace("..", "");
			path = Path.Combine(path, uf.SourceName);
			return path.Replace('\\', '/');
		}

		public static string GetFileDirectory(string account, UserFile uf)
		{
			string path = Path.Combine(Config.GetConfig().UploadFilesPath, account);
			path += uf.Directory.Replace("/", "\\").Replace("..", "");
			return path.Replace('\\', '/');
		}

		public static HttpWebResponse GetResponse(string url)
		{
			return GetResponse(url, "http://www.portal.example");
		}

		public static HttpWebRequest CreateRequest(string url)
		{
			return CreateRequest(url, "http://www.portal.example");
		}

		public static HttpWebRequest CreateRequest(string url, string referral)
		{
			// For a scheme that is not HTTP, WebRequest.Create returns a different request type,
			// the cast gives null, and null is returned.
			WebRequest httpReq = WebRequest.Create(url);
			HttpWebRequest request = httpReq as HttpWebRequest;
			if (null != request)
			{
				request.UserAgent = VersionInfo.UserAgent;  //模拟的浏览器类型
				request.Referer = "http://www.portal.example";  //告诉对面的服务器哪个网站链接过来的.
				request.Timeout = 60000; //请求超时时间，单位为毫秒
			}
			return request;
		}

		public static HttpWebResponse GetResponse(string url, string referral)
		{
			HttpWebRequest request = CreateRequest(url);
			return (HttpWebResponse)request.GetResponse();
		}

		public static string GetPageText(string url, out string referral)
		{
			string ret;
			HttpWebResponse result = GetResponse(url);
			using (Stream receiveStream = result.GetResponseStream())
			{
				string encoding = getEncoding(result);
				// With no charset in Content-Type, the body is decoded as UTF-8. The out parameter
				// receives the encoding name actually used.
				if (encoding == "") encoding = "utf-8";
				referral = encoding;

				Encoding encode = Encoding.GetEncoding(encoding);
				using (StreamReader sr = new StreamReader(receiveStream, encode))
				{
					ret = sr.ReadToEnd();
				}
			}
			result.Close();
			return ret;
		}

		public static string GetPageText(string url)
		{
			string ret;
			HttpWebResponse result = GetResponse(url);
			using (Stream receiveStream = result.GetResponseStream())
			{
				string encoding = getEncoding(result);
				// The charset found is overwritten here, so this overload decodes every body as
				// UTF-8.
				encoding = "utf-8";
				Encoding encode = Encoding.GetEncoding(encoding);
				using (StreamReader sr = new StreamReader(receiveStream, encode))
				{
					ret = sr.ReadToEnd();
				}
			}
			result.Close();
			return ret;
		}

		/// <summary>
		/// The search for "charset=" is case-sensitive. "text/html; charset=utf-8; x" yields
		/// "utf-8", trimmed; without a following ';' the rest of the string is returned untrimmed;
		/// if "charset=" is missing the result is "".
		/// </summary>
		private static string getEncoding(HttpWebResponse httpResp)
		{
			string contentType = httpResp.ContentType;
			int findPos = contentType.IndexOf("charset=");
			if (findPos >= 0)
			{
				findPos += 8;
				int endPos = contentType.IndexOf(';', findPos);
				if (endPos >= findPos)
				{
					return contentType.Substring(findPos, endPos - findPos).Trim();
				}

				return contentType.Substring(findPos);
			}
			return string.Empty;
		}
	}
}
