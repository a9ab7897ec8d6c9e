/*
 * Hands out Text and Messages objects for a language, building them from files under a working
 * folder and caching them in the ASP.NET HttpRuntime cache so later calls reuse them. Before
 * building, both getters require a language.xml definition file in that folder. If the language is
 * not yet in the shared supportLanguage dictionary, they merge that file's entries into it. The
 * overloads without a path use a Languages folder under the application base directory.
 */
using System;
using System.Xml;
using System.IO;
using System.Web;
using System.Web.Caching;
using System.Collections.Generic;

namespace LanguagePack
{
	/// <summary>
	/// 资源驱动类
	/// </summary>
	public class Resources
	{
		/// <summary>
		/// Cache key pattern. Text entries use the language itself and message entries append "_M",
		/// so one language gets separate cache slots for the two.
		/// </summary>
		const string lkey = "spaces_System_lanauage{0}";
		
		/// <summary>
		/// 根据语言和语言包存储路径获取资源类
		/// </summary>
		/// <param name="language"></param>
		/// <param name="workingPath"></param>
		/// <returns></returns>
		public static Text GetText(string language, string workingPath)
		{
			string curLanguageKey = language;

			string key = string.Format(lkey, curLanguageKey);
            Cache cache = HttpRuntime.Cache;
			// A cache hit returns at once and skips the file checks below.
			if (cache[key] != null)
			{
                Dictionary<string, Text> textR = (Dictionary<string, Text>)cache[key];
				if(textR.ContainsKey(curLanguageKey))
                    return textR[curLanguageKey];
				else
                    return textR[defaultLanguage];
			}
			if (supportLanguage == null)
			{
                supportLanguage = new Dictionary<string, string>();
			}
			// Adding the trailing separator keeps the concatenations below valid. For example,
			// "D:\app\Languages" and "en-US" lead to D:\app\Languages\en-US\text.xml.
			if (!workingPath.EndsWith("\\"))
			{
				workingPath += "\\";
			}

			string lanDefPath = workingPath + "language.xml"; 
			if (!File.Exists(lanDefPath))
			{
				throw new ApplicationException(lanDefPath + "  is missing.");
			}
			if (!supportLanguage.ContainsKey(curLanguageKey))
			{
				LoadSupportLanguage(lanDefPath);
			}
			string filePath = string.Format("{0}{1}\\text.xml", workingPath, curLanguageKey);
			Text text = new Text(curLanguageKey, filePath);
            Dictionary<string, Text> textS = new Dictionary<string, Text>();
			textS.Add(curLanguageKey, text);
			// The dependency drops the cache entry when text.xml changes, so the next call
			// rebuilds the Text from the edited file.
			CacheDependency cacheDep = new CacheDependency(filePath);
			cache.Insert(key, textS, cacheDep);
			return text;
		}


		/// <summary>
		/// 根据语言获取资源类,要求为WEB应用程序
		/// </summary>
		/// <param name="language"></param>
		/// <returns></returns>
		public static Text GetText(string language)
		{
            string workingPath = string.Format("{0}Languages", 
                AppDomain.CurrentDomain.BaseDirectory);
			return GetText(language, workingPath);
		}

		/// <summary>
		/// 根据语言获取消息类,要求为WEB应用程序
		/// </summary>
		/// <param name="language"></param>
		/// <returns></returns>
		public static Messages GetMessages(string language)
		{
			string path =string.Format("{0}Languages",
                AppDomain.CurrentDomain.BaseDirectory);

			return GetMessages(language,path);
		}

		/// <summary>
		/// 根据语言获取消息类
		/// </summary>
		/// <param name="language"></param>
		/// <param name="workingPath"></param>
		/// <returns></returns>
		public static Messages GetMessages(string language, string workingPath)
		{
			string key =string.Format(lkey,language + "_M");
            Cache cache = HttpRuntime.Cache;
			if (cache[key] != null)
			{
                Dictionary<string, Messages> textR = (Dictionary<string, Messages>)cache[key];
				if(textR.ContainsKey(language))
					return (Messages)textR[language];
				else
                    return null;
			}
			if (supportLanguage == null)
			{
                supportLanguage = new Dictionary<string, string>();
			}
			if (!workingPath.EndsWith("\\"))
			{
				workingPath += "\\";
			}

			string lanDefPath = workingPath + "language.xml";
			if(!File.Exists(lanDefPath))
			{
				throw new ApplicationException(lanDefPath+ "  is missing.");
			}
			if(!supportLanguage.ContainsKey(language))
			{
				LoadSupportLanguage(lanDefPath);
			}
            Messages msg = new Messages(language, 
                string.Format("{0}{1}\\message.xml", workingPath,language));
            Dictionary<string, Messages> msgDic = new Dictionary<string, Messages>();
            msgDic.Add(language, msg);
			// Stored without a file dependency, so edits to message.xml are not picked up until
			// the cache evicts the entry.
			cache[key] = msgDic;
			return msg;
		}

		private static string defaultLanguage="zh-CN";

		/// <summary>
		/// 获取所支持的语言
		/// </summary>
		public static Dictionary<string, string> SupportLanguages
		{
			
			get
			{
				// While the dictionary is empty, it is loaded from the application's
				// Languages\language.xml; once filled, it is returned as is.
				if(supportLanguage.Count < 1)
				{
					string langDefPath = string.Format("{0}Languages\\language.xml",
						AppDomain.CurrentDomain.BaseDirectory);

					LoadSupportLanguage(langDefPath);
				}
				return supportLanguage;
			}
		}
		//支持的语言
		private static Dictionary<string, string>  supportLanguage = new Dictionary<string, string>();
		/// <summary>
		/// Serialises the copy-and-swap in LoadSupportLanguage so that concurrent loads do not lose
		/// each other's entries.
		/// </summary>
		private static readonly object supportLanguageLock = new object();

		/// <summary>
		/// 加载所支持的语言
		/// </summary>
		/// <param name="filePath">文件位置</param>
		private static void LoadSupportLanguage(string filePath)
		{
			XmlDocument document=new XmlDocument();
			document.XmlResolver = null;
			if (!File.Exists(filePath))
			{
                // When the given definition file is absent, the default language's Text.xml is
                // read instead, using the same root, key and name layout.
                filePath = string.Format("{0}Languages\\{1}\\Text.xml",
					AppDomain.CurrentDomain.BaseDirectory,defaultLanguage);
			}
			document.Load(filePath);
			lock (supportLanguageLock)
			{
				// Entries are added to a copy and the field is then pointed at that copy, so
				// readers outside the lock see either the old or the new dictionary, never one
				// being filled.
				Dictionary<string, string> languages = new Dictionary<string, string>(supportLanguage);
				foreach(XmlNode node in document.SelectSingleNode("root").ChildNodes)
				{
					if (node.NodeType != System.Xml.XmlNodeType.Comment)
					{
						// Keys come from the key attribute and values from the name attribute; an
						// existing key keeps its first name.
						if(!languages.ContainsKey(node.Attributes["key"].Value))
							languages.Add(node.Attributes["key"].Value,node.Attributes["name"].Value);
					}
				}
				supportLanguage = languages;
			}
		}
	}
}
