using System;
using System.Web;

namespace Spaces
{
	/// <summary>
	/// Marks a method whose string result FilterRealProxy passes through FilterHandler with this
	/// FilterType.
	/// </summary>
	public class StringFilter : Attribute
	{
		protected FilterType _filterType;
		public StringFilter(FilterType filterType)
		{
			_filterType = filterType;
		}
		public FilterType FilterType
		{
			get
			{
				return _filterType;
			}
		}
	}
}
