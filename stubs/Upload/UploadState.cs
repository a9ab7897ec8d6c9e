// A small replacement, written from its callers, of the maker's library that can't be had
// (Wellalix.Upload.UploadState; the callers of the second upload namespace use this one, which holds the
// member names of both: FileLengthBanned is LengthBanned).
namespace Wellalix.Upload
{
    /// <summary>
    /// Outcome of taking or saving a posted file.
    /// </summary>
    public enum UploadState
    {
        /// <summary>Taken or saved.</summary>
        Ok,
        /// <summary>No file was posted in the field.</summary>
        FilePropErr,
        /// <summary>The file's extension is not among the allowed ones.</summary>
        ExtBanned,
        /// <summary>The file is longer than allowed.</summary>
        LengthBanned,
        FileLengthBanned = LengthBanned
    }
}
