/*
 * Saves a signed-in user's page layout. The layout arrives as XML in the homePageLayout form
 * field: a root L holds Rs, each child of Rs holds Ps, and each Ps child's T attribute names a
 * module. The rebuilt rows, the posted colour and layout choices, and the user's existing Style
 * are written back to the config, then the user is redirected home.
 */
using System;
using System.Web;

namespace  Spaces.Controls
{
	/// <summary>
	/// Summary description for dllayoutsettings.
	/// </summary>
	public class dllayoutsettings : System.Web.UI.Page
	{
		private string Account
		{
			get { return SpacesContext.Current.Context.User.Identity.Name; }
		}

		protected override void OnLoad(EventArgs e)
		{
			string account = SpacesContext.Current.Context.User.Identity.Name;
			// An empty or null account writes the login message and ends the response.
			if (account == null || account == string.Empty) 
			{
				Response.Write(Globals.Text["dllayoutsettings_Login"]);
				Response.End();
			}

			UserLayout userLayout = new UserLayout();
			UserConfig userConfig = Users.GetUserConfig(account);
			Theme t = Globals.GetThemes().FindSpacesTheme(userConfig.Theme);

			string blog1Layout = Request.Form["homePageLayout"];

			// The existing custom style is saved before the layout object is replaced, then
			// restored at the end.
			string strCSS = string.Empty;
			if (userConfig.Layout != null
				&&  !string.IsNullOrEmpty(userConfig.Layout.Style))
			{
				strCSS = userConfig.Layout.Style;
			}

			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			// A null XmlResolver means external resources are not resolved while the posted XML
			// loads.
			doc.XmlResolver = null;
			doc.LoadXml(blog1Layout);

			userLayout.Style = string.Empty;
			System.Xml.XmlNode root = doc.SelectSingleNode("L");
			userLayout.Rows.Clear();

			// Example: <L><Rs><R><Ps><P T="BlogPart"/></Ps></R></Rs></L> yields one row with one
			// BlogPart cell. Every child of Rs must contain a Ps element.
			for(int i = 0; i<root["Rs"].ChildNodes.Count; i++)
			{
				ThemeRow row = new ThemeRow();
				foreach(System.Xml.XmlNode node in root["Rs"].ChildNodes[i]["Ps"])
				{
					ThemeCell cell = new ThemeCell();
					cell.ModuleName = node.Attributes["T"].Value;
					cell.Parameter = String.Empty;
					// Modules named twealui or adpart, in any case, are dropped; a row is still
					// added even if every cell in it was dropped.
					if(cell.ModuleName.ToLower() != "twealui" &&  cell.ModuleName.ToLower() != "adpart")
					{
						row.Add(cell);
					}
				}
				userLayout.Rows.Add(row);
			}

			userConfig.Layout = userLayout;
			userConfig.Layout.Theme = Request.Form["rColor"];
			userConfig.Layout.Layout = Request.Form["rLayout"];
			userConfig.Layout.Style = strCSS;
			
			Users.UpdateUserConfig(userConfig);

			Response.Redirect(Globals.GetSiteUrls().Default(userConfig.Account));
			base.OnLoad (e);
		}
	}
}
