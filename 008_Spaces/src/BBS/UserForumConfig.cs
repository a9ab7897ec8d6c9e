/*
 * Holds one user's forum settings as plain get/set properties: account, nickname, avatar,
 * signature, rank ID, rank name and image, activation flag, back-end theme, and topic and reply
 * counts.
 */
namespace Spaces.BBS
{
	/// <summary>
	/// 单个用户所拥有的论坛设置
	/// </summary>
	public class UserForumConfig
	{
		#region 用户登录账号

		private string account;

		/// <summary>
		/// 用户登录账号
		/// </summary>
		public string Account
		{
            get
            {
                return account;
            }
			set
			{
				// Every setter in this class stores the value as given, with no checks, so null,
				// empty or negative values pass through unchanged.
				account = value;
			}
		}
		#endregion

		#region 用户昵称
		
		private string nickName;

		/// <summary>
		/// 用户昵称
		/// </summary>
		public  string NickName
		{
            get
            {
                return nickName;
            }

			set
			{
				nickName = value;
			}
		}
		#endregion

		#region 用户头像

        /// <summary>
        /// Per the summary below, holds a path that points into the RoundImage folder.
        /// </summary>
        private string avatarImage;

		/// <summary>
        /// 用户的个人头像，指向RoundImage文件夹里的路径
		/// </summary>
        public string AvatarImage
		{
			get
			{
                return avatarImage;
			}

			set
			{
                avatarImage = value;

			}
		}

		#endregion

        #region UserSign
        /// <summary>
        /// Backs the property spelled Singnature; callers must use that spelling.
        /// </summary>
        private string signature;

        /// <summary>
        /// 用户签名
        /// </summary>
        public  string Singnature
        {


            get
            {
                return signature;
            }

            set
            {
                signature = value;
            }
        }
        #endregion

		#region 用户等级

		/// <summary>
		/// Only the ID is kept; RandName and RandImage are separate fields and are not derived from
		/// it.
		/// </summary>
		private int rankID;

		/// <summary>
		/// 用户等级ID
		/// </summary>
		public int RankID
		{
            get
            {
                return rankID;
            }

			set
			{
				rankID = value;
			}
		}
		#endregion

		#region 用户等级名字

		private string randName;

		/// <summary>
		/// 获得用户的等级名字、头衔的内容
		/// </summary>
		public  string RandName
		{
            get
            {
                return randName;
            }

			set
			{
				randName = value;
			}
		}
		#endregion

		#region 用户等级图片

        /// <summary>
        /// Backs the property named RandImage, so the field and property names differ.
        /// </summary>
        private string rankImage;

		/// <summary>
		/// 用户等级图片
		/// </summary>
		public string RandImage
		{
            get
            {
                return rankImage;
            }

			set
			{
				rankImage = value;
			}
		}
		#endregion

		#region 是否激活

		/// <summary>
		/// Defaults to false until a caller sets it.
		/// </summary>
		private bool approved;

		/// <summary>
		/// 是否激活
		/// </summary>
		public bool Approved
		{
			
            get{ return approved; }

			set{ approved = value; }
		}
		#endregion

        #region 后台样式

        private string theme;

        /// <summary>
        /// 用户论坛后台当前样式
        /// </summary>
        public string Theme
        {
            get
            {
                return theme;
            }
            set
            {
                theme = value;
            }
        }

        #endregion

		#region 发帖的数量


        /// <summary>
        /// Plain counter; nothing here increments it, so callers must set it explicitly.
        /// </summary>
        private int numTopics;

        /// <summary>
        /// 用户发布的帖子数量
        /// </summary>
        public int NumTopics
        {
            get
            {
                return numTopics;
            }

            set
            {
                numTopics = value;
            }
        }

		#endregion

		#region 回帖的数量

		/// <summary>
		/// Plain counter, set by callers like NumTopics.
		/// </summary>
		private int numReply;

		/// <summary>
		/// 回帖的数量
		/// </summary>
		public int NumReply
		{
            get
            {
                return numReply;
            }
			set
			{
				numReply = value;
			}
		}
		#endregion

	}
}
