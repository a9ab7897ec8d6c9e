/*
 * Models one uploaded video and loads it from a data reader. A new Video starts in WaitAudit
 * status with zero hits and replies and an empty tag list. ImageUrl, VideoUrl and OutputFilePath
 * look up the server by ServerID in VideoConfig on every read and combine its address or physical
 * path with the account. DataHelp.LoadVideo fills a Video column by column from the reader's
 * current row.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Spaces.Video
{
	public class Video
	{
		VideoStatus status = VideoStatus.WaitAudit;
		public int size;
		int videoID;
		int serverID;
		string account;
		string title;
		string content;
		string fileName;
		string extension;
		int replyCount = 0;
		int hits = 0;
		SourceType sourceType;
		DateTime dateAdded;
		string image;
        List<string> tags = new List<string>();

		public VideoStatus Status
		{
			get { return this.status; }
			set { this.status = value; }
		}
		public int VideoID
		{
			get { return videoID; }
			set { videoID = value; }
		}
		public int ServerID
		{
			get { return serverID; }
			set { serverID = value; }
		}
		public string Account
		{
			get { return account; }
			set { account = value; }
		}
		public string Title
		{
			get { return title; }
			set { title = value; }
		}
		public string Content
		{
			get { return content; }
			set { content = value; }
		}
		public string FileName
		{
			get { return fileName; }
			set { fileName = value; }
		}
		public string Extension
		{
			get { return extension; }
			set { extension = value; }
		}
		public int ReplyCount
		{
			get { return replyCount; }
			set { replyCount = value; }
		}
		public int Hits
		{
			get { return hits; }
			set { hits = value; }
		}
		public SourceType SourceType
		{
			get { return sourceType; }
			set { sourceType = value; }
		}
		public DateTime DateAdded
		{
			get { return dateAdded; }
			set { dateAdded = value; }
		}
		public string Image
		{
			get { return image; }
			set { image = value; }
		}
        public List<string> Tags
        {
            get { return tags; }
            set { tags = value; }
        }
        /// <summary>
        /// Joins the server's UrlAddress, the account and the image name with slashes; e.g. address
        /// A, account u1 and image p.jpg give "A/u1/p.jpg". VideoUrl does the same with FileName.
        /// </summary>
        public string ImageUrl
        {
            get
            {
                return string.Format("{0}/{1}/{2}",
                    VideoConfig.GetServer(serverID).UrlAddress,
                    account,
                    image
                    );
            }
        }
        public string VideoUrl
        {
            get
            {
                return string.Format("{0}/{1}/{2}",
                    VideoConfig.GetServer(serverID).UrlAddress,
                    account,
                    fileName
                    );
            }
        }
        string inputFile;
        public string InputFile
        {
            get
            {
                return inputFile;
            }
            set
            {
                inputFile = value;
            }
        }
        public string OutputFilePath
        {
            get
            {
                // Path.Combine joins the server's PhysicalPath with the account folder, with no
                // file name added.
                return Path.Combine(
                    VideoConfig.GetServer(serverID).PhysicalPath,
                    account);

            }
        }

	}
    public static class DataHelp
    {
        /// <summary>
        /// Reads the current row only; the caller advances the reader. Direct casts such as
        /// (string) and (int) throw on DBNull, while Content and Extension use as string and so
        /// become null instead.
        /// </summary>
        public static Video LoadVideo(System.Data.IDataReader dr)
        {
            Video video = new Video();
            video.Account = (string)dr["Account"];
            video.Content = dr["Content"] as string;
            video.DateAdded = (DateTime)dr["DateAdded"];
            video.Extension = dr["Extension"] as string;
            video.FileName = (string)dr["FileName"];
            video.Hits = (int)dr["hits"];
            video.ReplyCount = (int)dr["ReplyCount"];
            video.ServerID = (int)dr["ServerID"];
            // The column must hold an int, since it is unboxed before the enum cast; Status below
            // works the same way.
            video.SourceType = (SourceType)(int)dr["SourceType"];
            video.Title = (string)dr["Title"];
            video.VideoID = (int)dr["VideoID"];
            video.Image = (string)dr["Image"];

            video.Status = (VideoStatus)(int)dr["Status"];


            // When the tags column is DBNull the default empty list is kept; otherwise
            // Utils.GetTags parses the string.
            if (dr["tags"] != System.DBNull.Value)
            {
                video.Tags = Spaces.Utils.GetTags((string)dr["Tags"]);
            }
            return video;
        }
    }
}
