// A small replacement, written from its callers, of the maker's library that can't be had
// (Wellalix.Upload.UploadFile; the callers of the second upload namespace use this one).
namespace Wellalix.Upload
{
    using System;
    using System.Web;
    using Wellalix.Security;

    /// <summary>
    /// A file posted in the request, taken by UploadHelper.GetUploadFile.
    /// </summary>
    public class UploadFile
    {
        private const string StatusKey = "Wellalix.Upload.UploadFile.Status";
        private readonly HttpPostedFile posted;
        private readonly UploadFilter filter;

        internal UploadFile(HttpPostedFile posted, UploadFilter filter)
        {
            this.posted = posted;
            this.filter = filter;
        }

        /// <summary>
        /// The file's name on the client, without the client's folders.
        /// </summary>
        public string FileName
        {
            get
            {
                string name = posted.FileName;
                return name.Substring(Math.Max(name.LastIndexOf('/'), name.LastIndexOf('\\')) + 1);
            }
        }

        public long ContentLength
        {
            get { return posted.ContentLength; }
        }

        /// <summary>
        /// Saves the file to path (a full path) when the name and length pass the request's limits.
        /// </summary>
        public UploadState SaveAs(string path)
        {
            if (filter != null)
            {
                UploadState state = filter.Check(path, ContentLength);
                if (state != UploadState.Ok)
                    return state;
            }
            posted.SaveAs(path);
            return UploadState.Ok;
        }

        /// <summary>
        /// Why the last GetUploadFile of this request gave null (Ok when it gave a file).
        /// </summary>
        public static UploadState GetStatus()
        {
            object o = HttpContext.Current.Items[StatusKey];
            return o == null ? UploadState.FilePropErr : (UploadState)o;
        }

        internal static void SetStatus(UploadState state)
        {
            HttpContext.Current.Items[StatusKey] = state;
        }
    }
}
