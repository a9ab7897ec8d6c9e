namespace Spaces.Video
{
    /// <summary>
    /// 视频服务器，取自 video.config 的 servers/server。
    /// </summary>
    public class VideoServer
    {
        public int ServerID { get; set; }
        public string ServerName { get; set; }
        /// <summary>
        /// Web address of the server's video folder, with or without the http:// prefix.
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        /// Folder the videos are saved to; every account gets a folder below it.
        /// </summary>
        public string PhysicalPath { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public bool IsDefault { get; set; }
        public ProtocolType ProtocolType { get; set; }

        /// <summary>
        /// Address without a trailing slash; a host name gets the http:// prefix.
        /// </summary>
        public string UrlAddress
        {
            get
            {
                string address = Address.TrimEnd('/');
                if (address.StartsWith("/") || address.IndexOf("://") >= 0)
                    return address;
                return "http://" + address;
            }
        }

        /// <summary>
        /// Sets ProtocolType from the protocol attribute ("http" or "ftp", any case).
        /// </summary>
        public void SetProtocolType(string protocol)
        {
            ProtocolType = (ProtocolType)System.Enum.Parse(typeof(ProtocolType), protocol, true);
        }
    }
}
