/*
 * Loads one language's strings from an XML file into a dictionary keyed by each node's name
 * attribute and serves them through a string indexer. The constructor loads at once, and a missing
 * or malformed file throws. A lookup miss rereads the file once before giving up.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace LanguagePack
{
    public class Text
    {
        private string _language;
        private Dictionary<string, string> textDict;

        private string sourceFilePath;

        public Text(string language, string filePath)
        {
            _language = language;
            sourceFilePath = filePath;
            textDict = new Dictionary<string, string>();
            LoadText();
        }

        private void LoadText()
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            try
            {
                document.Load(sourceFilePath);
            }
            catch
            {
                throw new ApplicationException(string.Format("{0} is missing!", sourceFilePath));
            }
            foreach (XmlNode node in document.SelectSingleNode("root").ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Comment)
                {
                    string key = node.Attributes["name"].Value;
                    // A repeated name later in the file replaces the earlier text.
                    if (!textDict.ContainsKey(key))
                    {
                        textDict.Add(key, node.InnerText);
                    }
                    else
                    {
                        textDict[key] = node.InnerText;
                    }
                }
            }
        }

        public string SourceFilePath
        {
            get { return sourceFilePath; }
        }

        public string this[string key]
        {
            get
            {
                if (!textDict.ContainsKey(key))
                {
                    // Rereading the whole file makes entries added since construction visible; it
                    // also runs again on every miss for a key the file lacks.
                    LoadText();
                    if (!textDict.ContainsKey(key))
                    {
                        // Instead of throwing, a missing key yields a visible placeholder that
                        // names the key and the language.
                        return string.Format("{0} is missing! Language:{1}", key, _language);
                    }
                    return textDict[key];
                }
                return textDict[key];
            }
        }
        public string Language
        {
            get { return _language; }
        }
    }
}
