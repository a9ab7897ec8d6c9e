using System;
using System.Collections.Generic;

namespace Spaces
{
	[Serializable()]
	public class ThemeRow:ICloneable
	{
		private List<ThemeCell> cells;

		/// <summary>
		/// There is no setter; both constructors create the list, so it is never null.
		/// </summary>
		public List<ThemeCell> Cells
		{
			get { return cells; }
		}
		private bool enableDynamic;

		public bool EnableDynamic
		{
			get { return enableDynamic; }
			set { enableDynamic = value; }
		}

		public ThemeRow(bool _enableDynamic)
		{
			this.cells = new List<ThemeCell>();
			this.enableDynamic = _enableDynamic;
		}

		public ThemeRow()
		{
			this.cells = new List<ThemeCell>();
		}

		public void Add(ThemeCell cell)
		{
			cells.Add(cell);
		}

		public void Remove(ThemeCell cell)
		{
			cells.Remove(cell);
		}

		public void Remove(string moduleName)
		{
			// The match ignores case and removes only the first matching cell. The early return is
			// needed, because the enumerator would throw once the list changes.
			foreach (ThemeCell cell in cells)
			{
				if (cell.ModuleName.ToLower() == moduleName.ToLower())
				{
					cells.Remove(cell);
					return;
				}
			}
		}

		public object Clone()
		{
			// Cells are cloned one by one, so edits to the copy leave this row untouched.
			ThemeRow row = new ThemeRow();
			row.enableDynamic = this.enableDynamic;
			foreach (ThemeCell cell in this.cells)
				row.Add((ThemeCell)cell.Clone());
			return row;
		}
	}
}
