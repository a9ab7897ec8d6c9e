/*
 * One module cell of a layout row: a module name with an optional parameter, marked Serializable
 * so it is stored with the user's layout.
 */
using System;

namespace Spaces
{
    /// <summary>
    /// 布局行中的一个模块格。Serialized with the user layout, so it keeps plain fields.
    /// </summary>
    [Serializable()]
    public class ThemeCell : ICloneable
    {
        private string moduleName;
        private string parameter;

        public ThemeCell()
        {
        }

        /// <summary>
        /// The parameter stays null here.
        /// </summary>
        public ThemeCell(string _moduleName)
        {
            this.moduleName = _moduleName;
        }

        public ThemeCell(string _moduleName, string _parameter)
        {
            this.moduleName = _moduleName;
            this.parameter = _parameter;
        }

        public string ModuleName
        {
            get { return moduleName; }
            set { moduleName = value; }
        }

        public string Parameter
        {
            get { return parameter; }
            set { parameter = value; }
        }

        /// <summary>
        /// The copy gets both strings; since strings are immutable, it shares no changeable state
        /// with the original.
        /// </summary>
        public object Clone()
        {
            return new ThemeCell(moduleName, parameter);
        }
    }
}
