/*
 * Describes one skin: its name, title, style, default layout, outline map, description, owning
 * application type, allowed user groups, and the rows of module cells that form its page layout.
 * Themes fills these values from XML through the setters and through the Rows and AllowGroup
 * lists. ModuleExists searches the rows for a module name. Clone builds a new Theme carrying the
 * identifying fields and separately cloned rows.
 */
using System;
using System.Collections.Generic;

namespace Spaces
{
    public class Theme : ITheme,ICloneable
    {
        public bool IsDefault
        {
            get { return isDefault; }
            set { isDefault = value; }
        }

        #region style

        /// <summary>
        /// Stays null, since nothing in this class assigns it.
        /// </summary>
        List<Style> styles = null;

        public List<Style> Styles
        {
            get { return styles; }
        }

        #endregion

        private string name;
        private bool dynamic;
        private string style;
        private string title;
        private string layout;
        private string outlineMap;
        private List<string> enableModules;
        private string description;
   
        /// <summary>
        /// Rows of layout cells. The getter hands out this live list, so callers add rows to it
        /// directly and RowCount reflects that at once.
        /// </summary>
        private List<ThemeRow> rows;

        /// <summary>
        /// 用户组
        /// </summary>
        private List<int> allowGroup;

        /// <summary>
        /// css路径模板
        /// </summary>
        private string urlPath;

        public string UrlPath
        {
            get { return urlPath; }
            set { urlPath = value; }
        }

        public List<int> AllowGroup
        {
            get { return allowGroup; }
        }
        /// <summary>
        /// Stays false unless the theme file marks the theme as default.
        /// </summary>
        bool isDefault = false;
        /// <summary>
        /// 皮肤归属模块
        /// </summary>
        ApplicationType applicationType = ApplicationType.Spaces;

        public Theme()
        {
            enableModules = new List<string>();
            rows = new List<ThemeRow>();
            allowGroup = new List<int>();
        }

        public ApplicationType ApplicationType
        {
            get { return applicationType; }
            set { applicationType = value; }
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one leaves allowGroup null, so AllowGroup
        /// returns null for themes built this way.
        /// </summary>
        public Theme(ApplicationType type)
        {
            enableModules = new List<string>();
            rows = new List<ThemeRow>();
            this.ApplicationType = type;
        }


        public string Layout
        {
            get
            {
                return layout;
            }
            set
            {
                layout = value;
            }
        }

        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public bool Dynamic
        {
            get
            {
                return dynamic;
            }
            set
            {
                dynamic = value;
            }
        }


        public List<ThemeRow> Rows
        {
            get { return rows; }
        }

        public int RowCount
        {
            get { return rows.Count; }
        }


        /// <summary>
        /// ID of this style
        /// </summary>
        public string Style
        {
            get
            {
                return style;
            }
            set
            {
                style = value;
            }
        }

        /// <summary>
        /// id of default outline map
        /// </summary>
        public string OutlineMap
        {
            get
            {
                return outlineMap;
            }
            set
            {
                outlineMap = value;
            }
        }

        public List<string> EnableModules
        {
            get { return enableModules; }
        }

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

		/// <summary>
		/// 判断模块是否存在
		/// </summary>
		public bool ModuleExists(string moduleName)
		{
			// Cell names are trimmed and lower-cased, but the argument is only lower-cased. A cell
			// " Blog " matches "blog", while the argument " blog" matches nothing. A null argument
			// or cell name throws.
			foreach(ThemeRow row in rows)
			{
				foreach(ThemeCell cell in row.Cells)
				{
					if(cell.ModuleName.Trim().ToLower()==moduleName.ToLower())
						return true;
				}
			}
			return false;
		}

        public object Clone()
        {
            // Copies only name, title, application type, style and rows. Other fields keep what
            // new Theme() gives them; for example, Layout is null and IsDefault is false.
            Theme theme = new Theme();
            theme.name = this.name;
            theme.title = this.title;
            theme.ApplicationType = this.ApplicationType;
            theme.style = this.style;
            foreach (ThemeRow row in this.rows)
            {
                // Each row goes through ThemeRow.Clone into the new theme's own list, so adding or
                // removing rows on the copy leaves this theme's list unchanged.
                theme.rows.Add((ThemeRow)row.Clone());
            }
            return theme;
        }
    }
}
