// A small replacement, written from its callers, of the maker's library that can't be had
// (Wellalix.Upload.UploadHelper; the callers of the second upload namespace use this one).
namespace Wellalix.Upload
{
    using System;
    using System.Web;
    using System.Web.UI.WebControls;
    using Wellalix.Security;
    using Wellalix.Upload.UI;

    /// <summary>
    /// Registers an upload button (progress bar, and the limits for this request) and takes the posted file.
    /// </summary>
    public class UploadHelper
    {
        /// <summary>
        /// Shows upload progress when btn posts the form; validate runs the page's client validators first.
        /// </summary>
        public void RegisterProgressBar(Button btn, bool validate)
        {
            UploadProgressBar.Register(btn, validate);
        }

        /// <summary>
        /// As above, and limits this request's upload to maxLength bytes and the allowExts file types.
        /// </summary>
        public void RegisterProgressBar(Button btn, bool validate, long maxLength, string allowExts)
        {
            UploadFilter.Current = new UploadFilter(maxLength, allowExts);
            UploadProgressBar.Register(btn, validate);
        }

        /// <summary>
        /// The file posted in field, or null when there is none or it breaks the limits
        /// (UploadFile.GetStatus tells which).
        /// </summary>
        public static UploadFile GetUploadFile(string field)
        {
            HttpPostedFile posted = HttpContext.Current.Request.Files[field];
            if (posted == null || string.IsNullOrEmpty(posted.FileName))
            {
                UploadFile.SetStatus(UploadState.FilePropErr);
                return null;
            }
            UploadFilter filter = UploadFilter.Current;
            UploadState state = filter == null ? UploadState.Ok : filter.Check(posted.FileName, posted.ContentLength);
            UploadFile.SetStatus(state);
            return state == UploadState.Ok ? new UploadFile(posted, filter) : null;
        }
    }
}
