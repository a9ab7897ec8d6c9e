/*
 * Reads per-language resource XML files under a root folder into Hashtables, either Message
 * objects keyed by id or strings keyed by the name attribute, and reads a list of supported
 * languages. GetMessage and GetString each build a fresh table through GetResource, which hands it
 * to LoadResource to fill. LoadResource can also be called directly to merge a file into an
 * existing table. A missing or unreadable resource file leaves the table empty or unchanged rather
 * than raising an error.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Collections.Specialized;
namespace LanguagePack
{
	/// <summary>
	/// 资源类型
	/// </summary>
	public enum  ResourceManagerType
	{
		/// <summary>
		/// 文本资源
		/// </summary>
		String,
		/// <summary>
		/// 消息资源
		/// </summary>
		Message
	}

	/// <summary>
	/// 资源管理器类，用于管理系统多语言的资源文件
	/// </summary>
	public class ResourceManager
	{
		/// <summary>
		/// 根据语言获取消息类型的资源
		/// </summary>
		/// <param name="rootPath">根路径</param>
		/// <param name="language">语言</param>
		/// <returns></returns>
		public static Hashtable GetMessage(string rootPath,string language)
		{
			return GetResource(rootPath, ResourceManagerType.Message, language);
		}

		/// <summary>
		/// 根据语言获取文本类型的资源
		/// </summary>
		/// <param name="rootPath">根路径</param>
		/// <param name="language">语言</param>
		/// <returns></returns>
		public static Hashtable GetString(string rootPath,string language)
		{
			return GetResource(rootPath, ResourceManagerType.String, language);
		}

		/// <summary>
		/// 获取系统支持的语言
		/// </summary>
		/// <param name="rootPath">根路径</param>
		/// <returns>系统支持的语言（Key为显示值 Value为语言值）</returns>
		public static NameValueCollection GetSupportedLanguages(string rootPath)
		{
			// Here the list file is languages.xml directly under rootPath, and if it is absent the
			// method throws before any parsing.
			string filePath = rootPath + "\\" + "languages.xml";

			if(!System.IO.File.Exists(filePath))
			{
				throw new ApplicationException("资源文件" + filePath+ "未找到！");
			}
			
			NameValueCollection translationTable = new NameValueCollection();
			
			XmlDocument documentD = new XmlDocument();
			documentD.XmlResolver = null;
			documentD.Load(filePath);

			foreach(XmlNode node in documentD.SelectSingleNode("root").ChildNodes)
			{
				if (node.NodeType != XmlNodeType.Comment)
				{
					// Each entry maps its name attribute (the display text) to its key attribute
					// (the language value). NameValueCollection.Add appends, so a repeated name
					// gives one entry whose values come back joined with commas.
					translationTable.Add(node.Attributes["name"].Value,node.Attributes["key"].Value);
				}
			}
				
			return translationTable;
		}

		/// <summary>
		/// 根据语言资源类型获取资源
		/// </summary>
		/// <param name="rootPath">根路径</param>
		/// <param name="resourceType">资源类型</param>
		/// <param name="language">语言</param>
		/// <returns></returns>
		private static Hashtable GetResource(string rootPath,ResourceManagerType resourceType,string language)
		{
			Hashtable target = new Hashtable();
			LoadResource(rootPath,resourceType, target, language);
			return target;
		}

		/// <summary>
		/// 根据语言加载资源文件
		/// </summary>
		/// <param name="rootPath">根路径</param>
		/// <param name="resourceType">资源类型</param>
		/// <param name="target">资源缓存</param>
		/// <param name="language">语言（资源文件所在的子目录）</param>
		public static void LoadResource(string rootPath,ResourceManagerType resourceType,Hashtable target,string language)
		{
			// The {0} placeholder is filled with the file name below. For example, rootPath
			// "D:\app\Lang" and language "en-US" give D:\app\Lang\en-US\Messages.xml, and any type
			// other than Message uses Resources.xml.
			string filePath = rootPath + "\\"+ language +"\\{0}";
			switch(resourceType)
			{
				case ResourceManagerType.Message:
					filePath = string.Format(filePath, "Messages.xml");
					break;
				default:
					filePath = string.Format(filePath, "Resources.xml");
					break;
			}
			
			XmlDocument documentD = new XmlDocument();
			documentD.XmlResolver = null;
			try
			{
				documentD.Load(filePath);
			}
			catch
			{
				// A failed load returns silently, leaving target exactly as the caller passed it.
				return;
			}
			foreach(XmlNode node in documentD.SelectSingleNode("root").ChildNodes)
			{
				if (node.NodeType != XmlNodeType.Comment)
				{
					switch(resourceType)
					{
						case ResourceManagerType.Message:
							Message message=new Message(node);
							// Message entries are keyed by the boxed int id, so a later node with
							// the same id overwrites the earlier one.
							target[message.MessageID] = message;
							break;				
						case ResourceManagerType.String:
							// The Hashtable indexer returns null for an absent key, so a new name
							// is added and an existing one has its text replaced. Merging a second
							// file into the same table therefore lets that file's values win.
							if(target[node.Attributes["name"].Value] == null)
							{
								target.Add(node.Attributes["name"].Value,node.InnerText);
							}
							else
							{
								target[node.Attributes["name"].Value] = node.InnerText;
							}
							break;
					}
				}
			}
		}

		/// <summary>
		/// 加载语言资源
		/// </summary>
		/// <param name="resourceType"></param>
		/// <param name="target"></param>
		/// <param name="language"></param>
		private static void LoadResource(ResourceManagerType resourceType,Hashtable target,string language)
		{
            // Same loading as the public overload, except the root is fixed to a Languages folder
            // under the application base directory.
            string filePath = AppDomain.CurrentDomain.BaseDirectory + "\\Languages\\" + language + "\\{0}";
			switch(resourceType)
			{
				case ResourceManagerType.Message:
					filePath = string.Format(filePath, "Messages.xml");
					break;
				default:
					filePath = string.Format(filePath, "Resources.xml");
					break;
			}
			
			XmlDocument documentD = new XmlDocument();
			documentD.XmlResolver = null;
			try
			{
				documentD.Load(filePath);
			}
			catch
			{
				return;
			}
			foreach(XmlNode node in documentD.SelectSingleNode("root").ChildNodes)
			{
				if (node.NodeType != XmlNodeType.Comment)
				{
					switch(resourceType)
					{
						case ResourceManagerType.Message:
							Message message=new Message(node);
							target[message.MessageID] = message;
							break;				
						case ResourceManagerType.String:
							if(target[node.Attributes["name"].Value] == null)
							{
								target.Add(node.Attributes["name"].Value,node.InnerText);
							}
							else
							{
								target[node.Attributes["name"].Value] = node.InnerText;
							}
							break;
					}
				}
			}
		}
	}
}
