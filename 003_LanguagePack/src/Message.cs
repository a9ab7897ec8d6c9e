using System;
using System.Xml;

namespace LanguagePack
{
	/// <summary>
	/// 信息类
	/// </summary>
	public class Message
	{
		/// <summary>
		/// 初始化一个信息类
		/// </summary>
		/// <param name="node">信息节点</param>
		public Message(XmlNode node)
		{
			// The id attribute must parse as an integer or Int32.Parse throws. A node without
			// title or body also fails below.
			messageID = Int32.Parse(node.Attributes["id"].Value);

			this.title=node.SelectSingleNode("title").InnerText;
			this.body=node.SelectSingleNode("body").InnerText;
		}

		/// <summary>
		/// The initializer runs before the constructor body, which always overwrites it.
		/// </summary>
		private int messageID = -1;

		/// <summary>
		/// 获取信息的ID
		/// </summary>
		public int MessageID
		{
			get
			{
				return messageID;
			}
		}

		private string title;
		
		/// <summary>
		/// 获取或设置消息的标题
		/// </summary>
		public string Title
		{
			get
			{
				return title;
			}
			set
			{
				this.title=value;
			}
		}

		private string body;

		/// <summary>
		/// 获取或设置消息的主体
		/// </summary>
		public string Body
		{
			get
			{
				return body;
			}
			set
			{
				this.body=value;
			}
		}
	}
}
