/*
 * Static pass-throughs to SpacesDataProvider for file access keys: registering a key, looking up a
 * key for an account and file, and exchanging a link key for file path data returned as a
 * DataView.
 */
using System.Data;

namespace Spaces
{
    public static class FileKeys
    {
        /// <summary>
        /// 登记一个文件访问凭证
        /// </summary>
        public static void AddFileKey(FileKey fk)
        {
            SpacesDataProvider.Instance().AddFileKey(fk);
        }

        /// <summary>
        /// 取得一个文件访问凭证
        /// </summary>
        public static string FileKeyExists(string account, int fileID)
        {
            return SpacesDataProvider.Instance().FileKeyExists(account, fileID);
        }

        /// <summary>
        /// 将用户传入的链接格式的凭证换取文件路径
        /// </summary>
        public static DataView FileKeyToFilePath(string key)
        {
            return SpacesDataProvider.Instance().FileKeyToFilePath(key);
        }
    }
}
