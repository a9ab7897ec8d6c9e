/*
 * Fills a permission-denied skin with text chosen by sign-in state, plus a login link that sends
 * the visitor back afterwards. Anonymous visitors get the sign-in title, description and button
 * text. Signed-in visitors get a cannot-view title, with the sign-in description and button
 * hidden.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Spaces.Controls
{
	public class NoPermissionPart:SkinnedWebControl
	{
		//控件属性
        private Literal lSignIn,lTitle,lSignInDesc,lDescr;
        private HtmlButton btnSignIn;

		private string skinFilename = @"Layout/NoPermissionPart.ascx";

		public NoPermissionPart()
		{
			if (SkinFilename == null)
			{
				SkinFilename = skinFilename;
			}
		}

		protected override void InitializeSkin(Control skin)
		{
            lSignIn = skin.FindControl("lSignIn") as Literal;
            btnSignIn = skin.FindControl("btnSigIn") as HtmlButton;
            lTitle = skin.FindControl("lTitle") as Literal;
            lSignInDesc = skin.FindControl("lSignInDesc") as Literal;
            lDescr = skin.FindControl("lDescr") as Literal;

            if (!SpacesContext.Current.IsAuthenticated)
            {
                lTitle.Text = Globals.Text["NeedPermission_Title_SignIn"];
                lSignInDesc.Text = Globals.Text["NeedPermission_ToSee_Descr"];
                lDescr.Text = Globals.Text["NeedPermission_RequestPermission"];
                btnSignIn.InnerText = Globals.Text["NeedPermission_Button_SignIn"];
            }
            else
            {
                lTitle.Text = Globals.Text["NeedPermission_Title_CantView"];
                lDescr.Text = Globals.Text["NeedPermission_IsPrivate"];
                lSignInDesc.Visible=false;
                btnSignIn.Visible = false;
                
            }

			if (lSignIn != null)
			{
				string returnURL=SpacesContext.Current.Context.Request.QueryString["returnURL"];
				// An incoming returnURL is passed on; otherwise the current raw URL is used, so
				// the login page can send the visitor back here.
				if(string.IsNullOrEmpty(returnURL))
				{
					returnURL=SpacesContext.Current.Context.Request.RawUrl;
				}
				string url=Globals.GetSiteUrls().Login();
				// Picks the separator for appending the parameter. A login URL that already
				// contains '?' gets '&', as in /login?x=1&returnURL=…; otherwise it becomes
				// /login?returnURL=….
				if(url.IndexOf('?')!=-1)
				{
					url+="&";
				}
				else
				{
					url+="?";
				}
				// The return URL is URL-encoded so that its own '?' and '&' characters stay inside
				// the one parameter.
				string uu= string.Format("{0}returnURL={1}",url,HttpUtility.UrlEncode(returnURL));

                lSignIn.Text = uu;
			}
		}
	}
}
