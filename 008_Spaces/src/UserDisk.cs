/*
 * Keeps one user's files and folders in memory, with a current-folder reference and a total of
 * file sizes.
 */
using System.Collections.Generic;

using Spaces.Core;

namespace Spaces
{
    /// <summary>
    /// Disk类型
    /// </summary>
    public class UserDisk
    {
        private List<UserFile> files;
        private List<UserDirectory> folders;
        private UserDirectory currentFolder;

        /// <summary>
        /// Both lists are created here, so the counts and GetAllFileSize work on an empty disk.
        /// currentFolder stays null until it is set.
        /// </summary>
        public UserDisk()
        {
            files = new List<UserFile>();
            folders = new List<UserDirectory>();
        }

        public UserDirectory CurrentFolder
        { 
            get { return currentFolder; }
            set { currentFolder = value; }
        }

        public int FileCount
        {
            get { return files.Count; }
        }

        public int FolderCount
        {
            get { return folders.Count; }
        }

        /// <summary>
        /// Returns the live list, so files added through it show up in FileCount and
        /// GetAllFileSize.
        /// </summary>
        public List<UserFile> Files
        {
            get { return files; }
        }


        public List<UserDirectory> Folders
        {
            get { return folders; }
        }


        /// <summary>
        /// Sums FileSize into a long and widens it to double on return. An empty disk gives 0.
        /// </summary>
        public double GetAllFileSize()
        {
            long i = 0;
            foreach (UserFile file in files)
            {
                i += file.FileSize;
            }
            return i;
        }
    }
}
