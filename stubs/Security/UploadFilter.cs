// A small replacement, written from its callers, of the maker's library that can't be had
// (namespace Wellalix.Security): the size and file type limits of an upload.
namespace Wellalix.Security
{
    using System;
    using System.Collections.Generic;
    using System.Web;
    using Wellalix.Upload;

    /// <summary>
    /// The limits a page registers for its upload (UploadHelper.RegisterProgressBar) for the
    /// rest of the request, checked when the posted file is taken and when it is saved.
    /// Extensions are listed with any of , ; | or space between them, with or without "*." or ".";
    /// "*" or an empty list allows every type.
    /// </summary>
    public class UploadFilter
    {
        private const string ItemKey = "Wellalix.Security.UploadFilter";
        private readonly long maxLength;
        private readonly List<string> exts;

        public UploadFilter(long maxLength, string allowExts)
        {
            this.maxLength = maxLength;
            if (allowExts == null)
                return;
            foreach (string s in allowExts.Split(new char[] { ',', ';', '|', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string ext = s.TrimStart('*', '.').ToLowerInvariant();
                if (ext.Length == 0)
                {
                    exts = null;
                    return;
                }
                if (exts == null)
                    exts = new List<string>();
                exts.Add(ext);
            }
        }

        /// <summary>
        /// The filter registered in this request, or null when the page set none.
        /// </summary>
        public static UploadFilter Current
        {
            get { return HttpContext.Current == null ? null : HttpContext.Current.Items[ItemKey] as UploadFilter; }
            set { HttpContext.Current.Items[ItemKey] = value; }
        }

        public UploadState Check(string fileName, long length)
        {
            if (exts != null)
            {
                string name = fileName.Substring(Math.Max(fileName.LastIndexOf('/'), fileName.LastIndexOf('\\')) + 1);
                int dot = name.LastIndexOf('.');
                if (dot < 0 || !exts.Contains(name.Substring(dot + 1).ToLowerInvariant()))
                    return UploadState.ExtBanned;
            }
            if (length > maxLength)
                return UploadState.LengthBanned;
            return UploadState.Ok;
        }
    }
}
