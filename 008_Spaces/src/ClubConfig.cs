/*
 * Holds an images path and an images URL as plain get/set properties, with no checks or defaults.
 */
namespace Spaces
{
	/// <summary>
	/// 频道配置
	/// </summary>
	public class ClubConfig
	{
		private string imagesPath;

		public string ImagesPath
		{
			get { return imagesPath; }
			set { imagesPath = value; }
		}
		private string imagesUrl;

		public string ImagesUrl
		{
			get { return imagesUrl; }
			set { imagesUrl = value; }
		}

		public ClubConfig()
		{
           
		}
	}
}
