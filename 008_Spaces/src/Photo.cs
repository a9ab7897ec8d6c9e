/*
 * Describes one stored photo: its file names, size, owner account, category and sort position. Web
 * URLs and disk paths are built on every read from the current Config together with account,
 * category and file name. It supplies two orderings by SortOrder: CompareTo sorts descending and
 * Compare sorts ascending.
 */
using System;
using System.Collections.Generic;

namespace Spaces
{
	/// <summary>
	/// 图片类。
	/// </summary>
	public class Photo:IComparable<Photo>,IComparer<Photo>
	{
		private int photoID;
		private int categoryID;
		private string limits;
		private string password;
		private string image;
		private string title;
		private string smallPic;
		private int size;
		private int width;
		private int height;
		private string detail;
		private DateTime created;
		private bool isCover;
		private int sortOrder;
		private string account;

		public string Account
		{
			get { return account; }
			set { account = value; }
		}

		/// <summary>
		/// Starts as an empty list, so Tags is non-null unless null is assigned.
		/// </summary>
		private List<string> tags = new List<string>();

		public List<string> Tags
		{
			get { return tags; }
			set { tags = value; }
		}

		public int SortOrder
		{
			get { return sortOrder; }
			set { sortOrder = value; }
		}

		public bool IsCover
		{
			get { return isCover; }
			set { isCover = value; }
		}

		public int PhotoID
		{
			get { return photoID; }
			set { photoID = value; }
		}

		public int CategoryID
		{
			get { return categoryID; }
			set { categoryID = value; }
		}

		public string Limits
		{
			get { return limits; }
			set { limits = value; }
		}

		public string Password
		{
			get { return password; }
			set { password = value; }
		}

		public string Image
		{
			get { return image; }
			set { image = value; }
		}

		public string Title
		{
			get { return title; }
			set { title = value; }
		}

		public string SmallPic
		{
			get { return smallPic; }
			set { smallPic = value; }
		}

		/// <summary>
		/// For account "u1", category 5 and image "a.jpg" this gives "{PhotosUrl}/u1/5/a.jpg".
		/// SmallImageUrl adds a "small" folder and uses SmallPic instead, giving
		/// "{PhotosUrl}/u1/5/small/{SmallPic}".
		/// </summary>
		public string ImageUrl
		{
			get
			{
				return string.Format("{0}/{1}/{2}/{3}", Config.GetConfig().PhotosUrl, 
					account, categoryID, image);
			}
		}

		public string SmallImageUrl
		{
			get
			{
				return string.Format("{0}/{1}/{2}/small/{3}", Config.GetConfig().PhotosUrl,
					account, categoryID, smallPic);
			}
		}

		/// <summary>
		/// Same layout as ImageUrl, but rooted at PhotosPath and joined with backslashes for file
		/// system access.
		/// </summary>
		public string ImagePhysicalPath
		{
			get
			{
				return string.Format("{0}\\{1}\\{2}\\{3}", Config.GetConfig().PhotosPath,
					account, categoryID, image);
			}
		}

		public string SmallImagePhysicalPath
		{
			get
			{
				return string.Format("{0}\\{1}\\{2}\\small\\{3}", Config.GetConfig().PhotosPath,
					account, categoryID, smallPic);
			}
		}

		public int Size
		{
			get { return size; }
			set { size = value; }
		}

		public int Width
		{
			get { return width; }
			set { width = value; }
		}

		public int Height
		{
			get { return height; }
			set { height = value; }
		}

		public string Detail
		{
			get { return detail; }
			set { detail = value; }
		}

		public DateTime Created
		{
			get { return created; }
			set { created = value; }
		}



		#region IComparable<Photo> 成员

		/// <summary>
		/// The operands are reversed, so List.Sort() puts higher SortOrder first: orders 1 and 3
		/// sort as 3, 1. A null argument throws ArgumentException.
		/// </summary>
		public int CompareTo(Photo p)
		{
			if (p != null)
			{
				return p.SortOrder.CompareTo(this.sortOrder);
			}
			else
			{
				throw new ArgumentException("Specified object is not of type Photo");
			}
		}

		#endregion

		#region IComparer<Photo> 成员

		/// <summary>
		/// Ascending order, the opposite of CompareTo: Sort(photo) puts orders 3 and 1 as 1, 3.
		/// Either argument being null throws.
		/// </summary>
		public int Compare(Photo x, Photo y)
		{
			if (x == null || y == null)
			{
				throw new ArgumentException("x or y is null");
			}
			else
			{
				return x.SortOrder.CompareTo(y.SortOrder);
			}
		}

		#endregion
	}
}
