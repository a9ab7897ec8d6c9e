/*
 * Holds one user list's settings: owner account, list type, ID, title, parameter, source URL and
 * description.
 */
namespace Spaces
{
    /// <summary>
    /// 用户列表设置类文件
    /// </summary>
    public class UserList
    {
        private string account;
        /// <summary>
        /// 用户账户
        /// </summary>
        public string Account
        {
            get { return account; }
            set { account = value; }
        }


        /// <summary>
        /// Backs ListType; the field and its type keep the spelling "Tyle".
        /// </summary>
        private UserListTyle listTyle;
        /// <summary>
        /// 列表类型
        /// </summary>
        public UserListTyle ListType
        {
            get { return listTyle; }
            set { listTyle = value; }
        }

        private int id;
        /// <summary>
        /// 列表ID
        /// </summary>
        public int ID
        {
            get { return id; }
            set { id = value; }
        }
        private string title;
        /// <summary>
        /// 列表标题
        /// </summary>
        public string Title
        {
            get { return title; }
            // The assigned text passes through Formatter.FilterBadWords before being stored, so
            // reading Title back may not return exactly what was set. Every other setter here
            // stores its value unchanged.
            set { title = Formatter.FilterBadWords(value); }
        }

        private string parameter;
        /// <summary>
        /// 参数
        /// </summary>
        public string Parameter
        {
            get { return parameter; }
            set { parameter = value; }
        }

        private string sourceUrl;
        /// <summary>
        /// 连接地址
        /// </summary>
        public string SourceUrl
        {
            get { return sourceUrl; }
            set { sourceUrl = value; }
        }

        private string description;

        public string Description
        {
            get { return description; }
            set { description = value; }
        }
    }
}
