using System.Collections.Generic;

namespace Spaces
{
    /// <summary>
    /// 联盟扩展帐号管理类
    /// </summary>
    public class ExtAccounts
    {
        /// <summary>
        /// 获取指定用户绑定的外部帐号列表
        /// </summary>
        /// <param name="account">帐户名</param>
        /// <returns>外部帐号列表</returns>
        public static List<AccountExt> GetExts(string account)
        {
          // Every call goes to the data provider, and nothing here caches the result.
          return SpacesDataProvider.Instance().Ext_GetExts(account);            
        }

        /// <summary>
        /// 绑定外部帐号和本地帐号
        /// </summary>
        /// <param name="ext">外部帐号</param>
        public static void BindAccount(AccountExt ext)
        {
            SpacesDataProvider.Instance().Ext_BindAccount(ext);
        }

        /// <summary>
        /// 判断指定类型的外部帐号是否已经绑定到本地帐号
        /// </summary>
        /// <param name="account">本地帐号</param>
        /// <param name="type">外部帐号类型</param>
        /// <returns>是否已绑定</returns>
        public static bool Exists(string account,AccountBindType type)
        {
            // Entries are filtered again by both type and account, so an item carrying another
            // account never counts.
            List<AccountExt> list = GetExts(account);
            foreach (AccountExt item in list)
            {
                if (item.BindType == type && item.Account == account)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 获取绑定到指定外部帐号的本地帐号
        /// </summary>
        /// <param name="ext">外部帐号</param>
        /// <param name="type">外部帐号类型</param>
        /// <returns>本地帐号</returns>
        public static string GetAccount(string ext, AccountBindType type)
        {
            return SpacesDataProvider.Instance().Ext_GetAccount(ext, type);
        }

        /// <summary>
        /// 判断指定的外部帐号是否已绑定到本地帐号
        /// </summary>
        /// <param name="ext">外部帐号</param>
        /// <returns>是否已绑定</returns>
        public static bool Exists(AccountExt ext)
        {
            // Only ext.Account and ext.BindType take part; other fields of ext are ignored.
            return Exists(ext.Account,ext.BindType);
        }

        /// <summary>
        /// 获取绑定到指定外部帐号的本地帐号
        /// </summary>
        /// <param name="ext">外部帐号</param>
        /// <returns>本地帐号</returns>
        public static string GetAccount(string ext)
        {
            return SpacesDataProvider.Instance().Ext_GetAccountByExt(ext);            
        }

        /// <summary>
        /// 判断指定的外部帐号是否已绑定到本地帐号
        /// </summary>
        /// <param name="ext">外部帐号</param>
        /// <returns>是否已绑定</returns>
        public static bool Exists(string ext)
        {
            // A null or empty account from the provider counts as not bound.
            return !string.IsNullOrEmpty(GetAccount(ext));
        }
        
        /// <summary>
        /// 删除指定的绑定关系
        /// </summary>
        /// <param name="account">本地帐号</param>
        /// <param name="type">外部帐号类型</param>
        public static void Delete(string account,AccountBindType type)
        {
            SpacesDataProvider.Instance().Ext_Delete(account,type);
        }

        /// <summary>
        /// 删除指定的绑定关系
        /// </summary>
        /// <param name="ext">外部帐号</param>
        public void Delete(string ext)
        {
            // Unlike the other members, this Delete is an instance method, so calling it needs an
            // ExtAccounts instance.
            SpacesDataProvider.Instance().Ext_Delete(ext);
        }
    }
}
