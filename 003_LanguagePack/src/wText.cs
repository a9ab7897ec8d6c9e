/*
 * Builds a map from language display names to language keys by reading language.xml in a working
 * folder. The one-argument constructor adds a trailing separator, requires the file and adds each
 * non-comment child of root. The two-argument constructor records the language, then checks for
 * WText.xml and reads it into a DataSet.
 */
using System;
using System.Xml;
using System.Data;
using System.IO;
using System.Collections.Generic;

namespace LanguagePack
{
	/// <summary>
	/// 资源驱动类
	/// </summary>
	public class wText
	{
		private Dictionary<string, string> languageDict;
		private string m_Language;
        private Dictionary<string, Dictionary<string, string>> textDict;

		/// <summary>
		/// 初始化语言环境
		/// </summary>
		/// <param name="workingPath"></param>
		public wText(string workingPath)
		{
			textDict = new Dictionary<string, Dictionary<string, string>>();
			languageDict = new Dictionary<string, string>();
			if (!workingPath.EndsWith("\\"))
			{
				workingPath += "\\";
			}
			
			string languageFilePath = workingPath + "language.xml"; 
			if (!File.Exists(languageFilePath))
			{
				throw new ApplicationException(languageFilePath+ "  is missing.");
			}
			XmlDocument document = new XmlDocument();
			document.XmlResolver = null;
			document.Load(languageFilePath);
			foreach (XmlNode node in document.SelectSingleNode("root").ChildNodes)
			{
				if (node.NodeType != XmlNodeType.Comment)
				{
					// Dictionary.Add throws on a repeated name attribute, so each display name
					// must be unique in the file.
					languageDict.Add(node.Attributes["name"].Value, node.Attributes["key"].Value);
				}
			}
        }

		/// <summary>
		/// 初始化语言环境
		/// </summary>
		/// <param name="workingPath"></param>
		/// <param name="language"></param>
		public wText(string workingPath,string language)
		{
			m_Language = language;
			if (textDict == null)
			{
				DataSet dataS = new DataSet();
				if (!File.Exists(workingPath + "WText.xml"))
				{
					throw new Exception("File WText.xml is missing.");
				}
				dataS.ReadXml(workingPath + "WText.xml");
				// ReadXml infers tables from element names, and the rows of the table named Text
				// are then taken from the result.
				foreach (DataRow row in dataS.Tables["Text"].Rows)
				{
				}
			}
		}
	}
}
