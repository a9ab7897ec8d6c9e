using System;

namespace Spaces
{
    /// <summary>
    /// 相册。
    /// </summary>
    public class PhotoCategory
    {
        public int ID { get; set; }
        public string Account { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Small picture of the cover photo; BigImage is its full-size image.
        /// </summary>
        public string Image { get; set; }
        public string BigImage { get; set; }
        public string Limits { get; set; }
        public string Password { get; set; }
        public int MainPhotoID { get; set; }
        public int NumPhotos { get; set; }
        public DateTime Created { get; set; }
        public DateTime Updated { get; set; }
    }
}
