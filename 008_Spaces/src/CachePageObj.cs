/*
 * Holds one page of cached results: the page's items and a total record count that may exceed the
 * page size.
 */
using System.Collections.Generic;

namespace Spaces
{
    /// <summary>
    /// 缓存页面对象，包含附加的查询数量信息
    /// </summary>
	public class CachePageObj<T>
	{
		public int TotalRecords;
		public IList<T> Data;

		public CachePageObj()
		{
		}
	
		public CachePageObj(int count, IList<T> data)
		{
			TotalRecords = count;
			this.Data = data;
		}
	}
}
