using System;
using System.Collections.Generic;

namespace Spaces
{
    /// <summary>
    /// User File attachment entity
    /// </summary>
    [Serializable]
    public class UserFile
    {
        /// <summary>
        /// The class is marked Serializable, so any field added here must also be serializable, or
        /// serializing a UserFile throws.
        /// </summary>
        private Int32 fileID; //This time uploaded file ID, is the primary key

        /// <summary>
        ///This time uploaded file ID, is the primary key
        /// </summary>
        public Int32 FileID
        {
            get { return fileID; }
            set { fileID = value; }
        }
        private Int32 directoryID;

        /// <summary>
        /// The directory ID to which the file belongs
        /// </summary>
        public Int32 DirectoryID
        {
            get { return directoryID; }
            set { directoryID = value; }
        }
        private String sourceName; //The original file name, that is, when the file was uploaded, such as THIS/FILE.TXT

        /// <summary>
        /// The original file name, that is, when the file was uploaded, such as THIS/FILE.TXT
        /// </summary>
        public String SourceName
        {
            get { return sourceName; }
            set { sourceName = value; }
        }
        private FileAttribute attribute; //File attributes, such as ProgramType (software), picture type
        /// <summary>
        /// File attributes, such as software.Type, picture type
        /// </summary>
        public FileAttribute Attribute
        {
            get { return attribute; }
            set { attribute = value; }
        }
        private String directory;
        /// <summary>
        /// The directory contains the file
        /// </summary>
        public String Directory
        {
            get { return directory; }
            set { directory = value; }
        }
        /// <summary>
        /// Name is the unique key, while SourceName keeps the uploaded name, which may repeat.
        /// </summary>
        private String name; //The unique value of the file in the system. The filename may be repeated, but this value is unique.
        /// <summary>
        /// The unique value of the file in the system. The filename may be repeated, but this value is unique.
        /// </summary>
        public String Name
        {
            get { return name; }
            set { name = value; }
        }
        private String description;
        /// <summary>
        /// File Description
        /// </summary>
        public String Description
        {
            get { return description; }
            // Every assignment passes through FilterBadWords, so the getter returns the filtered
            // text, not necessarily what was assigned.
            set { description = Formatter.FilterBadWords(value); }//Ban
        }

        /// <summary>
        /// File tags, corresponding to the attachment list
        /// </summary>
        public List<String> Tags
        {
            get { return tags; }
            set { tags = value; }
        }

        /// <summary>
        /// Tags starts as an empty list, but the setter accepts null, so readers cannot rely on it
        /// being non-null.
        /// </summary>
        private List<String> tags = new List<String>();
        /// <summary>
        /// Int64 holds sizes beyond the Int32 limit of about 2 GB.
        /// </summary>
        private Int64 fileSize;
        /// <summary>
        ///File size
        /// </summary>
        public Int64 FileSize
        {
            get { return fileSize; }
            set { fileSize = value; }
        }
        private Int32 hits;
        /// <summary>
        /// Download file hits
        /// </summary>
        public Int32 Hits
        {
            get { return hits; }
            set { hits = value; }
        }
        private Int32 price;
        /// <summary>
        /// If the file is allowed to be downloaded for a fee... the unit is dou.
        /// </summary>
        public Int32 Price
        {
            get { return price; }
            set { price = value; }
        }
        /// <summary>
        /// Created and Updated stay DateTime.MinValue until they are assigned.
        /// </summary>
        private DateTime created;
        /// <summary>
        /// Creation time
        /// </summary>
        public DateTime Created
        {
            get { return created; }
            set { created = value; }
        }
        private DateTime updated;
        /// <summary>
        /// Update time
        /// </summary>
        public DateTime Updated
        {
            get { return updated; }
            set { updated = value; }
        }
        private String desLink;
        /// <summary>
        ///Download description link
        /// </summary>
        public String DesLink
        {
            get { return desLink; }
            set { desLink = value; }
        }
        /// <summary>
        /// FolderPassword, FolderAttribute, Account and Limits describe the directory that holds
        /// the file, not the file itself.
        /// </summary>
        private String folderPassword;
        private DirAttribute folderAttribute;

        /// <summary>
        /// Directory access password, is the directory password, if you want to access the directory, you must know this password
        /// </summary>
        public String FolderPassword
        {
            get { return folderPassword; }
            set { folderPassword = value; }
        }

        /// <summary>
        /// Directory Permissions
        /// </summary>
        public DirAttribute FolderAttribute
        {
            get { return folderAttribute; }
            set { folderAttribute = value; }
        }
        private String account;
        /// <summary>
        /// The account that owns the directory.
        /// </summary>
        public String Account
        {
            get { return account; }
            set { account = value; }
        }
        private String limits;
        /// <summary>
        /// Access permissions of the directory
        /// </summary>
        public String Limits
        {
            get { return limits; }
            set { limits = value; }
        }
    }
}
