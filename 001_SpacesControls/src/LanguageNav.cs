/*
 * Builds, in its constructor, one flag image and link per supported language. Each link reloads
 * the current page with l=<language> plus the request's other query parameters, and the links are
 * joined by '┆'.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI.WebControls;
using LanguagePack;

namespace Spaces.Controls {
	public class LanguageNav : Literal {
		public LanguageNav() {
			StringBuilder text = new StringBuilder();
			Dictionary<string, string> languages = Resources.SupportLanguages;
			string path = SpacesContext.Current.Context.Request.RawUrl;
            NameValueCollection nvc = new NameValueCollection();
            string lookpic = "<img style=\"margin-right:3px;\" src=\"" + Globals.ApplicationPath+ "/images/languages/{0}.gif" + "\"" + "alt=\"{0}\" />";
			string strpram = string.Empty;
			if ( path == null ) {
				return;
			}
			// The query part is parsed into nvc and cut off the path. For example,
			// '/p.aspx?l=en&page=2' leaves '/p.aspx' and '&page=2', so each link becomes
			// '/p.aspx?l=zh&page=2' before HTML encoding.
			int m = path.IndexOf("?");
			if (m != -1) {				
				strpram = path.Substring(m+1);
				GetParam(strpram, nvc);
				path = path.Substring(0,m);
			}
			StringBuilder sb = new StringBuilder();
			if (nvc.Count>0) {
				for (int i=0;i<nvc.Count;i++) {
					if (nvc.Keys[i] != null ) {
                        sb.Append("&");
						sb.Append(nvc.Keys[i]);
						sb.Append("=");
						if (nvc[i] != null ) {
							sb.Append(nvc[i]);
						}							
					}

				}				
			}

			foreach ( string l in languages.Keys ) {
                text.AppendFormat("{3}<a href=\"{0}?l={1}\">{2}</a>┆", HttpUtility.HtmlEncode(path), HttpUtility.HtmlEncode(l + sb.ToString()), languages[l], string.Format(lookpic, l));
			}
			// Drops the separator left after the last language.
			if ( text.Length > 1 ) {
				text.Remove( text.Length - 1, 1 );
			}
			this.Text = string.Format( "{0}", text.ToString() );

		}


		private void GetParam(string pram, NameValueCollection nvc)
		{
			if (pram != string.Empty)
			{
				string[] param = pram.Split('&');
				string[] p;
				foreach (string s in param)
				{
					p = s.Split('=');
					// Only pieces with exactly one '=' are kept, and the first value of a repeated
					// key wins. 'l' is removed afterwards so the old language is not carried into
					// the new links.
					if (p.Length == 2 && Array.IndexOf(nvc.AllKeys, p[0]) < 0)
					{
						nvc.Add(p[0], p[1]);
					}
				}

			}
            nvc.Remove("l");
		}	
	}
}
