/*
 * Applies the site's download-limit rules to anonymous visitors, then writes the current file's
 * download URL into the skin's FlashUrl literal. The checks run first, so a blocked request ends
 * before any URL is produced.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Spaces.Controls
{
    public class FlashPlayer : FileSkinnedWebControl
    {
        Literal FlashUrl;

        private string skinFilename = @"FlashPlayer.ascx";

        public FlashPlayer()
        {
            if (SkinFilename == null)
            {
                SkinFilename = skinFilename;
            }
        }

        protected override void InitializeSkin(Control skin)
        {
            //盗链控制
            if (!Page.User.Identity.IsAuthenticated)
            {
                if (Globals.GetSiteSettings().DownloadLimitType == DownloadLimitType.OnlyFromLocal)
                {
                    // OnlyFromLocal requires a referrer whose host equals the request's
                    // Server_Name. A missing referrer, or one from another host, ends the response
                    // with a message.
                    if (blogContext.Context.Request.UrlReferrer == null ||
                        blogContext.Context.Request.UrlReferrer.Host != blogContext.Context.Request.ServerVariables["Server_Name"])
                    {
                        blogContext.Context.Response.Write("<font color=red>已禁止从外部连接下载本站文件!</font><br>");
                        blogContext.Context.Response.End();
                    }
                }

                // NeedLogin ends the response for every anonymous visitor.
                if (Globals.GetSiteSettings().DownloadLimitType == DownloadLimitType.NeedLogin)
                {
                    blogContext.Context.Response.Write("<font color=red>请登录后再查看本站资源!</font><br>");
                    blogContext.Context.Response.End();
                }
            }

            FlashUrl = skin.FindControl("FlashUrl") as Literal;
            if (FlashUrl == null)
                return;

            string account = blogContext.Account;
            // The URL is built from the inherited Account and CurrentFile members.
            string url = Globals.GetSiteUrls().DownloadPage(Account, CurrentFile.FileID);
            FlashUrl.Text = url;
        }
    }
}
