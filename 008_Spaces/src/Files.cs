/*
 * Static file facade. Most methods forward straight to SpacesDataProvider.Instance(). The
 * newest-files view comes from Cacher. Create and update run the name and description through
 * Formatter.FilterBadWords before they reach the provider. Remove, GetPictrues and GetMusicFiles
 * work only on lists the caller already holds: Remove changes the list in place, while the other
 * two build new lists by checking the file extension or the MusicLink attribute.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace Spaces
{
    /// <summary>
    /// 文件管理类
    /// </summary>
    public static class Files
    {
        /// <summary>
        /// 根据关键字查找文件列表
        /// </summary>
        /// <param name="query">文件查询参数对象</param>
        /// <returns>文件列表</returns>
        public static List<UserFile> GetPageByTag(PageQuery query)
        {
            // The provider runs the whole tag search and paging; this method adds no logic of its
            // own.
            return SpacesDataProvider.Instance().GetFilePageByTag(query);
        }    

        /// <summary>
        /// 根据查询参数查找文件
        /// </summary>
        /// <param name="query">文件查询参数对象</param>
        /// <returns>文件列表</returns>
        public static List<UserFile> SearchFiles(FileQuery query)
        {
            return SpacesDataProvider.Instance().SearchFiles(query);
        }
        
        /// <summary>
        /// 获取最新文件列表
        /// </summary>
        /// <param name="count">数量</param>
        /// <returns>文件视图</returns>
        public static DataView GetNewFiles(int count)
        {
            // Served by Cacher rather than by the provider directly. The result is a DataView, not
            // a list of UserFile objects.
            return Cacher.GetNewFiles(count);
        }

        /// <summary>
        /// 创建文件
        /// </summary>
        /// <param name="uf">特定类型的文件对象</param>
        /// <returns>文件ID</returns>
        public static int CreateFile(UserFile uf)
        {
             // Name and Description are filtered and written back onto the caller's object before
             // it is stored, so the caller sees the filtered text afterwards.
             uf.Name = Formatter.FilterBadWords(uf.Name);
             uf.Description = Formatter.FilterBadWords(uf.Description);
             return SpacesDataProvider.Instance().CreateFile(uf);
        }

        /// <summary>
        /// 更新文件
        /// </summary>
        /// <param name="uf">文件对象</param>
        public static void UpdateFile(UserFile uf)
        {
             // The same filtering as CreateFile, so edits cannot bring back words that creation
             // would have filtered.
             uf.Name = Formatter.FilterBadWords(uf.Name);
             uf.Description = Formatter.FilterBadWords(uf.Description);
             SpacesDataProvider.Instance().UpdateFile(uf);
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="fileID">文件ID</param>
        public static void DelFile(int fileID)
        {
            SpacesDataProvider.Instance().DelFile(fileID);
        }

        /// <summary>
        /// 批量删除文件
        /// </summary>
        /// <param name="IDs">文件ID数组</param>
        public static void DelFiles(List<int> IDs)
        {
            SpacesDataProvider.Instance().DelFiles(IDs);
        }

        /// <summary>
        /// 获得文件
        /// </summary>
        /// <param name="fileID">文件ID</param>
        /// <returns>文件</returns>
        public static UserFile GetFile(int fileID)
        {
            return SpacesDataProvider.Instance().GetFile(fileID);
        }

        /// <summary>
        /// 获取文件（夹）列表，不包括根目录和其他非文件类型项
        /// </summary>
        /// <param name="directoryID">目录ID</param>
        /// <returns>文件列表</returns>
        public static List<UserFile> GetFiles(int directoryID)
        {
            return SpacesDataProvider.Instance().GetFiles(directoryID);
        }

        /// <summary>
        /// 批量创建文件
        /// </summary>
        /// <param name="list">文件列表</param>
        public static void CreateFiles(List<UserFile> list)
        {
            // Unlike CreateFile, the batch path sends the list to the provider without running
            // FilterBadWords on each item.
            SpacesDataProvider.Instance().CreateFiles(list);
        }

        /// <summary>
        /// 自定义SQL语句查询文件
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <returns>文件列表</returns>
        public static List<UserFile> GetFilesBySql(string sql)
        {
            // The SQL text goes to the provider unchanged.
            return SpacesDataProvider.Instance().GetFilesBySql(sql);
        }

        /// <summary>
        /// 获取用户网盘
        /// </summary>
        /// <param name="folderID">文件夹ID</param>
        /// <returns>用户网盘</returns>
        public static UserDisk GetUserDisk(int folderID)
        {
            return SpacesDataProvider.Instance().GetUserDisk(folderID);
        }

        /// <summary>
        /// 获取音乐盒内文件
        /// </summary>
        /// <param name="parentID">文件ID</param>
        /// <returns>音乐盒内文件列表</returns>
        public static List<UserFile> GetMusicBox(int parentID)
        {
            // Passes the configured DefaultMusic value and 10 to GetDefaultRes, together with the
            // parent ID.
            return SpacesDataProvider.Instance().GetDefaultRes(parentID, Config.GetConfig().DefaultMusic, 10);
        }

        /// <summary>
        /// 根据名称在父目录下搜索
        /// </summary>
        /// <param name="parentID">父文件夹ID</param>
        /// <param name="directory">文件名称</param>
        /// <returns>用户网盘</returns>
        public static UserDisk GetUserDiskByName(int parentID, string directory)
        {
            return SpacesDataProvider.Instance().GetUserDiskByName(parentID, directory);
        }
        /// <summary>
        /// 将指定的文件从文件列表中删除
        /// </summary>
        /// <param name="list">文件列表</param>
        /// <param name="fileID">文件ID</param>
        public static void Remove(List<UserFile> list, int fileID)
        {
            // A null list is a no-op.
            if (list == null)
                return;
            // Only the first file with a matching FileID is removed. The immediate return matters:
            // removing from a List while a foreach is still running would make the next step of
            // the loop throw InvalidOperationException.
            foreach (UserFile file in list)
            {
                if (file.FileID == fileID)
                {
                    list.Remove(file);
                    return;
                }
            }
        }

        /// <summary>
        /// 获取diy换肤中需要的背景图片
        /// </summary>
        /// <param name="list">列表</param>
        /// <returns>图片列表</returns>
        public static List<UserFile> GetPictrues(List<UserFile> list)
        {
            // A new list is always returned, empty for a null input, and the input list is never
            // changed.
            List<UserFile> newlist = new List<UserFile>();
            if (list == null)
            {
                return newlist;
            }
            foreach (UserFile file in list)
            {
                // The check uses SourceName, not Name.
                if (CheckPictrueFile(file.SourceName))
                    newlist.Add(file);
            }
            return newlist;
        }

        private static bool CheckPictrueFile(string fileName)
        {
            bool flag = false;
            // Path.GetExtension keeps the leading dot and ToLower makes the match
            // case-insensitive. For example, "bg.Photo.JPEG" gives ".jpeg", which matches; a name
            // with no extension gives "", which falls to default and returns false.
            string fileExt = Path.GetExtension(fileName).ToLower();
            switch (fileExt)
            {
                case ".jpg":
                case ".jpeg":
                case ".png":
                case ".bmp":
                case ".fit":
                case ".gif":
                    flag = true;
                    break;
                default:
                    break;
            }
            return flag;
        }

        /// <summary>
        /// 获取diy换肤中需要的背景音乐
        /// </summary>
        /// <param name="list">列表</param>
        /// <returns>音乐列表</returns>
        public static List<UserFile> GetMusicFiles(List<UserFile> list)
        {
            List<UserFile> newlist = new List<UserFile>();
            if (list == null)
            {
                return newlist;
            }
            foreach (UserFile file in list)
            {
                // A file marked FileAttribute.MusicLink is kept whatever its extension, so links
                // with no audio extension still appear.
                if (CheckMusicFile(file.SourceName) || file.Attribute == FileAttribute.MusicLink)
                    newlist.Add(file);
            }
            return newlist;
        }

        /// <summary>
        /// 检查是否为音乐文件
        /// </summary>
        /// <param name="fileName">文件名称</param>
        /// <returns>是否是音乐文件</returns>
        public static bool CheckMusicFile(string fileName)
        {
            bool flag = false;
            // The same extension rule as the picture check. For example, "Song.MP3" gives ".mp3",
            // which matches. Only the ten extensions listed count.
            string fileExt = Path.GetExtension(fileName).ToLower();
            switch (fileExt)
            {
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
                    flag = true;
                    break;
                default:
                    break;
            }
            return flag;
        }

    }
}
