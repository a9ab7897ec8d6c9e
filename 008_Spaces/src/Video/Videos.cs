/*
 * Static service for video records. CreateVideo converts an upload to .flv and grabs a thumbnail
 * into a per-account folder under the default server's physical path, then fills in the Video and
 * stores it. DelVideo removes the two files and then the database row. The other members pass
 * straight through to SpacesDataProvider.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Spaces.Video
{
    public static class Videos
    {
        
        public static void CreateVideo(Video v)
        {
            VideoServer server = VideoConfig.GetVideoConfig().DefaultServer;
            //先获得文件名
            string fname = DateTime.Now.ToFileTime().ToString ();
            string savename = fname + ".flv";
            string pfname = fname + ".jpg"; 

            string savepath = string.Format("{0}\\{1}",server.PhysicalPath,v.Account);
            // The picture folder is the same path as the video folder, so both files land
            // together.
            string picpath = string.Format("{0}\\{1}", server.PhysicalPath,  v.Account );

            // Runs before any folder is created. An empty account gives the physical path itself,
            // which IsUnderFolder rejects, so that also throws.
            if (!IsUnderFolder(server.PhysicalPath, savepath))
                throw new ArgumentException("account");

            if (!System.IO.Directory.Exists(savepath)) System.IO.Directory.CreateDirectory(savepath);
            if (!System.IO.Directory.Exists(picpath)) System.IO.Directory.CreateDirectory(picpath);
            //转换 并保存文件
            savepath = Path.Combine(savepath, savename);
            picpath = Path.Combine(picpath, pfname);
            FFMpeg ff = new FFMpeg(v.InputFile, savepath, picpath);
            ff.MakeFile();
            // MakePic starts the thumbnail process without waiting, so the .jpg may not exist yet
            // when the record is saved.
            ff.MakePic();

            v.ServerID = server.ServerID;
            v.FileName = savename;
            v.Image = pfname;
            v.DateAdded = DateTime.Now;
            // Extension is taken from FileName, which always ends in ".flv" here.
            v.Extension=Path.GetExtension (v.FileName);

            SpacesDataProvider.Instance().Video_Create(v);
        }

        public static void AddHits(int videoID)
        {
            SpacesDataProvider.Instance().Video_AddHits(videoID);
        }
        public static Video GetVideo(int videoID)
        {
            return SpacesDataProvider.Instance().Video_Get(videoID);
        }

        public static List<Video> GetVideosByAccount(string account, int count)
        {
            return SpacesDataProvider.Instance().Video_GetVideoByAccount(account, count);
        }

        public static List<Video> GetVideosByAccount(string account)
        {
            // Without a count, at most 200 is asked of the provider.
            return GetVideosByAccount(account, 200);
        }
        public static void UpdateVideo(Video v)
        {
            SpacesDataProvider.Instance().Video_Update(v);
        }

        public static List<Video> Search(VideoQuery query)
        {
            return SpacesDataProvider.Instance().Video_Search(query);
        }

        public static void DelVideo(int id)
        {
            // An unknown id returns quietly. For a known id, files are removed before the row, so
            // if a file delete throws, the row remains.
            Video v = GetVideo(id);
            if (v == null) return;
            delVideoFile(v);
            SpacesDataProvider.Instance().Video_Delete(v.VideoID );
        }

        /// <summary>
        /// Same containment test as in Users: the root gets a trailing separator, the root itself
        /// is not counted as inside it, and case is ignored.
        /// </summary>
        private static bool IsUnderFolder(string baseDir, string path)
        {
            string full = Path.GetFullPath(path).TrimEnd('\\', '/');
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "\\" : baseDir).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private static void delVideoFile(Video v)
        {
            // Uses the Video's own OutputFilePath rather than the server path. File.Delete ignores
            // a missing file but throws if the folder is missing.
            File.Delete(Path.Combine(v.OutputFilePath, v.FileName));
            File.Delete(Path.Combine(v.OutputFilePath, v.Image));
        }
        public static  void  DeleteVideoFiles(List<Video> list)
        {
            foreach (Video v in list)
            {
                delVideoFile(v);
            }
        }
    }
}
