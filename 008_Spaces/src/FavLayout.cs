/*
 * Represents one saved layout favorite for an account: an ID, name, theme, flag and a UserLayout
 * object. FavDated is set to the current local time whenever an instance is created. The layout
 * moves to and from a byte array with BinaryFormatter. SerializeLayout writes the whole object
 * graph, and DeserializeLayout reads it back through a nested SerializationBinder that resolves
 * only types from UserLayout's assembly or a fixed set of core-library types.
 */
using System;
using Spaces;
using System.Data.SqlClient;
using System.Runtime.Serialization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Spaces
{
	public class FavLayout
	{
		private int id;
		private string account;
		private string name;
		private string theme;
		private UserLayout layout;
		private DateTime favDated;
		private FavoriteFlag favoriteFlag;
			
		
		/// <summary>
		/// 不需要客户端设置的所有收藏的属性
		/// </summary>
		public FavLayout(int _id, string _account, string _name,string _theme, FavoriteFlag flag,UserLayout _layout)
		{
			this.id = _id;
			this.account = _account;
			this.name = _name;
			this.theme = _theme;
			this.favoriteFlag = flag;
			this.layout = _layout;
			this.favDated = DateTime.Now;
			
            
		}

		public FavLayout()
		{
			this.favDated = DateTime.Now;
		}

		public int ID
		{
			get{ return id;}
			set{ id = value;}
		}

		public string Account 
		{
			get{ return account;}
			set{ account = value;}
		}

		public string Name 
		{
			get{ return name;}
			set{ name = value;}
		}

        public string Theme
        {
            get { return theme; }
            set { theme = value; }
        }

		public UserLayout Layout
		{
			get{ return layout;}
			set{ layout = value;}
		}

		public DateTime FavDated 
		{
			get{ return favDated;}
			set{ favDated = value;}
		}

		public FavoriteFlag FavoriteFlag 
		{
			get{ return favoriteFlag;}
			set{ favoriteFlag = value;}
		}


		/// <summary>
		/// Serializes the layout graph into a memory stream, rewinds it and copies its full length
		/// into a new array.
		/// </summary>
		public byte[] SerializeLayout()
		{
			BinaryFormatter b = new BinaryFormatter();
			MemoryStream m = new MemoryStream();

			b.Serialize(m, this.layout);
			m.Position = 0; 
			byte[] rst = new byte[m.Length];
			m.Read(rst, 0, rst.Length);
			m.Close();
			return rst;
		}

		
		
		public void DeserializeLayout(byte[] serialized)
		{

            
            
			// An empty array leaves the current layout untouched. A null array throws here, before
			// the try.
			if (serialized.Length == 0)
			{
			}
			else
			{
                // Any failure, including a type the binder rejects, is caught and ignored, so
                // layout keeps its previous value instead of being replaced.
                try
                {

                    BinaryFormatter b = new BinaryFormatter();
                    b.Binder = new LayoutBinder();
                    MemoryStream m = new MemoryStream();

                    m.Write(serialized, 0, serialized.Length);
                    m.Position = 0;
                    layout = (UserLayout)b.Deserialize(m);
                    m.Close();
                }
                catch
                {
                }
			}
		
		}

		private sealed class LayoutBinder : SerializationBinder
		{
			/// <summary>
			/// Looks up the assembly-qualified name without throwing on lookup failure. An
			/// unresolved or disallowed type stops deserialization with SerializationException.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				Type type = Type.GetType(typeName + ", " + assemblyName, false);
				if (type != null && IsAllowed(type))
					return type;
				throw new SerializationException("Type not allowed: " + typeName);
			}

			/// <summary>
			/// Arrays are judged by their element type, recursively, so int[][] reduces to int.
			/// Types from UserLayout's assembly pass. Of core-library types, only primitives,
			/// enums, string, DateTime, decimal, Guid, TimeSpan, Nullable&lt;&gt; and types in the
			/// System.Collections namespaces pass.
			/// </summary>
			private static bool IsAllowed(Type type)
			{
				if (type.IsArray)
					return IsAllowed(type.GetElementType());
				if (type.Assembly == typeof(UserLayout).Assembly)
					return true;
				if (type.Assembly != typeof(object).Assembly)
					return false;
				return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(DateTime)
					|| type == typeof(decimal) || type == typeof(Guid) || type == typeof(TimeSpan)
					|| (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
					|| type.Namespace == "System.Collections.Generic" || type.Namespace == "System.Collections";
			}
		}
		
	}

}
