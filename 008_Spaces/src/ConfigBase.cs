/*
 * Base for configuration objects: the application type is fixed when the object is built, while
 * the layout can be set afterwards and is searched by ModuleExists.
 */
using System;

namespace Spaces
{
	/// <summary>
	/// 提供系统所有配置类的基类
	/// </summary>
	public class ConfigBase : IConfig
	{
		#region 成员

		private ApplicationType _applicationType;
		private UserLayout _layout;

		#endregion

		#region 属性

		public ApplicationType ApplicationType
		{
			get
			{
				return _applicationType;
			}
		}

		#endregion
		
		/// <summary>
		/// 构造
		/// </summary>
		public ConfigBase(ApplicationType type)
		{
			_applicationType = type;
		}

        #region IConfig 成员

        public UserLayout Layout
        {
            get
            {
                return _layout;
            }
            set
            {
                _layout = value;
            }
        }

		/// <summary>
		/// Returns false when no layout or rows are set. Otherwise it scans every cell and compares
		/// names ignoring case, trimming only the cell's name: a cell named " Blog " matches
		/// "blog", but the argument " blog" does not.
		/// </summary>
		public virtual bool ModuleExists(string moduleName)
		{
			if (_layout == null || _layout.Rows == null)
				return false;
			
			foreach (ThemeRow tr in _layout.Rows)
			{
				foreach (ThemeCell tc in tr.Cells)
				{
					if (tc.ModuleName.Trim().ToLower() == moduleName.ToLower())
						return true;
				}
			}
			return false;
		}
        #endregion
    }
}
