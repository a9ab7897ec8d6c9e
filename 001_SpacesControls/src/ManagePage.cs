/*
 * A base class for admin pages that enforces access through CheckPermissionAttribute. The
 * constructor picks the permission manager from the attribute on the concrete page class. OnInit
 * then runs, in order, a license check for statistics pages, an admin check and the class-level
 * permission check before base.OnInit. Pages can also check a single method with CheckMethod.
 * Failures either redirect to MsgPage.aspx or write a navigation script and end the response, so
 * nothing after a failed check runs.
 */
using System; 
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Reflection;
using System.Diagnostics;

using WebControls = System.Web.UI.WebControls;
namespace Spaces.Controls
{
    public class ManagePage : ManagePageBase
    {
        /// <summary>
        /// Returns null for anonymous users. An authenticated user without a config is sent to the
        /// login page, and the response ends.
        /// </summary>
        public override UserConfig UserConfig
        {
            get
            {
                if (!User.Identity.IsAuthenticated)
                    return null;

                UserConfig cfg = Spaces.Users.GetUserConfig(User.Identity.Name);
                if (cfg != null)
                    return cfg;
                RedirectToLoginPage();
                return null;
            }
        }



        public ManagePage()
            : base()
        {
            // GetType returns the derived page class, so the attribute is read from the concrete
            // page; without it, ApplicationType and PermissionManager keep the base class values.
            Type thisType = this.GetType();
            CheckPermissionAttribute att = Attribute.GetCustomAttribute(thisType, typeof(CheckPermissionAttribute)) as CheckPermissionAttribute;

            if (att != null)
            {
                this.ApplicationType = att.ApplicationType;
                this.PermissionManager = Spaces.PermissionManager.Instance(att.ApplicationType);
            }


        }

        /// <summary>
        /// 检查类的访问权限
        /// </summary>
        public void CheckClass()
        {
            Type thisType = this.GetType();
            CheckPermissionAttribute att = Attribute.GetCustomAttribute(thisType, typeof(CheckPermissionAttribute)) as CheckPermissionAttribute;
            // The attribute's AllMask is checked against the page's own PermissionManager.
            if (att != null)
                Check(att.AllMask);

        }

        /// <summary>
        /// 检查方法的访问权限 如果没有指定方法名 则检查调用方法自己
        /// </summary>
        public void CheckMethod()
        {
            // Passing null makes the overload below work out the caller's name from the stack.
            this.CheckMethod(null);



        }
        /// <summary>
        ///  检查方法的访问权限
        /// </summary>
        public void CheckMethod(string methodName)
        {
            Type thisType = this.GetType();
            string name = methodName;
            // An empty or null name is replaced by the first calling method declared outside
            // ManagePage.
            if (string.IsNullOrEmpty(name))
                name = GetCallerName();



            // Matches every method with that name, ignoring case, including overloads and
            // non-public ones; each overload carrying the attribute is checked, and the first
            // failure redirects.
            MemberInfo[] mis = thisType.FindMembers(MemberTypes.Method,
                BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                Type.FilterNameIgnoreCase, name) as MemberInfo[];


            foreach (MemberInfo mi in mis)
            {
                MethodInfo mi2 = mi as MethodInfo;
                CheckPermissionAttribute att = Attribute.GetCustomAttribute(mi2, typeof(CheckPermissionAttribute)) as CheckPermissionAttribute;
                if (att != null)
                    Check(att.AllMask);
            }


        }

        private static string GetCallerName()
        {
            StackTrace st = new StackTrace();
            // Starts at frame 1 to skip GetCallerName itself, and skips frames declared on
            // ManagePage so that both CheckMethod overloads are passed over. It returns an empty
            // string when no other frame exists, and then FindMembers matches nothing.
            for (int i = 1; i < st.FrameCount; i++)
            {
                MethodBase m = st.GetFrame(i).GetMethod();
                if (m != null && m.DeclaringType != typeof(ManagePage))
                    return m.Name;
            }
            return string.Empty;
        }

        /// <summary>
        /// 检查权限 没有则直接跳转 
        /// </summary>
        /// <param name="permissions"></param>
        public void Check(Permission permissions)
        {

            // On failure, redirects to MsgPage.aspx with a URL-encoded message; Response.Redirect
            // ends the response by default.
            if (!CheckPermission(permissions))
            {
                string url = string.Format("MsgPage.aspx?msg={0}", System.Web.HttpUtility.UrlEncode("您没有权限访问该资源"));
                Response.Redirect(url);

            }
        }

        public void Check(ApplicationType appType, Permission permissions)
        {
            // Checks against the manager for the given application type instead of the page's own.
            PermissionManager pm = Spaces.PermissionManager.Instance(appType);
            if (!CheckPermission(pm, permissions))
            {
                string url = string.Format("MsgPage.aspx?msg={0}", System.Web.HttpUtility.UrlEncode("您没有权限访问该资源"));
                Response.Redirect(url);
            }

        }
        protected override void OnInit(EventArgs e)
        {
            string rawUrl = Request.RawUrl;
            // When LicenseType is below 1, any URL containing a path like "/sta_visits.aspx" gets
            // a notice, and the response ends.
            if (Config.GetConfig().LicenseType < 1
                && Regex.IsMatch(rawUrl, @"/sta_\w+\.aspx", RegexOptions.IgnoreCase))
            {
                Response.Write("商业版功能，您目前的授权信息不支持该功能！");
                Response.End();
            }

            // Every page requires CanManageSpace under the System application type, whatever its
            // own attribute says; RedirectToLoginPage ends the response, so CheckClass is not
            // reached.
            if (!ChkAdmin())
                RedirectToLoginPage();

            CheckClass();

            base.OnInit(e);
        }

        public bool ChkAdmin()
        {
            return this.CheckPermission(Spaces.PermissionManager.Instance(ApplicationType.System), Permission.CanManageSpace);
        }


        /// <summary>
        /// 搜索 按帐户
        /// </summary>
        public string SearchAccount
        {
            get
            {
                return Request.QueryString["byAccount"];
            }
        }

        string message;
        public string Message
        {
            get { return message; }
            // An empty value is ignored and the stored message stays as it was. Otherwise the text
            // from Msg.GetMsg is appended to an ltlMsg literal on the page, or else on the master
            // page, so several messages in one request pile up. Without such a literal, an alert
            // script is registered under the key "msg", and ClientScript keeps only the first
            // block registered with a given type and key.
            set
            {
                if (string.IsNullOrEmpty(value))
                    return;

                Literal ltlMsg = null;
                ltlMsg = this.FindControl("ltlMsg") as Literal;
                if (ltlMsg == null && this.Master != null)
                {
                    ltlMsg = this.Master.FindControl("ltlMsg") as Literal;
                }


                if (ltlMsg != null)
                {
                    if (!string.IsNullOrEmpty(value))
                        ltlMsg.Text += Msg.GetMsg(value);
                    else
                        ltlMsg.Text = string.Empty;
                }
                else
                {
                    ClientScript.RegisterClientScriptBlock(this.GetType(), "msg"
                        , string.Format("<script>alert('{0}');</script> ", value));
                }

                this.message = value;

            }
        }


        public void Logout()
        {
            FormsAuthentication.SignOut();
            // The auth cookie and the session are cleared before the login redirect.
            Session.Abandon();


            RedirectToLoginPage();
            Response.End();

        }

        /// <summary>
        /// Navigates with a script instead of an HTTP redirect, which also works from inside a
        /// frame: it targets the parent window. In a top-level window, parent is the window itself.
        /// Response.End stops everything after this call.
        /// </summary>
        public void GotoUrl(string url)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<script>\n");
            sb.Append("if(parent!=null)\n");
            sb.AppendFormat("parent.window.location.href='{0}';\n", url);
            sb.Append("else\n");
            sb.AppendFormat("window.location.href='{0}';\n", url);
            sb.Append("</script>");

            Response.Write(sb.ToString());
            Response.End();

        }

        public void RedirectToLoginPage()
        {
            // The relative "login.aspx" resolves against the current page's folder.
            GotoUrl(@"login.aspx");

        }
    }
}
