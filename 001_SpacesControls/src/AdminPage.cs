/*
 * Base page for admin screens. It fixes the master page in PreInit and adds an admin stylesheet to
 * the master's ThemeCss literal on load. It also exposes the signed-in account, that account's
 * lazily loaded config and a Message property. Setting Message writes into the master's ltlMsg
 * literal when one exists, and falls back to a client-side alert otherwise.
 */
using System;
using System.Text.RegularExpressions;
using System.Web.UI;
namespace Spaces.Controls {
    public class AdminPage : Page {

        /// <summary>
        /// userConfig
        /// </summary>
        private UserConfig userConfig;
        /// <summary>
        /// Message
        /// 使用Master 中的ltlMsg显示
        /// </summary>
        private string message;

        protected override void OnPreInit(EventArgs e) {
            base.OnPreInit(e);
            // MasterPageFile can only be changed up to PreInit; setting it later in the page life
            // cycle throws.
            this.MasterPageFile = Globals.GetSkinPath() +"/CommMaster.master";
        }

        #region Language
        /// <summary>
        /// Language
        /// </summary>
        public string Language {
            get { return SpacesContext.Current.Language; }
        }

        #endregion

        protected override void OnLoad(System.EventArgs e) {
            System.Web.UI.WebControls.Literal skin = null;
            if (this.Master != null)
                skin = this.Master.FindControl("ThemeCss") as System.Web.UI.WebControls.Literal ;
            if (skin != null)
                skin.Text += string.Format("\n<link rel='stylesheet' type='text/css' href='{0}/admin/admin.css' />",Globals.ApplicationPath);
            // The stylesheet link is appended before base.OnLoad, so Load handlers of derived
            // pages already see it.
            base.OnLoad(e);
        }


        #region Account

        public string Account {
            get { return User.Identity.Name; }
        }

        #endregion

        #region UserConfig

        public UserConfig UserConfig {
            get {
                // Cached on the page instance, so the config is fetched at most once per request
                // once it is non-null.
                if (userConfig == null)
                    userConfig = Users.GetUserConfig(Account);
                return userConfig;
            }
        }
        #endregion

        #region Message
        /// <summary>
        /// Message
        /// </summary>
        public string Message {
            get { return this.message; }
            // Each run of single quotes is replaced by a backslash plus a double quote, e.g. a''b
            // becomes a\"b, so the text stays inside the single-quoted alert string.
            set {
                //过滤单引号
                message = Regex.Replace(value, "[']+", "\\\"");
                System.Web.UI.WebControls.Literal ltlMsg = null;
                if (this.Master != null)
                    ltlMsg = this.Master.FindControl("ltlMsg") as System.Web.UI.WebControls.Literal;
                // Without ltlMsg the message becomes an alert script; the type and key "msg"
                // register one block per page, so later messages in the same request are not
                // added.
                if (ltlMsg != null) {
                    // A non-empty value is appended through Msg.GetMsg, so several messages can
                    // pile up; an empty value clears the literal.
                    if (!string.IsNullOrEmpty(value))
                        ltlMsg.Text += Msg.GetMsg(this.message);
                    else
                        ltlMsg.Text = string.Empty;
                }
                else
                    ClientScript.RegisterClientScriptBlock(this.GetType(), "msg", string.Format("<script>alert('{0}');</script> ", message));
            }
        }
        #endregion
    }
}
