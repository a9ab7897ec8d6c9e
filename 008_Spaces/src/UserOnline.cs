/*
 * Record of one online visitor. It wraps a UserConfig and adds an anonymous ID, a last-activity
 * time, a location and a link. The account and name properties read through to the wrapped user,
 * while the activity fields are set by callers.
 */
using System;

using System.Timers;
namespace Spaces
{
    /// <summary>
    /// 在线用户统计
    /// </summary>
    public class UserOnline
    {
        private UserConfig _user;
        /// <summary>
        /// Starts as Guid.Empty when the logged-in constructor is used; only the two-argument
        /// constructor sets it.
        /// </summary>
        private Guid _AnonymousId;
        /// <summary>
        /// Set to local DateTime.Now when the object is built. Callers update it through
        /// LastActivity.
        /// </summary>
        private DateTime _lastVisit = DateTime.Now;
        /// <summary>
        /// Location starts as "Unknown Location" and Link starts as null until callers set them.
        /// </summary>
        private string _location = "Unknown Location";
        private string _link = null;

        /// <summary>
        /// 使用登录用户初始化
        /// </summary>
        /// <param name="user">已登录用户</param>
        public UserOnline(UserConfig user)
        {
            _user = user;
        }

        /// <summary>
        /// 使用匿名用户初始化
        /// </summary>
        /// <param name="user">匿名用户</param>
        /// <param name="id">匿名ID</param>
        public UserOnline(UserConfig user, Guid id)
        {
            _user = user;
            _AnonymousId = id;
        }

        /// <summary>
        /// 访问者标示
        /// </summary>
        public Guid AnonymousId
        {
            get
            {
                return _AnonymousId;
            }
        }

        /// <summary>
        /// 帐户名
        /// </summary>
        public string Account
        {
            get
            {
                // Read from the wrapped user on every access, so changes to that UserConfig show
                // up here.
                return User.Account;
            }
        }
       
        /// <summary>
        /// 昵称
        /// </summary>
        public string UserName
        {
            get
            {
                // UserName and NickName both return User.NickName.
                return User.NickName;
            }
        }

        /// <summary>
        /// 昵称
        /// </summary>
        public string NickName
        {
            get
            {
                return User.NickName;
            }
        }

        /// <summary>
        /// 访问时间
        /// </summary>
        public DateTime LastActivity
        {
            get { return _lastVisit; }
            set { _lastVisit = value; }
        }

        /// <summary>
        /// 位置
        /// </summary>
        public string Location
        {
            get { return _location; }
            set { _location = value; }
        }

        /// <summary>
        /// 链接
        /// </summary>
        public string Link
        {
            get { return _link; }
            set { _link = value; }
        }

        /// <summary>
        /// 关联的用户对象
        /// </summary>
        public UserConfig User
        {
            get
            {
                return _user;
            }
        }

    }
}
