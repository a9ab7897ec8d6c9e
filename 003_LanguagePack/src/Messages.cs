/*
 * Loads one language's messages from an XML file into a dictionary keyed by message id, then
 * serves them by id. The constructor stores the language and path, creates the dictionary and
 * calls LoadMessages, so a built instance is fully populated; nothing reloads it afterwards.
 */
using System;
using System.Xml;
using System.Web;
using System.Web.Caching;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace LanguagePack
{
    public class Messages
    {
        private string _language;
        private Dictionary<int, Message> textDict;

        private string sourceFilePath;

        public Messages(string language, string filePath)
        {
            _language = language;
            sourceFilePath = filePath;
            textDict = new Dictionary<int, Message>();
            LoadMessages();
        }

        private void LoadMessages()
        {
            XmlDocument document = new XmlDocument();
            // A null resolver keeps Load from fetching external DTDs or entities named in the
            // file.
            document.XmlResolver = null;
            try
            {
                document.Load(sourceFilePath);
            }
            catch
            {
                // Any load failure, including malformed XML, is reported as the file being
                // missing.
                throw new ApplicationException(string.Format("{0} is missing!", sourceFilePath));
            }

            foreach (XmlNode node in document.SelectSingleNode("root").ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Comment)
                {
                    var message = new Message(node);
                    // Indexer assignment rather than Add lets a later node with the same id
                    // replace an earlier one instead of throwing.
                    textDict[message.MessageID] = message;
                }
            }

        }

        public string SourceFilePath
        {
            get { return sourceFilePath; }
        }

        public Message this[int index]
        {
            get
            {
                // An unknown id throws rather than returning null, and the message names both the
                // id and the language.
                if (!textDict.ContainsKey(index))
                {
                    throw new ApplicationException(string.Format("{0} is missing! Language:{1}", index, _language));
                }
                return textDict[index];
            }
        }
        public string Language
        {
            get { return _language; }
        }
    }
}
