/*
 * Builds small script snippets that show messages through dialog helpers defined in the page; each
 * method returns the script as a string for the caller to write out.
 */
using System;
using System.Text;
using System.Web.UI;


namespace Spaces.Controls
{
    /// <summary>
    /// 控件应用层信息显示
    /// </summary>
    public class Msg
    {

        /// <summary>
        /// 返回信息
        /// </summary>
        /// <param name="str">信息</param>
        /// <param name="url">地址</param>
        /// <returns>信息地址</returns>
        public static string GetMsg(string str, string url)
        {
            StringBuilder sBuilder = new StringBuilder();
            // Uses the parent window's dialog when the page sits in a frame that has one, and a
            // local dialog otherwise.
            sBuilder.Append("<script>var sDialog ; if(parent&&parent.dialog) sDialog= new parent.dialog(); else sDialog= new dialog();");
            sBuilder.Append("sDialog.init();");
            sBuilder.Append("sDialog.set('src',2);");
            // Single quotes are removed so the message cannot end the JS string; the url on the
            // next line is inserted unchanged inside escaped quotes.
            sBuilder.AppendFormat("sDialog.event('{0}','');", str.Replace("'", ""));                       
            sBuilder.AppendFormat("sDialog.button('dialogOk','document.location.href=\\'{0}\\';');</script>", url);
            return sBuilder.ToString();
        }

        /// <summary>
        /// 返回信息
        /// </summary>
        /// <param name="msg">提示信息</param>
        /// <returns></returns>
        public static string GetMsg(string msg)
        {
            StringBuilder sBuilder = new StringBuilder();
            sBuilder.Append("<script type='text/javascript' language='javascript'>\r\nvar d = new dialog();d.init();\r\nd.set('src','2');\r\nd.set('title','系统提示信息');");
            // Here the message is inserted unchanged inside single quotes.
            sBuilder.AppendFormat("d.event('{0}', ' ','',' ');</script>", msg);
            return sBuilder.ToString();
        }
        /// <summary>
        /// 返回信息
        /// </summary>
        /// <param name="msg">提示信息</param>
        /// <returns></returns>
        public static string GetErrMsg(string msg)
        {
            // Passes the message unchanged to the page's _error_msg_show function.
            return string.Format("<script>_error_msg_show('{0}');</script>", msg);
        }


    }
}
