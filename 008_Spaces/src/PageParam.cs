/*
 * Static helpers that read request values from HttpContext.Current, so every public method throws
 * when there is no current request. Integer readers return -1 when the key is missing or the value
 * does not convert, and the string reader returns an empty string. Query-string values are cut at
 * a '#' that is not their first character. The form helpers collect the values of all fields whose
 * names start with a prefix. GetPageParams and AddPageParams rebuild the current query string for
 * building links.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.Specialized;

namespace Spaces
{
    #region PageParam
    /*
     为了解决重写URL,需要添加一个最基本的PageParam,专门用来读取参数.
     取代了UserControlCommon.GetIntParam(string key)和UserControlCommon.GetStringParam(string key)
     增加了页面的通用性和可重用性.
    */
    public class PageParam
    {
        public static int GetIntValue(string key)
        {
            return GetIntFromQueryString(key);
        }
        public static int GetPostIntValue(string key)
        {
            return GetIntFromPostString(key);
        }

        public static string GetStringValue(string key)
        {
            string returnValue = string.Empty;

            string urlValue = GetContext().Request.QueryString[key];

            if (urlValue == null)
                return returnValue;

            try
            {
                // A '#' at position 0 is not cut. For example, "abc#top" becomes "abc", but "#top"
                // is returned unchanged.
                if (urlValue.IndexOf("#") > 0)
                    urlValue = urlValue.Substring(0, urlValue.IndexOf("#"));

                returnValue = urlValue;
            }
            catch { }

            return returnValue;
        }
        /// <summary>
        /// 活去Request.Form中取出附合条件对象
        /// 提如:txtCheck_A_头发,txtCheck_B_眼神.fix=txtCheck_
        /// 返会结果为: 头发,眼神
        /// </summary>
        /// <param name="fix">查询前缀</param>
        /// <returns>返回forim中 以fix开头的对象VALEU</returns>
        public static string GetParamList(string fix)
        {
            NameValueCollection formValue = GetContext().Request.Form;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < formValue.Count; i++)
            {
                // The prefix match is case-sensitive. For example, fields txtCheck_A=x,
                // txtCheck_B=y and other=z with fix "txtCheck_" give "x,y".
                if (formValue.GetKey(i).StartsWith(fix))
                {
                    sb.AppendFormat("{0},", formValue[i]);
                }
            }
            // This drops the trailing comma that AppendFormat leaves after the last value. When no
            // field matches, the result is an empty string.
            if (sb.Length > 0)
                sb.Remove(sb.Length - 1, 1);
            return sb.ToString();
        }
        /// <summary>
        /// 活去Request.Form中取出附合条件对象参数
        /// 提如:txtCheck_A_头发,txtCheck_B_眼神.fix=txtCheck_
        /// 返会结果为: 头发  眼神
        /// </summary>
        /// <param name="fix">查询前缀</param>
        /// <returns>返回forim中 以fix开头的对象VALEU</returns>
        public static string[] GetParamArr(string fix)
        {
            NameValueCollection formValue = GetContext().Request.Form;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < formValue.Count; i++)
            {
                if (formValue.GetKey(i).StartsWith(fix))
                {
                    sb.AppendFormat("{0},", formValue[i]);
                }
            }
            if (sb.Length > 0)
                sb.Remove(sb.Length - 1, 1);
            // When no field matches, splitting the empty string gives a one-element array holding
            // "", not an empty array. A value that itself contains a comma is split into several
            // elements.
            return sb.ToString().Split(',');
        }
        /// <summary>
        /// 得到请求传递的参数
        /// </summary>
        /// <returns>QUERYSTRING中的全部参数,并拼成参数字符串</returns>
        public static string GetPageParams()
        {
            NameValueCollection qs = GetContext().Request.QueryString;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < qs.Count; i++)
            {
                // The first pair gets '?' and later pairs get '&'. For example, keys id=3 and p=2
                // give "?id=3&p=2". With no query string the result is empty.
                if (i == 0)
                    sb.AppendFormat("?{0}={1}", qs.GetKey(i), qs[i]);
                else
                    sb.AppendFormat("&{0}={1}", qs.GetKey(i), qs[i]);
            }
            return sb.ToString();
        }
        /// <summary>
        /// 添加连接请求
        /// </summary>
        /// <param name="param">New键名</param>
        /// <param name="Value">新值</param>
        /// <returns>当前请求中添加了!param=value的Url</returns>
        public static string AddPageParams(string param, string Value)
        {
            // Appends "&param=Value" to the rebuilt query ("?param=Value" when it is empty),
            // e.g. "?id=3" with ("p","2") gives "?id=3&p=2".
            string pageParams = GetPageParams();
            return string.Format("{0}{1}{2}={3}", pageParams, pageParams.Length == 0 ? "?" : "&", param, Value);
        }
        private static System.Web.HttpContext GetContext()
        {
            return System.Web.HttpContext.Current;
        }

        public static int GetIntFromQueryString(string key)
        {
            return GetIntFromQueryString(GetContext(), key);
        }

        public static int GetIntFromPostString(string key)
        {
            return GetIntFromPostString(GetContext(), key);
        }
        public static int GetIntFromPostString(System.Web.HttpContext context, string key)
        {
            // -1 is the "missing or invalid" result, so a posted value of "-1" cannot be told
            // apart from a missing or invalid one.
            int returnValue = -1;
            string urlValue = context.Request.Form[key];
            if (urlValue == null)
                return returnValue;
            try
            {
                // Unlike the query-string reader, form values are not cut at '#'.
                returnValue = Convert.ToInt32(urlValue);
            }
            catch { }
            return returnValue;
        }
        public static int GetIntFromQueryString(System.Web.HttpContext context, string key)
        {
            int returnValue = -1;

            string urlValue = context.Request.QueryString[key];

            if (urlValue == null)
                return returnValue;

            try
            {
                // For example, "12#top" becomes "12" and then converts to 12, while "#12" is left
                // whole, fails to convert, and gives -1.
                if (urlValue.IndexOf("#") > 0)
                    urlValue = urlValue.Substring(0, urlValue.IndexOf("#"));

                returnValue = Convert.ToInt32(urlValue);
            }
            catch { }

            return returnValue;
        } 
    }
    #endregion
}
