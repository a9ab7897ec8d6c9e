/*
 * Reads video server settings from video.config under the system file path: the ffmpeg path and a
 * list of servers. Each server has an ID, name, address, physical path, optional credentials,
 * protocol and default flag. A VideoConfig instance loads itself in the constructor and registers
 * in IFCache under a fixed key with a dependency on the file, so GetVideoConfig serves the cached
 * copy until the file changes. Lookups by ID scan the list in order, and DefaultServer picks the
 * first server marked default.
 */
using System;
using System.Collections.Generic;
using System.Web.Caching;
using System.Xml;
using Spaces.Enum;
namespace Spaces.Video
{
    public class VideoConfig
    {

        const string cacheKey = "if_VideoConfig";

        string ffmpegPath;

        public string FFMpegPath
        {
            get { return ffmpegPath; }
        }

        List<VideoServer> servers = new List<VideoServer>();

        /// <summary>
        /// 视频服务器组
        /// </summary>
        public List<VideoServer> Servers
        {
            get { return servers; }
        }

        public VideoConfig()
        {
            loadServers();
        }

        public static VideoServer GetServer(int id)
        {
            return GetVideoConfig().GetVideoSever(id);
        }

        public static VideoConfig GetVideoConfig()
        {
            // A miss builds a new instance, which caches itself in loadServers; this method itself
            // inserts nothing.
            VideoConfig item = IFCache.Get(cacheKey) as VideoConfig;
            if (item == null)
            {
                item = new VideoConfig();
            }
            return item;
        }

        public VideoServer this[int id]
        {
            get
            {
                return GetVideoSever(id);
            }
        }

        /// <summary>
        /// Linear scan that returns the first server with that ID, or null when none matches. A
        /// later entry with a duplicate ID is never returned.
        /// </summary>
        public VideoServer GetVideoSever(int id)
        {
            foreach (VideoServer s in servers)
                if (s.ServerID == id)
                    return s;
            return null;
        }

        private void loadServers()
        {
            string file = "/video.config";

            string dataFilePath = System.Web.HttpContext.Current.Server.MapPath(Globals.SystemFilePath + file);

            XmlDocument doc = new XmlDocument();
            doc.Load(dataFilePath);

            XmlNode root = doc.SelectSingleNode("root");

            XmlNode settingsNode = root.SelectSingleNode("settings");
            // root, settings and ffmpegPath must all exist, or a null reference throws while
            // loading.
            ffmpegPath = settingsNode["ffmpegPath"].InnerText;

            XmlNode serversNode = root.SelectSingleNode("servers");

            VideoServer server;
            XmlAttributeCollection atts;
            foreach (XmlNode node in serversNode.ChildNodes)
            { // "servers/server"
                if (node.NodeType == XmlNodeType.Comment)
                {
                    continue;
                }
                server = new VideoServer();

                server.ServerName = node.InnerText;
                server.IsDefault = false;

                atts = node.Attributes;
                // id must be an integer, or int.Parse throws. address, physicalPath and protocol
                // are required, while username and password are optional.
                server.ServerID = int.Parse(atts["id"].Value);
                if (atts["default"] != null)
                {
                    // Only the value true, in any letter case, marks the default; any other value
                    // leaves it false.
                    if (atts["default"].Value.ToLower() == "true")
                        server.IsDefault = true;
                    
                }
                server.Address = atts["address"].Value;
                server.PhysicalPath = atts["physicalPath"].Value;
                if (atts["username"] != null)
                {
                    server.Username = atts["username"].InnerText;
                }
                if (atts["password"] != null)
                {
                    server.Password = atts["password"].Value;
                }
                server.SetProtocolType(atts["protocol"].Value);
                servers.Add(server);
            }

            CacheDependency dp = new CacheDependency(dataFilePath);
            // Registered under the fixed key with a file dependency, so editing video.config drops
            // the cached configuration.
            IFCache.Max(cacheKey, this, dp);
        }

        /// <summary>
        /// 系统默认服务器组
        /// </summary>
        public VideoServer DefaultServer
        {
            get
            {
                foreach (VideoServer s in servers)
                {
                    if (s.IsDefault)
                        return s;
                }
                // When no server is marked default, reading this property throws
                // ApplicationException instead of returning null.
                throw new ApplicationException("请设置默认视频服务器组!");
            }
        }




    }

    public class MpegUtils
    {
        public MpegUtils()
        {
        }

    }
}
