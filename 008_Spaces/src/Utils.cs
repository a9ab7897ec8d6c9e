/*
 * Static helpers for the web application: text truncation and escaping, colour and size
 * formatting, permission letters, path normalisation, moving and measuring folders, thumbnails
 * that replace the source image, pager and emoticon HTML, hashing, password formatting, ID
 * encryption and host-name parsing. The class has no mutable fields, and the only shared values
 * are the two key constants passed to Des. Several methods read Config.GetConfig(),
 * SpacesContext.Current, HttpContext.Current or Globals.ApplicationPath, so they depend on
 * configuration or the current request. Helpers call each other: GetDistinctFileName uses
 * GetRandomNumber, PasswordFormat uses the MD5 helpers, and thumbnail code uses ThumbnailCallback
 * and the unique-name helpers.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Web;
using System.Web.Security;
using System.Drawing;
using System.Drawing.Imaging;

namespace Spaces
{
    /// <summary>
    /// 常用工具类
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// Key argument given to Des by EncryptID and DecryptID; a value produced by EncryptID only
        /// decodes through DecryptID while both use this same constant.
        /// </summary>
        private const string fileKey = "FILE_KEY";
        /// <summary>
        /// Key argument given to Des by EncryptDir, DecryptDir and the Des branch of
        /// PasswordFormat, so changing it changes the output of all three at once.
        /// </summary>
        private const string folderKey = "DIR__KEY";

        #region 将空间等级转换成级差

        /// <summary>
        /// Maps rank 1 to 5 onto fixed widths; any other rank, including 0 or a negative value,
        /// matches no case and returns 0.
        /// </summary>
        public static int RankToWidth(int rank)
        {
            int width = 0;
            switch (rank)
            {
                case 1:
                    width = 15;
                    break;
                case 2:
                    width = 30; ;
                    break;
                case 3:
                    width = 45; ;
                    break;
                case 4:
                    width = 58; ;
                    break;
                case 5:
                    width = 70; ;
                    break;
            }
            return width;
        }

        #endregion

        #region 判断系统是否已经被安装

        /// <summary>
        /// Reports installed only when a default provider name is configured and that provider's
        /// connectionString attribute differs from the empty string; an empty DefaultProvider
        /// returns false before the Providers lookup is tried.
        /// </summary>
        public static bool IsInstalled()
        {
            Config c = Config.GetConfig();
            if (string.IsNullOrEmpty(Config.GetConfig().DefaultProvider))
                return false;
            else
                return c.Providers[Config.GetConfig().DefaultProvider].Attributes["connectionString"] != string.Empty;
        }

        #endregion

        #region 生成无重复的文件名

        /// <summary>
        /// 生成无重复的文件名
        /// </summary>
        /// <param name="fileName">文件路径</param>
        /// <returns>无重复的文件路径</returns>
        public static string MakeNoRepeatFileName(string fileName)
        {
            // Returns the requested path unchanged if no file is there; otherwise it tries
            // dir\a1.txt, dir\a2.txt and so on for dir\a.txt, returning the first full path where
            // File.Exists is false. Name and extension are split once so the counter always sits
            // between them.
            string newFileName = fileName;
            int i = 0;
            string name = Path.GetFileNameWithoutExtension(fileName);
            string ext = Path.GetExtension(fileName);
            string directory = Path.GetDirectoryName(fileName);
            while (File.Exists(newFileName))
            {
                i++;
                newFileName = Path.Combine(directory,name + i + ext);
            }
            return newFileName;
        }

        #endregion

        #region 是否是Utf-8格式

        /// <summary>
        /// Reads Length bytes from the stream's current position and returns true only for
        /// well-formed UTF-8 containing at least one byte of 0x80 or above; pure ASCII returns
        /// false. The stream is left positioned after the bytes read.
        /// </summary>
        private static bool IsUTF8(FileStream sbInputStream)
        {
            int i;
            byte cOctets;  // octets to go in this UTF-8 encoded character
            byte chr;
            bool bAllAscii = true;
            long iLen = sbInputStream.Length;

            cOctets = 0;

            for (i = 0; i < iLen; i++)
            {
                chr = (byte)sbInputStream.ReadByte();

                if ((chr & 0x80) != 0) bAllAscii = false;

                if (cOctets == 0)
                {
                    if (chr < 0x80) continue;

                    // For a lead byte, counts its leading 1 bits by shifting left: 0xE4 (1110xxxx)
                    // gives 3, and the decrement below leaves 2 continuation bytes expected.
                    do
                    {
                        chr <<= 1;
                        cOctets++;
                    }
                    while ((chr & 0x80) != 0);

                    // A count of zero after the decrement means the byte had the form 10xxxxxx, a
                    // continuation byte with no lead byte, so the data is rejected.
                    cOctets--;
                    if (cOctets == 0) return false;
                }
                else
                {
                    // Each awaited continuation byte must look like 10xxxxxx; masking with 0xC0
                    // keeps just the top two bits for that test.
                    if ((chr & 0xC0) != 0x80)
                    {
                        return false;
                    }

                    cOctets--;
                }
            }
            // Continuation bytes still awaited at the end mean the last character was cut off,
            // which also rejects the data.
            if (cOctets > 0)
            {
                return false;
            }

            if (bAllAscii)
            {
                return false;
            }
            return true;
        }

        #endregion

        /// <summary>
        /// 将全角字符转换为半角字符
        /// </summary>
        /// <param name="SBCCase">字符串</param>
        /// <returns>转换后字符串</returns>
        public static string SBCCaseToNumberic(string SBCCase)
        {
            // Works one UTF-16 char at a time. Encoding.Unicode is little-endian, so b[1] is the
            // high byte; full-width forms U+FF01–U+FF5E have high byte 0xFF, and adding 32 to the
            // low byte with a zero high byte gives the ASCII form. Example: U+FF21 has low byte
            // 0x21, plus 32 is 0x41, which is 'A'. Chars with another high byte are kept as they
            // are.
            char[] c = SBCCase.ToCharArray();
            for (int i = 0; i < c.Length; i++)
            {
                byte[] b = System.Text.Encoding.Unicode.GetBytes(c, i, 1);
                if (b.Length == 2)
                {
                    if (b[1] == 255)
                    {
                        b[0] = (byte)(b[0] + 32);
                        b[1] = 0;
                        c[i] = System.Text.Encoding.Unicode.GetChars(b)[0];
                    }
                }
            }
            return new string(c);
        }

        #region 换颜色代码转换成字体颜色

        /// <summary>
        /// 换颜色代码转换成字体颜色
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static System.Drawing.Color ToColor(string color)
        {
            int red, green, blue = 0;
            char[] rgb;
            // Removes leading '#' characters, then deletes every letter g–z after lowercasing, so
            // only hex digits and any other characters reach the length switch.
            color = color.TrimStart('#');
            color = Regex.Replace(color.ToLower(), "[g-zG-Z]", "");
            // A character that is not a hex digit but survives at length 3 or 6 makes
            // Convert.ToInt32 throw FormatException.
            switch (color.Length)
            {
                // The short form repeats each digit: "f80" becomes ff, 88, 00, which is RGB(255,
                // 136, 0).
                case 3://#fff形式
                    rgb = color.ToCharArray();
                    red = Convert.ToInt32(rgb[0].ToString() + rgb[0].ToString(), 16);
                    green = Convert.ToInt32(rgb[1].ToString() + rgb[1].ToString(), 16);
                    blue = Convert.ToInt32(rgb[2].ToString() + rgb[2].ToString(), 16);
                    return System.Drawing.Color.FromArgb(red, green, blue);
                // The long form reads three two-digit hex pairs as red, green and blue: "1a2b3c"
                // gives (26, 43, 60).
                case 6://#ffffff形式
                    rgb = color.ToCharArray();
                    red = Convert.ToInt32(rgb[0].ToString() + rgb[1].ToString(), 16);
                    green = Convert.ToInt32(rgb[2].ToString() + rgb[3].ToString(), 16);
                    blue = Convert.ToInt32(rgb[4].ToString() + rgb[5].ToString(), 16);
                    return System.Drawing.Color.FromArgb(red, green, blue);
            }
            // Any other length goes to Color.FromName with the already filtered string, not the
            // text the caller passed.
            return System.Drawing.Color.FromName(color);
        }

        #endregion

        #region 获取当前域名，如果是点开的店铺空间，则返回店铺的二级域名，否则返回主域名

        /// <summary>
        /// 获取当前二级域名，如果是点开的店铺空间，则返回店铺的二级域名，否则返回host头(不带http://头)
        /// </summary>
        public static string GetCurrentDomain()
        {
            string s = Config.GetConfig().DefaultDomain.ToLower();

            s = s.Replace("http://", "");
            // Subdomain form with "{0}" in front: Substring(4) drops the three placeholder
            // characters and the separator after them, then a single trailing slash is removed,
            // leaving the host.
            if (s.StartsWith("{0}"))
            {
                s = s.Substring(4);

                if (s.EndsWith("/")) s = s.Remove(s.Length - 1, 1);
            }

            else
            {
                // Path form with "/{0}" after the host: only the text before its last occurrence
                // is kept. If the pattern has neither form, LastIndexOf returns -1 and Substring
                // throws ArgumentOutOfRangeException.
                s = s.Substring(0, s.LastIndexOf("/{0}"));
            }

            return s;
        }

        #endregion

        #region 获得随机数
        /// <summary>
        /// 获得随机数字串
        /// </summary>
        /// <returns> 随机数字符串 </returns>
        public static string GetRandomNumber(int length)
        {
            string CharArray = "0,1,2,3,4,5,6,7,8,9";
            // Splitting on commas gives ten one-digit strings, so index 0–9 picks the matching
            // digit.
            string[] getChar = CharArray.Split(Convert.ToChar(","));
            string val = "";
            int lastIndex = -1;
            Random rNum = new Random();
            for (int i = 0; i < length; i++)
            {
                // From the second digit on, a new Random is seeded from the previous digit, the
                // loop position and the clock ticks truncated to int; when the previous digit is 0
                // the seed is 0.
                if (lastIndex != -1)
                {
                    rNum = new Random(lastIndex * i * (int)DateTime.Now.Ticks);
                }
                int index = rNum.Next(10);
                // Draws again until the digit differs from the previous one, so no two
                // neighbouring digits are equal; a length of 0 or less returns an empty string.
                while (lastIndex == index)
                {
                    index = rNum.Next(10);
                }
                lastIndex = index;
                val += getChar[index];
            }
            return val;
        }

        /// <summary>
        /// 获取格式化后的文件名（3位随机数结尾）
        /// </summary>
        /// <param name="suffix">后缀</param>
        /// <returns></returns>
        public static string GetDistinctFileName(string suffix)
        {
            string str = "";
            // Year, month, day, hour, minute and second are joined without zero padding, so the
            // length of the stamp varies; three random digits from GetRandomNumber follow.
            str += DateTime.Now.Year.ToString().Trim();
            str += DateTime.Now.Month.ToString().Trim();
            str += DateTime.Now.Day.ToString().Trim();
            str += DateTime.Now.Hour.ToString().Trim();
            str += DateTime.Now.Minute.ToString().Trim();
            str += DateTime.Now.Second.ToString();
            str += GetRandomNumber(3);
            // An empty suffix leaves a bare name with no dot; a suffix that already starts with
            // '.' yields two dots.
            if (suffix != "")
            {
                str = str + "." + suffix;
            }
            return str;
        }

        #endregion

        #region 根据长度格式化字符串

        /// <summary>
        /// 根据长度格式化字符串
        /// </summary>
        /// <param name="obj">要格式化的字符串</param>
        /// <param name="length">长度</param>
        /// <returns></returns>
        public static string FormatLength(object obj, int length)
        {
            // null gives an empty string; otherwise the object's text is cut to length characters
            // plus "...", so "abcdef" with length 3 gives "abc...", up to three characters longer
            // than length.
            if (obj == null)
                return string.Empty;
            string content = obj.ToString();
            if (content.Length > length)
                return string.Format("{0}...", content.Substring(0, length));
            return content;
        }

        #endregion

        #region 验证是否是图片格式

        /// <summary>
        /// Exact, case-sensitive match against four lowercase suffixes given without a dot; "JPG"
        /// and ".jpg" both return false.
        /// </summary>
        public static bool ValidImageType(string suffix)
        {
            bool b = false;
            if (suffix == "jpg")
            {
                b = true;
            }
            if (suffix == "jpeg")
            {
                b = true;
            }
            if (suffix == "gif")
            {
                b = true;
            }
            if (suffix == "png")
            {
                b = true;
            }
            return b;
        }
        #endregion



        #region ftp相关函数

        /// <summary>
        /// 返回上级目录
        /// </summary>
        /// <param name="m_CurrentDir">当前路径</param>
        /// <returns></returns>
        public static string DirUp(string m_CurrentDir)
        {
            // Collapses doubled slashes and strips one trailing and one leading slash so Split
            // yields only segments. Trace "/a/b/c/": it becomes "a/b/c", splits into a, b, c, and
            // the loop rebuilds every segment but the last as "/a/b/". A single segment or the
            // root gives "/".
            m_CurrentDir = m_CurrentDir.Replace("//", "/");
            if (m_CurrentDir.EndsWith("/")) m_CurrentDir = m_CurrentDir.Remove(m_CurrentDir.Length - 1, 1);
            if (m_CurrentDir.Length > 0 && m_CurrentDir.StartsWith("/")) m_CurrentDir = m_CurrentDir.Remove(0, 1);

            string[] strTemp = m_CurrentDir.Split('/');
            if (strTemp.Length > 1)
            {
                m_CurrentDir = "/";
                for (int i = 0; i < strTemp.Length - 1; i++)
                {
                    m_CurrentDir += strTemp[i] + "/";
                }
                if (m_CurrentDir.Length == 0)
                {
                    m_CurrentDir = "/";
                }
            }
            else
            {
                m_CurrentDir = "/";
            }
            return m_CurrentDir;
        }

        /// <summary>
        /// 标准化路径
        /// </summary>
        /// <param name="path">需要处理的路径</param>
        /// <returns>标准化的路径</returns>
        public static string GetAndNormailizePath(string path)
        {
            // Turns backslashes into slashes and adds a trailing slash; a leading slash is added
            // when the original path lacks one, so the split below starts with an empty element.
            string newPath = path.Replace("\\", "/");
            if (!newPath.EndsWith("/"))
            {
                newPath += "/";
            }
            if (!path.StartsWith("/"))
            {
                newPath = "/" + newPath;
            }
            // Splitting "/a/b/../c/" gives "", a, b, .., c, "". Each ".." removes itself and the
            // segment before it, and i steps back so the element that moved into place is checked:
            // here b and .. go, leaving "", a, c, "".
            System.Collections.ArrayList a = new System.Collections.ArrayList();
            a.AddRange(newPath.Split('/'));

            newPath = "";

            for (int i = 0; i < a.Count; i++)
            {
                if (a[i].ToString() == "..")
                {
                    if (i > 0)
                    {
                        a.RemoveAt(i - 1);
                        i--;
                    }
                    a.RemoveAt(i);
                    i--;
                }
            }

            // Rejoining puts "/" after every element, the empty first and last ones included, so
            // the example becomes "/a/c//" and the replacements below fold it to "/a/c/".
            for (int i = 0; i < a.Count; i++)
            {
                newPath += a[i] + "/";
            }

            // Any ".." still present is deleted as plain text wherever it occurs, including inside
            // a name such as "a..b"; "/./" and doubled slashes are then collapsed.
            newPath = newPath.Replace("..", "");
            newPath = newPath.Replace("/./", "/");
            newPath = newPath.Replace("//", "/");

            if (newPath.Length == 0) newPath = "/";
            return newPath;
        }

        /// <summary>
        /// 格式化当前目录
        /// </summary>
        /// <returns></returns>
        public static string FormatCurrentPath()
        {
            // Reads the current directory from SpacesContext and turns its commas into slashes, so
            // "a,b" becomes "/a/b"; null or blank gives "/", and a leading slash is added when
            // missing.
            string path = SpacesContext.Current.CurrentDirectory;
            if (path != null && path.Trim() != "")
            {
                path = path.Replace(",", "/");
            }
            else
                path = "/";

            if (!path.StartsWith("/"))
                path = "/" + path;
            return path;
        }

        /// <summary>
        /// 格式化为可读模式。
        /// </summary>
        /// <param name="size">字节大小</param>
        public static string FormatSpaceSize(long size)
        {
            string returnSize = string.Empty;
            // Thresholds are strict, so exactly 1024 prints "1024Bytes" and exactly 1048576 prints
            // "1024KB". Values are rounded to two decimals in single precision, so 1536 prints
            // "1.5KB", with the current culture's decimal separator.
            if (size > 1024 * 1024)
            {
                returnSize = Math.Round(Convert.ToSingle(Convert.ToSingle(size) / 1024 / 1024), 2) + "MB";
            }
            else if (size > 1024)
            {
                returnSize = Math.Round(Convert.ToSingle(Convert.ToSingle(size) / 1024), 2) + "KB";
            }
            else
            {
                returnSize = size + "Bytes";
            }
            return returnSize;
        }

        /// <summary>
        /// 移动目录
        /// </summary>
        /// <param name="path">原目录</param>
        /// <param name="destPath">新目录</param>
        public static void CopyDir(string path, string destPath)
        {
            // Moves rather than copies: each file is copied into destPath, overwriting a file of
            // the same name, and then deleted from the source; subdirectories are moved
            // recursively, and finally the whole source tree is deleted.
            DirectoryInfo srcdir = new DirectoryInfo(path);
            DirectoryInfo destdir = new DirectoryInfo(destPath);
            if (srcdir.Exists)
            {
                // Only the destination's parent has to exist; the destination itself is created on
                // demand, and a missing parent throws before anything is moved.
                if (!destdir.Parent.Exists) throw new Exception("新目录不存在！");

                if (!destdir.Exists) destdir.Create();

                FileInfo[] files = srcdir.GetFiles();
                foreach (FileInfo file in files)
                {
                    file.CopyTo(destPath + "\\" + file.Name, true);
                    file.Delete();
                }
                DirectoryInfo[] dirs = srcdir.GetDirectories();
                foreach (DirectoryInfo oneDir in dirs)
                {
                    // Recursion targets destdir.FullName joined with the child's name, so each
                    // nested call checks a parent that the outer call has just created.
                    CopyDir(oneDir.FullName, Path.Combine(destdir.FullName, oneDir.Name));
                }
            }

            // This runs whether or not the source existed; DirectoryInfo.Delete on a missing
            // directory throws DirectoryNotFoundException.
            srcdir.Delete(true);
        }

        /// <summary>
        /// 取得目录大小
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        public static long GetFileSize(string folder)
        {
            // Delegates to DirSize, so an unreadable subdirectory surfaces as an exception instead
            // of a 0 result.
            DirectoryInfo _Directory = new DirectoryInfo(folder);
            return DirSize(_Directory);
        }

        private static long GetFileSize(string folder, long size)
        {
            // Any exception while listing makes this overload return 0 for the whole call instead
            // of a partial sum.
            try
            {
                DirectoryInfo _Directory = new DirectoryInfo(folder);
                FileInfo[] _FileInfo = _Directory.GetFiles();
                foreach (FileInfo _File in _FileInfo)
                {
                    size += _File.Length;
                }
                DirectoryInfo[] _DirectoryInfo = _Directory.GetDirectories();
                for (int i = 0; i < _DirectoryInfo.Length; i++)
                {
                    GetFileSize(folder + "\\" + _DirectoryInfo[i].Name, size);
                }
            }
            catch
            {
                return 0;
            }
            return size;
        }
        /// <summary>
        /// 计算指定目录大小
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public static long DirSize(DirectoryInfo d)
        {
            // Adds the lengths of files directly in d to the recursive totals of every
            // subdirectory, covering the whole tree; an empty directory gives 0, and access errors
            // propagate to the caller.
            long Size = 0;
            //   Add   file   sizes.   
            FileInfo[] fis = d.GetFiles();
            foreach (FileInfo fi in fis)
            {
                Size += fi.Length;
            }
            //   Add   subdirectory   sizes.   
            DirectoryInfo[] dis = d.GetDirectories();
            foreach (DirectoryInfo di in dis)
            {
                Size += DirSize(di);
            }
            return (Size);
        }
        #endregion

        #region 正则替换

        /// <summary>
        /// Case-insensitive Regex.Replace of every match; key is a replacement pattern, so
        /// "$1"-style group references in it are expanded.
        /// </summary>
        public static string Replace(string source, string regex, string key)
        {
            return Regex.Replace(source, regex, key, RegexOptions.IgnoreCase);
        }

        #endregion

        #region 返回html格式的分页

        public static string GetPagerHTML(int totalCount, int currentPage, int totalPage,
            string paramsString, string pageSize)
        {
            // Builds the totals, then first, back-five, up to two earlier pages, the current page
            // in red, up to two later pages, forward-five and last; paramsString is inserted
            // verbatim between "?" and "&Page=n" in every link.
            StringBuilder pageBuilder = new StringBuilder();
            pageBuilder.Append("记录总数" + totalCount.ToString() + "&nbsp;");
            pageBuilder.Append("每页" + pageSize + "条&nbsp;");
            pageBuilder.Append("共" + totalPage.ToString() + "页&nbsp;");

            // Example with currentPage 6 of 12: first links to 1, back-five to 1, numbered links 4
            // and 5, red 6, then 7 and 8, forward-five to 11 and last to 12.
            if (currentPage != 1)
            {
                pageBuilder.Append("<a href=\"?" + paramsString + "&Page=1\" title=\"第一页\">首页</a>&nbsp;");
            }
            else
            {
                pageBuilder.Append("首页</a>&nbsp;");
            }

            if (currentPage > 1)
            {
                pageBuilder.Append("<a href=\"?" + paramsString + "&Page=" + (currentPage - 5).ToString() + "\" title=\"上五页\">←</a>&nbsp;");
            }
            else
            {
                pageBuilder.Append("←</a>&nbsp;");
            }
            // A neighbour link appears only for a page that exists below: two back needs
            // currentPage of at least 3, one back at least 2.
            if (currentPage - 2 > 0)
            {
                pageBuilder.Append("<a href=\"?" + paramsString + "&Page=" + (currentPage - 2).ToString() + "\" title=\"第" + (currentPage - 2).ToString() + "页\">" + (currentPage - 2).ToString() + "</a>&nbsp;");
            }
            if (currentPage - 1 > 0)
            {
                pageBuilder.Append("<a href=\"?" + paramsString + "&Page=" + (currentPage - 1).ToString() + "\" title=\"第" + (currentPage - 1).ToString() + "页\">" + (currentPage - 1).ToString() + "</a>&nbsp;");
            }

            pageBuilder.Append("<font color=\"#FF0000\">" + currentPage.ToString() + "</font>&nbsp;");

            if (currentPage < totalPage)
            {
                pageBuilder.Append("<a href=\"?" + paramsString + "&Page=" + (currentPage + 1).ToString() + "\" title=\"第" + (currentPage + 1).ToString() + "页\">" + (currentPage + 1).ToString() + "</a>&nbsp;");
            }
            // The +2 link needs currentPage + 1 < totalPage, which is the same as page currentPage
            // + 2 being no greater than totalPage.
            if (currentPage + 1 < totalPage)
            {
                pageBuilder.Append("<a href=\"?" + paramsString + "&Page=" + (currentPage + 2).ToString() + "\" title=\"第" + (currentPage + 2).ToString() + "页\">" + (currentPage + 2).ToString() + "</a>&nbsp;");
            }

            if (currentPage < totalPage)
            {
                pageBuilder.Append("<a href=\"?" + paramsString + "&Page=" + (currentPage + 5).ToString() + "\" title=\"后五页\">→</a>&nbsp;");
            }
            else
            {
                pageBuilder.Append("→</a>&nbsp;");
            }

            if (currentPage != totalPage)
            {
                pageBuilder.Append("<a href=\"?" + paramsString + "&Page=" + totalPage.ToString() + "\" title=\"最后一页\">末页</a>&nbsp;");
            }
            else
            {
                pageBuilder.Append("末页</a>&nbsp;");
            }

            return pageBuilder.ToString();
        }

        #endregion

        #region c=compare,计算两个日期大小

        /// <summary>
        /// c=compare,返回相差类型
        /// </summary>
        /// <param name="howtocompare"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public static long DateDiff(string howtocompare, DateTime startDate, DateTime endDate)
        {
            long diff = 0;
            // Measures endDate minus startDate, so an end before the start gives a negative
            // result. The code is lowercased first, so "M" means minutes and "MM" milliseconds,
            // like their lowercase forms.
            TimeSpan TS = new TimeSpan(endDate.Ticks - startDate.Ticks);
            switch (howtocompare.ToLower())
            {
                case "h":
                    // Convert.ToInt32 rounds half to even: 1.5 hours gives 2 and 2.5 hours also
                    // gives 2. A value beyond int range, such as TotalSeconds over roughly 68
                    // years, throws OverflowException.
                    diff = Convert.ToInt32(TS.TotalHours);
                    break;
                case "m":
                    diff = Convert.ToInt32(TS.TotalMinutes);
                    break;
                case "s":
                    diff = Convert.ToInt32(TS.TotalSeconds);
                    break;
                case "t":
                    diff = TS.Ticks;
                    break;
                case "mm":
                    // Milliseconds use ToInt64, so only this unit and "t" escape the int range
                    // limit.
                    diff = Convert.ToInt64(TS.TotalMilliseconds);
                    break;
                case "yyyy":
                    // Years and quarters use a fixed 365-day year: 730 days give 2 years, and 365
                    // days give 4 quarters.
                    diff = Convert.ToInt32(TS.TotalDays / 365);
                    break;
                case "q":
                    diff = Convert.ToInt32(TS.TotalDays / 365 * 4);
                    break;
                default:
                    // Any unrecognised code, including "d", returns whole days.
                    diff = Convert.ToInt32(TS.TotalDays);
                    break;
            }

            return diff;
        }

        #endregion

        #region 截取字符串，自动根据长度加"..."

        /// <summary>
        /// 截取字符串，自动根据长度加"..."，如果有中文，则截取多一点/少一点经验型对中文作了优化
        /// </summary>
        /// <param name="inputStr"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static string SubStringPlus(string inputStr, int length, bool needAdd)
        {
            // If two width units per character fit, the whole string is returned; otherwise the
            // loop below counts width per character, 2 for non-ASCII and 1 for ASCII.
            if (inputStr.Length * 2 <= length)
            {
                return inputStr;
            }
            StringBuilder temp = new StringBuilder();
            int j = 0;
            bool k = true;//mark if the last char was CN
            ASCIIEncoding ascii = new ASCIIEncoding();
            // ASCIIEncoding writes '?' (byte 63) for each character outside ASCII, which is how
            // the loop tells wide characters apart; a literal '?' in the input is therefore also
            // counted as width 2.
            byte[] bytes = ascii.GetBytes(inputStr);
            for (int i = 0; i < bytes.Length; i++)
            {
                if (bytes[i] == 63)//means CN
                {

                    j += 2;
                    k = true;
                }
                else
                {
                    j++;
                    k = false;

                }
                try
                {
                    temp.Append(inputStr.Substring(i, 1));
                }
                catch
                {
                    break;
                }

                // Characters are appended until the running width reaches length, and k records
                // whether the last one appended counted as wide.
                if (j >= length)
                {
                    break;
                }
            }
            // Whether "..." is added depends on the byte count in Encoding.Default, not on the
            // width counted above. Trace "abcdefgh" with length 4: the loop keeps "abcd" with k
            // false; with one byte per ASCII character 8 > 4, so two characters are dropped,
            // giving "ab...".
            byte[] bb = System.Text.Encoding.Default.GetBytes(inputStr);
            if (bb.Length > length)
            {
                if (needAdd)
                {
                    // With fewer than two characters kept, the first one is removed before "..."
                    // is added, so a one-character result becomes just "...".
                    if (temp.Length < 2)
                    {
                        temp.Remove(0, 1);
                        temp.Append("...");
                    }
                    else
                    {
                        // If the last kept character was wide, only it is dropped: "中文字符" with
                        // length 4 keeps "中文", and when Encoding.Default gives more than 4 bytes
                        // the result is "中...".
                        if (k)
                        {
                            temp.Remove(temp.Length - 1, 1);//if last char is CN,then  ignore it even if it's more than the len 
                            temp.Append("...");
                        }
                        else
                        {
                            temp.Remove(temp.Length - 2, 2);
                            temp.Append("...");
                        }
                    }
                }
            }
            return temp.ToString();
        }

        #endregion

        #region 生成随机密码

        /// <summary>
        /// 生成随机密码，规则：AZaz09
        /// </summary>
        /// <param name="pwdlen">长度</param>
        /// <returns></returns>
        public static string MakePassword(int pwdlen)
        {
            // For each character, 4 cryptographic random bytes are read as a uint, and the
            // remainder by the 62-character alphabet length picks a lowercase letter, digit or
            // uppercase letter; pwdlen of 0 or less returns an empty string.
            const string pwdchars = "abcdefghijklmnopqrstuvwxyz0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            string tmpstr = "";
            int iRandNum;
            RNGCryptoServiceProvider rnd = new RNGCryptoServiceProvider();
            byte[] buffer = new byte[4];
            for (int i = 0; i < pwdlen; i++)
            {
                rnd.GetBytes(buffer);
                iRandNum = (int)(BitConverter.ToUInt32(buffer, 0) % (uint)pwdchars.Length);
                tmpstr += pwdchars[iRandNum];
            }
            return tmpstr;
        }

        #endregion

        #region 写入记录文件

        /// <summary>
        /// 写入记录文件
        /// </summary>
        /// <param name="fileName">记录文件存放路径</param>
        /// <param name="text">记录的内容，以Enter分隔</param>
        public static void WriteLog(string fileName, string text)
        {
            // Every exception, such as a bad path or a locked file, is swallowed, so a failed log
            // write is silent.
            try
            {
                // Creates the folder named by everything before the last backslash; a name with no
                // backslash is opened relative to the process's current directory.
                if (fileName.IndexOf("\\") > -1)
                {
                    string directoryName = fileName.Substring(0, fileName.LastIndexOf("\\"));
                    if (!Directory.Exists(directoryName))
                    {
                        Directory.CreateDirectory(directoryName);
                    }
                }
                // OpenOrCreate together with the seek to End appends to an existing log instead of
                // overwriting its start.
                using (FileStream fs = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.Write))
                {
                    StreamWriter m_streamWriter = new StreamWriter(fs, Encoding.Default);
                    m_streamWriter.BaseStream.Seek(0, SeekOrigin.End);
                    m_streamWriter.Write(text + "\r\n");
                    // Flush is needed because the StreamWriter is never disposed; without it,
                    // buffered text would be lost when the using block closes fs.
                    m_streamWriter.Flush();
                }
            }
            catch
            {
            }
        }

        #endregion

        #region 检查String内容合法性的方法
        /// <summary>
        /// 检查String内容合法性的方法。最常用的方法是添加文章时，可以检查标题中是否含有"垃圾广告"等文本字符。
        /// (利用正则表达式的方法)
        /// </summary>
        /// <param name="inputValue">要匹配的string</param>
        /// <param name="regExp">正则表达式</param>
        /// <returns></returns>
        public static bool CheckString(string inputValue, string regExp)
        {
            // Unanchored search that returns true if the pattern matches anywhere in inputValue;
            // an invalid pattern throws ArgumentException from the Regex constructor.
            Regex r = new Regex(regExp);
            Match m = r.Match(inputValue);
            return m.Success;
        }
        #endregion

        #region 去掉有害HTML元素
        /// <summary>
        /// 去掉有害HTML元素（为了解决跨站脚本问题，把V1.1版的方法提到这儿，考虑到性能问题，切忌大量输出字符串是处理此函数）
        /// </summary>
        /// <param name="inputString">需处理的字符串</param>
        /// <param name="maxLength">允许的最大长度</param>
        /// <returns>安全的HTML字符串</returns>
        public static string InputText(string inputString, int maxLength)
        {
            StringBuilder retVal = new StringBuilder();
            // null or empty input gives an empty string. Otherwise the text is trimmed and cut to
            // maxLength before escaping, so the escaped result can be longer than maxLength.
            if (inputString != null && inputString != string.Empty)
            {
                inputString = inputString.Trim();
                if (inputString.Length > maxLength)
                    inputString = inputString.Substring(0, maxLength);
                for (int i = 0; i < inputString.Length; i++)
                {
                    // Only the double quote, < and > become entities; every other character is
                    // copied unchanged.
                    switch (inputString[i])
                    {
                        case '"':
                            retVal.Append("&quot;");
                            break;
                        case '<':
                            retVal.Append("&lt;");
                            break;
                        case '>':
                            retVal.Append("&gt;");
                            break;
                        default:
                            retVal.Append(inputString[i]);
                            break;
                    }
                }
                // After escaping, each single quote becomes a space: "<b>'x'" turns into
                // "&lt;b&gt; x ".
                retVal.Replace("'", " ");
            }
            return retVal.ToString();
        }
        #endregion

        #region 检查是否只包含数字、字母、下划线和-

        /// <summary>
        /// Every character must appear in searchString, which holds digits, the listed letters,
        /// '-', '_' and '.'; an empty string passes.
        /// </summary>
        public static bool CheckDomain(string ch)
        {
            string searchString = "1234567890abcdefghijklmnopqrstuvwxyzABCDEFGHIGKLMNOPQRSTUVWXYZ-_.";
            for (int i = 0; i < ch.Length; i++)
            {
                if (searchString.IndexOf(ch[i], 0) == -1)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The same test as CheckDomain without '.', so an account containing a dot is rejected; an
        /// empty string passes.
        /// </summary>
        public static bool CheckAccount(string ch)
        {
            string searchString = "1234567890abcdefghijklmnopqrstuvwxyzABCDEFGHIGKLMNOPQRSTUVWXYZ-_";
            for (int i = 0; i < ch.Length; i++)
            {
                if (searchString.IndexOf(ch[i], 0) == -1)
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region 使用Base64算法对用户名加密

        /// <summary>
        /// 将用户名使用Base64算法编码，编码失败时返回原字符串。
        /// </summary>
        /// <param name="code">用户名</param>
        /// <returns></returns>
        public static string EncodeBase64(string code)
        {
            string encode = "";
            // Base64 of the UTF-8 bytes, so "abc" becomes "YWJj". GetBytes runs before the try, so
            // a null code throws ArgumentNullException instead of being returned.
            byte[] bytes = Encoding.UTF8.GetBytes(code);

            try
            {
                encode = Convert.ToBase64String(bytes);
            }
            catch
            {
                encode = code;
            }

            return encode;
        }
        #endregion

        #region 权限处理

        /// <summary>
        /// 计算出最小权限
        /// </summary>
        /// <param name="guestLimits"></param>
        /// <param name="dirLimits"></param>
        /// <returns></returns>
        public static string GetLimits(string guestLimits, string dirLimits)
        {
            // Keeps each character of dirLimits that also occurs in guestLimits, in dirLimits
            // order: guest "LR" and directory "LCR" give "LR". Duplicates in dirLimits are kept,
            // and a null argument throws.
            StringBuilder limits = new StringBuilder();
            for (int i = 0; i < dirLimits.Length; i++)
            {
                if (guestLimits.IndexOf(dirLimits[i]) != -1)
                    limits.Append(dirLimits[i]);
            }

            return limits.ToString();
        }

        /// <summary>
        /// 是否属于该授权
        /// </summary>
        /// <param name="limits"></param>
        /// <param name="ch"></param>
        /// <returns></returns>
        public static bool VerifyLimit(string limits, char ch)
        {
            // A null limits string denies every permission; otherwise the single-letter code must
            // occur somewhere in it.
            if (limits == null)
                return false;

            if (limits.IndexOf(ch) != -1)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region 检查空间名(目录名)是否合法
        /// <summary>
        /// 检查空间名(目录名)是否合法
        /// </summary>
        /// <param name="folderName"></param>
        /// <returns></returns>
        public static bool CheckFolder(string folderName)
        {
            // Any character from searchString, which holds ASCII punctuation, several full-width
            // marks and '.', rejects the name; an empty name passes.
            string searchString = @"!@#$%^&*()+=/\｀～！＠＃￥％……＆×（）—＋－＝{}[]：“”,<>.《》?'";
            for (int i = 0; i < folderName.Length; i++)
            {
                if (searchString.IndexOf(folderName[i], 0) != -1)
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region 检查文件名是否合法

        /// <summary>
        /// 检查文件名是否合法
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool CheckFileName(string fileName)
        {
            // The same list as CheckFolder without '.', with dots counted separately so a name may
            // hold at most one: "a.txt" passes, "a.b.txt" fails.
            string name = @"!@#$%^&*()+=/\｀～！＠＃￥％……＆×（）—＋－＝{}[]：“”,<>《》?'";
            int cut = 0;

            for (int i = 0; i < fileName.Length; i++)
            {
                if (fileName[i] == '.')
                {
                    cut++;
                }
                if (name.IndexOf(fileName[i], 0) != -1)
                {
                    return false;
                }
            }
            if (cut > 1)
                return false;
            return true;
        }

        public static string FormatLimitDesc(string limits)
        {
            // Builds an HTML description from permission letters, with L, C and E under directory
            // rights and R and W under file rights; letters not tested here add nothing.
            StringBuilder desc = new StringBuilder();

            desc.Append("你的权限<br> (目录):");
            if (limits.IndexOf('L') != -1)
            {
                desc.Append(" [列表] ");
            }
            if (limits.IndexOf('C') != -1)
            {
                desc.Append(" [创建] ");
            }
            if (limits.IndexOf('E') != -1)
            {
                desc.Append(" [删除] ");
            }
            desc.Append("<br>(文件):");
            if (limits.IndexOf('R') != -1)
            {
                desc.Append(" [读取] ");
            }
            if (limits.IndexOf('W') != -1)
            {
                desc.Append(" [写入] ");
            }
            if (limits.IndexOf('R') != -1)
            {
                desc.Append(" [删除] ");
            }
            return desc.ToString();
        }

        #endregion

        #region Url地址处理
        /// <summary>
        /// 如果地址没有"http://"，自动加上
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string CheckForUrl(string text)
        {
            if (text == null || text.Trim().Length == 0 || text.Trim().ToLower().StartsWith("http://"))
            {
                return text;
            }
            return "http://" + text;
        }

        #endregion

        #region 目录和文件ID加解密处理
        //usage: 读取URL中参数前,解密转换为真实ID. 生成URL中参数前,先加密处理转换成加密ID.

        /// <summary>
        /// 加密文件夹
        /// </summary>
        /// <param name="source">要加密的文件夹字符串</param>
        /// <returns></returns>
        public static string EncryptDir(string source)
        {
            return Des.Encrypt(source, folderKey);
        }

        /// <summary>
        /// 解密文件夹
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string DecryptDir(string source)
        {
            return Des.Decrypt(source, folderKey);
        }

        /// <summary>
        /// 加密文件ID
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public static string EncryptID(int ID)
        {
            return Des.Encrypt(ID.ToString(), fileKey);
        }

        /// <summary>
        /// 解密文件ID,如果解密出错，则返回-1
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static int DecryptID(string source)
        {
            // Returns -1 for null or empty input and for any exception from Des.Decrypt or
            // int.Parse, so callers can treat -1 as "no valid ID" without their own try block.
            if (string.IsNullOrEmpty(source))
                return -1;
            try
            {
                return int.Parse(Des.Decrypt(source, fileKey));
            }
            catch
            {
                return -1;
            }
        }

        #endregion

        #region 目录名处理

        /// <summary>
        /// Returns the text after the last '/', so "/a/b" gives "b"; a path ending in '/' leaves an
        /// empty last segment, which becomes "/".
        /// </summary>
        public static string GetDirName(string path)
        {
            string dirName = string.Empty;

            string[] arr = path.Split('/');

            if (arr.Length > 0)
                dirName = arr[arr.Length - 1];
            else
                dirName = path;

            if (dirName == string.Empty)
                dirName = "/";
            return dirName;
        }

        /// <summary>
        /// Cuts at the last '/' and ensures a trailing slash: "/a/b" gives "/a/", while "/a/b/"
        /// gives "/a/b/" because the cut removes only the final slash. A path without '/' makes
        /// Substring throw ArgumentOutOfRangeException.
        /// </summary>
        public static string GetUpDir(string dir)
        {
            string result = string.Empty;
            result = dir.Substring(0, dir.LastIndexOf('/'));

            if (!result.EndsWith("/")) result += "/";
            return result;
        }
        #endregion

        #region 格式化文件名称

        /// <summary>
        /// 格式化文件名，并截取长度,连文件扩展名一起显示
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static string FormatFileName(string fileName, int length)
        {
            // Removes whitespace and runs of characters that are neither word characters nor dots;
            // .NET's \w includes Unicode letters, so CJK names survive. Trace "my file!.txt" with
            // length 4: cleaned to "myfile.txt", the 6-character name is cut to "myfi" plus "..",
            // giving "myfi...txt".
            fileName = Replace(fileName, "\\s+|[^\\w.]+", "");

            string ex = Path.GetExtension(fileName);
            string name = Path.GetFileNameWithoutExtension(fileName);

            if (name.Length > length)
                return string.Format("{0}{1}", (name.Substring(0, length) + ".."), ex);
            return string.Format("{0}{1}", name, ex);
        }

        #endregion

        #region 防止Sql注入

        public static string SqlInput(string source)
        {
            if (source == null)
                return string.Empty;
            return source.Replace("'", "''").Replace("--", "").Replace("/*", "").Replace("*/", "");
        }

        #endregion

        #region 获取请求者信息
        /// <summary>
        /// 获取访问者操作系统版本
        /// </summary>
        public static string GetOSVersion()
        {
            // Tests run in a fixed order: "Windows NT 5.1" and "5.2" come before the plain
            // "Windows NT 5" test, which would also match them, and "9x" comes before "98". A
            // request with no UserAgent throws NullReferenceException at the first IndexOf.
            string OSVersion = SpacesContext.Current.Context.Request.UserAgent;
            if (OSVersion.IndexOf("Windows NT 5.1") != -1)
            {
                return "Windows XP";
            }
            else if (OSVersion.IndexOf("Windows NT 5.2") != -1)
            {
                return "Windows Server 2003";
            }
            else if (OSVersion.IndexOf("Windows NT 6") != -1)
            {
                return "Windows Longhorn";
            }
            else if (OSVersion.IndexOf("Windows NT 5") != -1)
            {
                return "Windows 2000";
            }
            else if (OSVersion.IndexOf("9x") != -1)
            {
                return "Windows ME";
            }
            else if (OSVersion.IndexOf("98") != -1)
            {
                return "Windows 98";
            }
            else if (OSVersion.IndexOf("95") != -1)
            {
                return "Windows 95";
            }
            else if (OSVersion.IndexOf("NT 4") != -1)
            {
                return "Windows NT 4";
            }
            else
            {
                // An agent matching none of the tests falls back to the platform from
                // HttpContext.Current's browser capabilities, with "WinCE" written out.
                return HttpContext.Current.Request.Browser.Platform.Replace("WinCE", "Windows CE");
            }
        }

        /// <summary>
        /// 获取访问者浏览器类型
        /// </summary>
        public static string GetBrowserName()
        {
            // Joins the browser name, with "IE" written out, and its version, then appends a beta
            // marker when the capabilities report a beta.
            HttpBrowserCapabilities NS = SpacesContext.Current.Context.Request.Browser;
            string BrowserName = NS.Browser;
            if (BrowserName == "IE")
            {
                BrowserName = "Internet Explorer";
            }
            BrowserName = BrowserName + " " + NS.Version;
            if (NS.Beta)
            {
                BrowserName += "(测试版)";
            }
            return BrowserName;
        }
        #endregion

        #region 表情替换

        /// <summary>
        /// 替换旧式的表情
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string ReplaceSmilies(string str)
        {
            // Each fixed bracketed token is replaced everywhere, case-sensitively, by an img tag
            // under the application path's images/smilies folder; other bracketed text stays as it
            // is.
            string EmoticonPath = Globals.ApplicationPath;

            StringBuilder sb = new StringBuilder(str);
            sb.Replace("[smile]", string.Format("<img border=\"0\" src=\"{0}/images/smilies/icon_smile.gif\"  />", EmoticonPath));
            sb.Replace("[confused]", string.Format("<img border=\"0\" src=\"{0}/images/smilies/icon_confused.gif\"  />", EmoticonPath));
            sb.Replace("[cool]", string.Format("<img border=\"0\" src=\"{0}/images/smilies/icon_cool.gif\"  />", EmoticonPath));
            sb.Replace("[cry]", string.Format("<img border=\"0\" src=\"{0}/images/smilies/icon_cry.gif\"  />", EmoticonPath));
            sb.Replace("[sad]", string.Format("<img border=\"0\" src=\"{0}/images/smilies/icon_sad.gif\"  />", EmoticonPath));
            sb.Replace("[angry]", string.Format("<img border=\"0\" src=\"{0}/images/smilies/icon_angry.gif\"  />", EmoticonPath));
            sb.Replace("[shame]", string.Format("<img border=\"0\" src=\"{0}/images/smilies/icon_shame.gif\"  />", EmoticonPath));
            sb.Replace("[sweat]", string.Format("<img border=\"0\" src=\"{0}/images/smilies/icon_sweat.gif\"  />", EmoticonPath));
            sb.Replace("[lol]", string.Format("<img border=\"0\" src=\"{0}/images/smilies/icon_lol.gif\"  />", EmoticonPath));
            sb.Replace("[question]", string.Format("<img border=\"0\" src=\"{0}/images/smilies/icon_question.gif\"  />", EmoticonPath));
            sb.Replace("[razz]", string.Format("<img border=\"0\" src=\"{0}/images/smilies/icon_razz.gif\"  />", EmoticonPath));
            sb.Replace("[tong]", string.Format("<img border=\"0\" src=\"{0}/images/smilies/icon_tong.gif\"  />", EmoticonPath));
            sb.Replace("[lovely]", string.Format("<img border=\"0\" src=\"{0}/images/smilies/icon_lovely.gif\"  />", EmoticonPath));
            sb.Replace("[music]", string.Format("<img border=\"0\" src=\"{0}/images/smilies/icon_music.gif\"  />", EmoticonPath));
            sb.Replace("[ft]", string.Format("<img border=\"0\" src=\"{0}/images/smilies/icon_ft.gif\"  />", EmoticonPath));
            sb.Replace("[heart]", string.Format("<img border=\"0\" src=\"{0}/images/smilies/icon_heart.gif\"  />", EmoticonPath));
            sb.Replace("[fd]", string.Format("<img border=\"0\" src=\"{0}/images/smilies/icon_fd.gif\"  />", EmoticonPath));
            sb.Replace("[sleep]", string.Format("<img border=\"0\" src=\"{0}/images/smilies/icon_sleep.gif\"  />", EmoticonPath));
            sb.Replace("[eek]", string.Format("<img border=\"0\" src=\"{0}/images/smilies/icon_eek.gif\"  />", EmoticonPath));
            sb.Replace("[belial]", string.Format("<img border=\"0\" src=\"{0}/images/smilies/icon_belial.gif\"  />", EmoticonPath));
            sb.Replace("[bomb]", string.Format("<img border=\"0\" src=\"{0}/images/smilies/icon_bomb.gif\"  />", EmoticonPath));
            sb.Replace("[xizao]", string.Format("<img border=\"0\" src=\"{0}/images/smilies/icon_xizao.gif\"  />", EmoticonPath));
            sb.Replace("[abuse]", string.Format("<img border=\"0\" src=\"{0}/images/smilies/icon_abuse.gif\"  />", EmoticonPath));
            sb.Replace("[cattle]", string.Format("<img border=\"0\" src=\"{0}/images/smilies/icon_cattle.gif\"  />", EmoticonPath));
            sb.Replace("[mummy]", string.Format("<img border=\"0\" src=\"{0}/images/smilies/icon_mummy.gif\"  />", EmoticonPath));
            sb.Replace("[ghost]", string.Format("<img border=\"0\" src=\"{0}/images/smilies/icon_ghost.gif\"  />", EmoticonPath));

            return sb.ToString();
        }

        /// <summary>
        /// 替换新式的表情
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string ReplaceXYImg(string str)
        {
            string EmoticonPath = Globals.ApplicationPath;

            StringBuilder sb = new StringBuilder(str);
            string temp = "<img  src=\"{0}/images/Emoticons/xy/{1}.gif\"  />";

            //表情有后面加#，即可切换成表情图片;用正则过滤，可以防止XSS跨站脚本攻击
            MatchCollection mc = Regex.Matches(str, @"\[(##\d{2}|##\d{1})\]");
            foreach (Match m in mc)
            {
                // Matches come from the original str while edits go to sb; StringBuilder.Replace
                // changes every occurrence, so a repeated token is handled by its first match and
                // later identical matches find nothing left.
                sb.Replace(m.Value, string.Format(temp, EmoticonPath, m.Groups[1].Value.Substring(2)));
            }

            return sb.ToString();
        }

        public static string ReplaceXYImg2(string str)
        {
            string EmoticonPath = Globals.ApplicationPath;

            StringBuilder sb = new StringBuilder(str);
            string temp = "<img  src=\"{0}/images/Emoticons/xy/{1}.gif\"  />";

            //表情有后面加#，即可切换成表情图片
            MatchCollection mc = Regex.Matches(str, @"(#\d{2}|#\d{1})");
            foreach (Match m in mc)
            {
                sb.Replace(m.Value, string.Format(temp, EmoticonPath, m.Value.Substring(1)));
            }

            return sb.ToString();
        }
        #endregion

        #region 返回缩略图
        /// <summary>
        /// 生成缩略图时使用的回调，始终返回false。
        /// </summary>
        /// <returns></returns>
        private static bool ThumbnailCallback()
        {
            // Image.GetThumbnailImage demands this abort delegate; returning false lets every
            // thumbnail run to completion.
            return false;
        }
        /// <summary>
        /// 返回缩略图
        /// </summary>
        /// <param name="bigImg"></param>
        /// <returns></returns>
        public static string GetSmallImage(string bigImg)
        {
            // Makes a 450-pixel-high JPEG beside the source, deletes the source and returns the
            // new file name; an image under 450 pixels high is left in place and its own name is
            // returned.
            System.Drawing.Image.GetThumbnailImageAbort myCallback = new System.Drawing.Image.GetThumbnailImageAbort(ThumbnailCallback);
            string newAppPath = Path.GetDirectoryName(bigImg);
            if (!newAppPath.EndsWith("\\")) newAppPath += "\\";
            string ext = Path.GetExtension(bigImg);
            string fileName = Path.GetFileNameWithoutExtension(bigImg) + Path.GetExtension(bigImg);
            Bitmap bitmap;
            try
            {
                bitmap = new Bitmap(bigImg);
                if (bitmap.Height == 0)
                    throw new ApplicationException("出错");

                if (bitmap.Height < 450)
                {
                    bitmap.Dispose();
                    return Path.GetFileName(bigImg);
                }
                float newWidth = 0;
                // Width keeps the aspect ratio at height 450, so a 1200×900 image becomes 600×450.
                newWidth = ((float)450 * (float)bitmap.Width) / (float)bitmap.Height;
                int counter = 0;
                // The first candidate is the source's own name, which exists, so the copy gets a
                // counter: "photo.png" becomes "photo1.png", still written in JPEG format.
                while (File.Exists(newAppPath + fileName))
                {
                    counter++;
                    fileName = Path.GetFileNameWithoutExtension(bigImg) + counter + ext;
                }
                System.Drawing.Image newImg = bitmap.GetThumbnailImage(Convert.ToInt32(newWidth), 450, myCallback, IntPtr.Zero);
                newImg.Save(newAppPath + fileName, ImageFormat.Jpeg);
                newImg.Dispose();
                bitmap.Dispose();
                //删除掉大图
                File.Delete(bigImg);
            }
            catch (Exception ee)
            {
                // The new file is deleted only if a different name was chosen, so this block never
                // removes the source; the exception is then thrown again to the caller.
                if (fileName != Path.GetFileName(bigImg))
                    File.Delete(newAppPath + fileName);//如果新文件已经生成则删除之
                throw ee;//抛出异常
            }
            return Path.GetFileName(newAppPath + fileName);
        }
        #endregion

        #region 拆分标签
        /// <summary>
        /// 拆分标签
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static List<string> GetTags(string str)
        {
            List<string> tags = new List<string>();
            // Full-width commas are treated like ASCII commas; blank or whitespace-only entries
            // are dropped, and kept entries lose leading and trailing spaces only, so "a， b,,c "
            // yields a, b and c.
            string tagStr = str.Replace("，", ",");
            string[] arrList = tagStr.Split(',');
            for (int i = 0; i < arrList.Length; i++)
            {
                if (arrList[i].Trim() != string.Empty)
                {
                    tags.Add(arrList[i].TrimStart(' ').TrimEnd(' '));//截去空格
                }
            }
            return tags;
        }
        /// <summary>
        /// 将标签List转换成字符串，用','分隔，便于存储和在界面上显示
        /// </summary>
        /// <param name="tags"></param>
        /// <returns></returns>
        public static string TagsToString(List<string> tags)
        {
            StringBuilder sb = new StringBuilder();
            // null or an empty list gives an empty string; otherwise each tag gets a trailing
            // comma and the last comma is removed, so GetTags can split the result back.
            if (tags == null || tags.Count < 1)
                return string.Empty;
            foreach (string tag in tags)
            {
                sb.AppendFormat("{0},", tag);
            }
            sb.Remove(sb.Length - 1, 1);
            return sb.ToString();
        }
        #endregion

        #region 系统加密方式
        /// <summary>
        /// 使用MD5进行加密，得到16位加密结果
        /// </summary>
        /// <param name="str">要加密的字符串</param>
        /// <returns>加密后的字符串</returns>
        public static string ToMD5_16(string str)
        {
            // HashPasswordForStoringInConfigFile returns the MD5 digest as 32 uppercase hex
            // characters; the 16 from index 8 to 23 are kept.
            string temp = FormsAuthentication.HashPasswordForStoringInConfigFile(str, "MD5");
            return temp.Substring(8, 16);
        }

        /// <summary>
        /// 使用MD5进行加密，得到32位加密结果
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string ToMD5_32(string str)
        {
            // Returns all 32 uppercase hex characters of the MD5 digest.
            return FormsAuthentication.HashPasswordForStoringInConfigFile(str, "MD5");
        }

        /// <summary>
        /// 使用SHA1算法进行加密
        /// </summary>
        /// <param name="str">要加密的字符串</param>
        /// <returns>加密后的字符串</returns>
        public static string ToSh1(string str)
        {
            // The SHA1 result is 40 uppercase hex characters.
            return FormsAuthentication.HashPasswordForStoringInConfigFile(str, "SHA1");
        }
        #endregion

        #region 二级域名通过www
        /// <summary>
        /// 从域名中取出Account
        /// </summary>
        /// <param name="domain"></param>
        /// <returns></returns>
        public static string DomainToUser(string domain)
        {
            string user = string.Empty;

            // A host without a dot gives an empty string. Otherwise the first label is the account
            // unless it is exactly "www", in which case the second label is used; that test is
            // case-sensitive.
            if (domain.IndexOf(".") == -1)
            {
                return user;
            }


            if (domain.IndexOf(".") != -1)
            {
                string[] doamins = domain.Split('.');
                if (doamins[0] == "www")
                {
                    user = doamins[1];
                }
                else
                {
                    user = doamins[0];
                }
            }
            return user;
        }
        #endregion

        #region“club.任何长度数字”当作俱乐部ID，否则返回-1
        /// <summary>
        /// “club.任何长度数字”当作俱乐部ID，否则返回-1
        /// </summary>
        /// <param name="domain"></param>
        /// <returns></returns>
        public static int DomainToClubID(string domain)
        {
            // Only a host whose first label is "club", in any case, yields an ID; the second label
            // must convert to an int, so "club.12" gives 12, while a non-numeric or overflowing
            // label gives -1.
            if (domain.IndexOf(".") == -1)
            {
                return -1;
            }
            else
            {
                string[] doamins = domain.Split('.');
                if (doamins[0].ToLower() != "club")
                    return -1;
                else
                {
                    try
                    {
                        return Convert.ToInt32(doamins[1]);
                    }
                    catch
                    {
                        return -1;
                    }
                }
            }

        }
        #endregion

        #region 密码格式化
        /// <summary>
        /// 根据配置信息取出加密方式加密密码
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string PasswordFormat(string source)
        {
            // Reads the configured format on every call and passes it to the two-argument
            // overload, so a configuration change affects the next call.
            UserPasswordFormat format = Config.GetConfig().UserPasswordFormat;
            return PasswordFormat(source, format);
        }

        /// <summary>
        /// 根据传入的格式来进行格式化
        /// </summary>
        /// <param name="source"></param>
        /// <param name="f"></param>
        /// <returns></returns>
        public static string PasswordFormat(string source, UserPasswordFormat f)
        {
            // ClearText and any value not listed return the source unchanged; Des uses folderKey,
            // the same key as directory tokens, and the MD5 choices use ToMD5_16 and ToMD5_32.
            switch (f)
            {
                case UserPasswordFormat.ClearText:
                    return source;
                case UserPasswordFormat.Des:
                    return Des.Encrypt(source, folderKey);
                case UserPasswordFormat.MD5Hash16:
                    return ToMD5_16(source);
                case UserPasswordFormat.MD5Hash32:
                    return ToMD5_32(source);
                default:
                    return source;
            }
        }
        #endregion

        #region 检查是否是图片格式
        /// <summary>
        /// 检查是否是图片格式
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool IsPicture(string type)
        {
            bool returnValue = false;
            // Compares the lowercased MIME type with gif, jpeg, pjpeg, bmp and x-png only; any
            // other type returns false, and a null type throws.
            switch (type.ToLower())
            {
                case "image/gif":
                    returnValue = true;
                    break;
                case "image/jpeg":
                case "image/pjpeg":
                    returnValue = true;
                    break;
                case "image/bmp":
                    returnValue = true;
                    break;
                case "image/x-png":
                    returnValue = true;
                    break;
                default:
                    returnValue = false;
                    break;
            }
            return returnValue;
        }
        #endregion

        #region 返回缩略图
        /// <summary>
        /// 返回缩略图(注意，目前该方法始终返回null)
        /// </summary>
        /// <param name="bigImg">原始大图</param>
        /// <param name="maxWidth">最大宽度</param>
        /// <param name="maxHeight">最大高度</param>
        /// <returns></returns>
        public static string GetThumbnailImage(string bigImg, int maxWidth, int maxHeight)
        {
            string newAppPath = Path.GetDirectoryName(bigImg);
            if (!newAppPath.EndsWith("\\")) newAppPath += "\\";

            return null;
        }

        public static PictureStruct GetSmallImage(string bigImg, int maxWidth, int maxHeight)
        {
            // Fits the image within maxWidth by maxHeight, saves the result beside the source
            // under a unique name, deletes the source and returns the new name and byte size;
            // Width and Height are taken from the source bitmap in both branches.
            PictureStruct p = new PictureStruct();
            System.Drawing.Image.GetThumbnailImageAbort myCallback = new System.Drawing.Image.GetThumbnailImageAbort(ThumbnailCallback);
            string newAppPath = Path.GetDirectoryName(bigImg);
            if (!newAppPath.EndsWith("\\")) newAppPath += "\\";
            string fileName_NoExt = Path.GetFileNameWithoutExtension(bigImg);
            string ext = Path.GetExtension(bigImg);
            string fileName = fileName_NoExt + ext;
            Bitmap bitmap = new Bitmap(bigImg);
            if (bitmap.Width == 0)
                throw new ApplicationException("出错");

            // An image strictly smaller than both limits is not touched, and the result describes
            // the original file.
            if (bitmap.Width < maxWidth && bitmap.Height < maxHeight)
            {
                p.Name = Path.GetFileName(bigImg);
                p.Width = bitmap.Width;
                p.Height = bitmap.Height;
                bitmap.Dispose();
                p.Size = Convert.ToInt32(new FileInfo(bigImg).Length);
                return p;
            }

            float newWidth = 0;
            float newHeight = 0;

            // Too tall only: height becomes maxHeight and width scales, so 300×900 within 400×400
            // becomes 133×400.
            if (bitmap.Height > maxHeight && bitmap.Width < maxWidth)
            {
                newWidth = (float)maxHeight / (float)bitmap.Height * bitmap.Width;
                newHeight = maxHeight;
            }

            // Too wide only: width becomes maxWidth and height scales from it.
            if (bitmap.Height < maxHeight && bitmap.Width > maxWidth)
            {
                newHeight = (float)maxWidth / (float)bitmap.Width * bitmap.Height;
                newWidth = maxWidth;
            }

            // Both too wide and too tall: width is fixed at maxWidth and height scales, so 800×600
            // within 400×400 becomes 400×300.
            if (bitmap.Height > maxHeight && bitmap.Width > maxWidth)
            {
                newWidth = maxWidth;
                newHeight = (float)maxWidth / (float)bitmap.Width * bitmap.Height;
            }


            int counter = 0;
            // As in the other overload, the source's own name exists at first, so the saved name
            // gains a counter.
            while (System.IO.File.Exists(newAppPath + fileName))
            {
                counter++;
                fileName = string.Format("{0}{1}{2}", fileName_NoExt, counter, ext);
            }

            System.Drawing.Image newimg = bitmap.GetThumbnailImage(Convert.ToInt32(newWidth), Convert.ToInt32(newHeight), myCallback, IntPtr.Zero);

            // The format follows the extension: JPEG for .jpg and .jpeg, GIF for .gif, and
            // Image.Save's default otherwise.
            if (ext.ToLower() == ".jpg" || ext.ToLower() == ".jpeg")
                newimg.Save(string.Format("{0}\\{1}", newAppPath, fileName), System.Drawing.Imaging.ImageFormat.Jpeg);
            else if (ext.ToLower() == ".gif")
                newimg.Save(string.Format("{0}\\{1}", newAppPath, fileName), System.Drawing.Imaging.ImageFormat.Gif);
            else
                newimg.Save(string.Format("{0}\\{1}", newAppPath, fileName));

            p.Width = bitmap.Width;
            p.Height = bitmap.Height;

            newimg.Dispose();

            bitmap.Dispose();
            //删除掉原图
            File.Delete(bigImg);

            p.Name = Path.GetFileName(string.Format("{0}\\{1}", newAppPath, fileName));
            // Size is the byte length of the saved thumbnail, read after the source has been
            // deleted.
            p.Size = Convert.ToInt32(new FileInfo(string.Format("{0}\\{1}", newAppPath, fileName)).Length);
            return p;
        }

        [Obsolete("更新了", false)]
        public static string GetThumbnailImage(string bigImg, string savePath, int maxWidth, int maxHeight, bool deleteSource)
        {
            // Targets savePath with the source's file name, made unique by MakeNoRepeatFileName,
            // hands the work to Thumbnail.MakeThumbnail and returns that full path; the Obsolete
            // flag only warns callers.
            string savedImg = Path.Combine(savePath, Path.GetFileName(bigImg));
            savedImg = MakeNoRepeatFileName(savedImg);
            Thumbnail.MakeThumbnail(bigImg, savedImg, maxWidth, maxHeight, deleteSource);

            return savedImg;
        }

        [Obsolete("更新了", false)]
        public static string GetThumbnailImage(string bigImg, string savePath, int maxWidth, int maxHeight)
        {
            // Same as the five-argument form with deleteSource false, so the source stays.
            return GetThumbnailImage(bigImg, savePath, maxWidth, maxHeight, false);
        }



        private static System.Drawing.Size NewSize(int maxWidth, int maxHeight, int width, int height)
        {
            // Keeps the aspect ratio inside the box: if both sides are strictly smaller they are
            // kept; otherwise the side whose ratio exceeds the box's is pinned. 1000×500 into
            // 400×400 has ratio 2 > 1, giving 400×200; 300×600 has ratio 0.5, giving 200×400.
            double w = 0.0;
            double h = 0.0;
            double sw = Convert.ToDouble(width);
            double sh = Convert.ToDouble(height);
            double mw = Convert.ToDouble(maxWidth);
            double mh = Convert.ToDouble(maxHeight);

            if (sw < mw && sh < mh)
            {
                w = sw; h = sh;
            }
            else if ((sw / sh) > (mw / mh))
            {
                w = maxWidth;
                h = (w * sh) / sw;
            }
            else
            {
                h = maxHeight;
                w = (h * sw) / sh;
            }

            return new Size(Convert.ToInt32(w), Convert.ToInt32(h));
        }
        #endregion

        #region  生成小图将传一个大小,如果图片大小不够不生成小图SendSmallImage
        /// <summary>
        /// 生成小图将传一个大小,如果图片大小不够不生成小图
        /// </summary>
        /// <param name="fileName">原图文件名</param>
        /// <param name="newFile">新图文件名</param>
        /// <param name="maxHeight">最大高度</param>
        /// <param name="maxWidth">最大宽度</param>
        /// <param name="deleteSource">是否删除原图</param>
        [Obsolete("废弃的", false)]
        public static PictureStruct SendSmallImage(string fileName, string newFile, int maxHeight, int maxWidth, bool deleteSource)
        {
            // Parameters arrive as maxHeight then maxWidth but are passed on by name in width,
            // height order.
            return Thumbnail.MakeThumbnail2(fileName, newFile, maxWidth, maxHeight, deleteSource);
        }

        public static PictureStruct SendSmallImage(string fileName, int maxHeight, int maxWidth)
        {
            // Writes to a unique name from GetNewFileName in the source's folder and always
            // deletes the source.
            return SendSmallImage(fileName, Path.Combine(Path.GetDirectoryName(fileName), GetNewFileName(fileName)), maxHeight, maxWidth, true);
        }

        public static string GetNewFileName(string filePath)
        {
            // Returns only a file name, not a path: if a.jpg exists in the folder it tries a1.jpg,
            // a2.jpg and so on. Given the path of an existing file, the result is always a
            // numbered name.
            string name = Path.GetFileNameWithoutExtension(filePath);
            string ext = Path.GetExtension(filePath);
            string dir = Path.GetDirectoryName(filePath);

            string fileName = string.Format("{0}{1}", name, ext);
            int index = 0;
            while (File.Exists(Path.Combine(dir, fileName)))
            {
                index++;
                fileName = string.Format("{0}{1}{2}", name, index, ext);
            }
            return fileName;

        }

        #endregion

        /// <summary>
        /// 将存储在数据库中的音乐的url转换成能在Flash里面播放的
        /// 格式类似这样：http://audio.yule.sohu.com/2007/11/14/43/202353943.mp3
        /// </summary>
        public static string GetMusicURL(string address)
        {
            StringBuilder sb = new StringBuilder();
            if (address.ToLower().StartsWith("http://"))
            {
                address = address.Substring(7);
            }
            string[] fileds = address.Split('/');
            sb.AppendFormat("{0}/", fileds[0]);
            for (int i = 1; i < fileds.Length; i++)
            {
                sb.AppendFormat("{0}/", HttpUtility.UrlEncode(fileds[i]));
            }
            sb.Remove(sb.Length - 1, 1);
            return string.Format("http://{0}", sb.ToString());
        }


        /// <summary>
        /// 根据ids生成分页的ids
        /// </summary>
        /// <param name="allIds">一定是包含所有ids（不分页）</param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public static int[] GetIds(List<int> allIds, int pageIndex, int pageSize)
        {
            int[] ids;

            // pageIndex is 1-based. With 25 ids and pageSize 10, page 3 starts at 20 and copies 5
            // ids; page 4 starts at 30, past the count, and returns an empty array. A start equal
            // to the count also yields an empty array, while pageIndex 0 or less gives a negative
            // start and CopyTo throws.
            int startIndex = (pageIndex - 1) * pageSize;
            if (startIndex > allIds.Count)
                return new int[0];
            int temp = startIndex + pageSize;
            int endIndex = temp > allIds.Count ? allIds.Count : temp;

            ids = new int[endIndex - startIndex];

            allIds.CopyTo(startIndex, ids, 0, ids.Length);

            return ids;
        }
    }
}
