/*
 * Data holder for one message sent between accounts: recipient, sender, sender nickname, subject,
 * body, type, read flag and receive time. GroupID defaults to -1, which its summary defines as a
 * personal rather than group message. The receive time defaults to the moment of construction. No
 * member holds any logic.
 */
using System;

using System.Xml.Serialization;
using System.Web;
using Spaces;

namespace Spaces
{
	/// <summary>
	/// Message 信息类
	/// </summary>
	public class Message
	{
		/// <summary>
		/// The constructor is empty, but the field initializers still run for every instance,
		/// setting the receive time and the -1 group ID.
		/// </summary>
		public Message()
		{
			
		}

        /// <summary>
        /// Backing field for ReceiveDated, declared apart from its property and set to the
        /// construction time unless overwritten.
        /// </summary>
        private DateTime receiveDated = DateTime.Now;

        /// <summary>
        /// -1 is the default and marks a personal message, so a group message needs a real group ID
        /// assigned.
        /// </summary>
        private int _groupID = -1;
        /// <summary>
        /// 所属群组ID, -1代表个人级消息
        /// </summary>
        public int GroupID
        {
            get { return _groupID; }
            set { _groupID = value; }
        }
        private int id;
        /// <summary>
        /// 消息ID
        /// </summary>
        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        private string account;
        /// <summary>
        /// 接收消息人Account
        /// </summary>
        public string Account
        {
            get { return account; }
            set { account = value; }
        }

        private string fromAccount;
        /// <summary>
        /// 发送消息人Account
        /// </summary>
        public string FromAccount
        {
            get { return fromAccount; }
            set { fromAccount = value; }
        }


        private string subject;
        /// <summary>
        /// 消息Title
        /// </summary>
        public string Subject
        {
            get { return subject; }
            set { subject = value; }
        }

        private string body;
        /// <summary>
        /// 消息内容
        /// </summary>
        public string Body
        {
            get { return body; }
            set { body = value; }
        }

        private MsgType msgType;
        /// <summary>
        /// 消息类型
        /// </summary>
        public MsgType MsgType
        {
            get { return msgType; }
            set { msgType = value; }
        }

        /// <summary>
        /// Defaults to false, so a newly built message counts as unread.
        /// </summary>
        private bool readed;
        /// <summary>
        /// 消息是否已读
        /// </summary>
        public bool Readed
        {
            get { return readed; }
            set { readed = value; }
        }

        /// <summary>
        /// 消息接收时间
        /// </summary>
        public DateTime ReceiveDated
        {
            get { return receiveDated; }
            set { receiveDated = value; }
        }

        private string fromNickName;
        /// <summary>
        /// 消息发送人昵称
        /// </summary>
        public string FromNickName
        {
            get { return fromNickName; }
            set { fromNickName = value; }
        }
    }
}
