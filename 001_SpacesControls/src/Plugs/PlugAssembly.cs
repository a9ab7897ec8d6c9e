namespace Spaces.Controls.Plugs
{
	using System.Collections.Generic;


	/// <summary>
	/// 扩展组件
	/// </summary>
	public class PlugAssembly
	{
		private string assemblyName;
		private List<Module> modules;
		
		/// <summary>
		/// 模块列表
		/// </summary>
		public List<Module> Modules
		{
			// Returns the list itself, so callers can change it in place.
			get { return this.modules; }
		}

		/// <summary>
		/// 初始化扩展组件
		/// </summary>
		/// <param name="assembly">扩展组件DLL</param>
		public PlugAssembly(string assembly)
		{
		}

	}
}
