namespace Spaces
{
	/// <summary>
	/// User Style info object
	/// </summary>
	public class Style
	{
		private string styleID;
		private string title;
		private string image;

		/// <summary>
		/// Initializes a new instance of the Style class.
		/// </summary>
		public Style(string id, string _title, string _image)
		{
			this.styleID = id;
			this.title = _title;
			this.image = _image;
		}

		public string StyleID
		{
			get{ return styleID;}
		}

		public string Title
		{
			get{ return this.title;}
		}

		public string Image
		{
			get{ return this.image;}
		}
	}
}
