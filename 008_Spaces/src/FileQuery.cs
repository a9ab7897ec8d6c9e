using System;
using System.Collections.Generic;

namespace Spaces
{
    /// <summary>
    /// 网盘文件查询条件。Empty text fields and a null Tags add no filter; the date and size ranges
    /// apply only when their Search flag is set (sizes in KB). SearchMusic matches the music
    /// attributes instead of FileAttribute. PageIndex starts at 1; TotalRecords is filled by the
    /// search.
    /// </summary>
    public class FileQuery
    {
        public string Account { get; set; }
        public string FileName { get; set; }
        public string SourceName { get; set; }
        public string Description { get; set; }
        public string Tag { get; set; }
        public List<string> Tags { get; set; }
        public FileAttribute FileAttribute { get; set; }
        public DirAttribute DirAttribute { get; set; }
        public bool SearchMusic { get; set; }
        public bool SearchFileSize { get; set; }
        public int MinSize { get; set; }
        public int MaxSize { get; set; }
        public bool SearchDateCreated { get; set; }
        public DateTime StartDateCreated { get; set; } = DateTime.MinValue;
        public DateTime EndDateCreated { get; set; } = DateTime.MaxValue;
        public bool SearchDateUpdated { get; set; }
        public DateTime StartDateUpdated { get; set; } = DateTime.MinValue;
        public DateTime EndDateUpdated { get; set; } = DateTime.MaxValue;
        /// <summary>
        /// A ready search condition; when set, the SQL Server provider uses it instead of the one
        /// it builds from the fields above.
        /// </summary>
        public string SearchText { get; set; }
        public SortFilesBy SortBy { get; set; } = SortFilesBy.CreateDate;
        public SortOrder Order { get; set; } = SortOrder.Descending;
        public int PageIndex { get; set; } = 1;
        public int PageSize { get; set; } = 20;
        public int TotalRecords { get; set; }
    }
}
