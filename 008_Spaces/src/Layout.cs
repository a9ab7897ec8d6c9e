/*
 * Holds page layout data as serializable classes. Layout is a plain holder of theme, style, name
 * and ThemeRow rows, while UserLayout converts to and from byte arrays with BinaryFormatter
 * through implicit operators. Building from bytes and Clone both fill a new list by calling
 * ThemeRow.Clone on each row rather than reusing the source list.
 */
using System;
using System.Collections.Generic;
namespace Spaces
{
	[Serializable]
    public class Layout
    {
		string theme;
		List<ThemeRow> rows=new List<ThemeRow>();
		string style;
		string layout;
        public string Name
        {
            get { return layout; }
            set { layout = value; }
        }

		public string Theme{get{return theme;}set{theme=value;}}
		public List<ThemeRow> Rows{get{return rows;}set{rows=value;}}
		public string Style{get{return style;}set{style=value;}}

    }
	
	
	[Serializable]
	public class UserLayout:ICloneable
	{
        /// <summary>
        /// Deserializes through the implicit operator below; an empty array, or one that fails to
        /// deserialize, gives null and leaves this object with an empty row list and null strings.
        /// </summary>
        public UserLayout(byte[] serialized)
        {
            UserLayout ul = (UserLayout)serialized;
            if (ul == null)
            {
                this.rows = new List<ThemeRow>();
                return;
            }

            this.layout = ul.Layout;
            this.rows = new List<ThemeRow>();

            foreach (ThemeRow row in ul.Rows)
                Rows.Add((ThemeRow)row.Clone());

            this.style = ul.Style;
            this.theme = ul.Theme;
        }
        public byte[] ToBytes()
        {
            return (byte[])this;
        }
        string theme;
        List<ThemeRow> rows;
        string style;
        string layout;

        public string Layout
        {
            get { return layout; }
            set { layout = value; }
        }

		public string Theme{get{return theme;}set{theme=value;}}
		public List<ThemeRow> Rows{get{return rows;}set{rows=value;}}
        public string Style { get { return style; } set { style = value; } }
        /// <summary>
        /// Starting with an empty list lets Clone add rows to ul2.Rows directly.
        /// </summary>
        public UserLayout()
        {
            rows = new List<ThemeRow>();
        }

        public static implicit operator byte[](UserLayout layout)
        {
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf
                = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            System.IO.MemoryStream ms = new System.IO.MemoryStream();

            bf.Serialize(ms, layout);
            // Rewinds after writing so Read copies the whole stream from the start into a buffer
            // of its exact length.
            ms.Position = 0;
            byte[] buf = new byte[ms.Length];

            ms.Read(buf, 0, buf.Length);
            ms.Close();
            return buf;
        }

        public static implicit operator UserLayout(byte[] serialized)
        {
            UserLayout ul = null;
            // An empty array returns null without deserializing; a null array throws on Length.
            if (serialized.Length == 0)
                return ul;
            try
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf
                    = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                System.IO.MemoryStream ms = new System.IO.MemoryStream();

                ms.Write(serialized, 0, serialized.Length);
                ms.Position = 0;

                // Any exception from deserializing or the cast is swallowed by the catch below, so
                // corrupt input also comes back as null.
                ul = (UserLayout)bf.Deserialize(ms);
                ms.Close();
            }
            catch
            {
            }
            return ul;
        }
        #region ICloneable 成员

        public object Clone()
        {
            UserLayout ul2 = new UserLayout();
            ul2.Layout = layout;
            foreach (ThemeRow row in Rows)
                ul2.Rows.Add((ThemeRow)row.Clone());
            ul2.Style = style;
            ul2.Theme = theme;
            return ul2;
        }

        #endregion
    }
}
