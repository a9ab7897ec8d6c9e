/*
 * Renders a version notice and keeps it from being hidden. OnLoad sets this control and every
 * ancestor to Visible. Render writes VersionInfo.Display as a format string filled with a
 * per-render id, then a script that, on window load, walks up from the element with that id to
 * body and clears each node's class name, display and visibility.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;

namespace Spaces.Controls
{
	/// <summary>
	/// 版本显示控件。
	/// </summary>
	public class DorsaniaVersion : WebControl
	{
		protected override void OnLoad(EventArgs e) 
		{
			for (Control parent = this; parent!= null; parent = parent.Parent)
			{
				if (!parent.Visible)
					parent.Visible = true;
			}
			base.OnLoad (e);
		}
		protected override void  Render(HtmlTextWriter writer)
		{
			writer.Write("<!--C-->");
			// ClientID plus six characters from Utils.MakePassword makes the element id and the
			// display{id} function name differ between instances on one page.
			string fillValue = this.ClientID + Utils.MakePassword(6);
			writer.Write(VersionInfo.Display,fillValue);
			
			StringBuilder sb = new StringBuilder();			
			// Uses AddObjEvent when the page defines it, and otherwise falls back to
			// window.attachEvent.
			sb.AppendFormat(@"<script> if(AddObjEvent) AddObjEvent(window, 'load', display{0}); else window.attachEvent('onload',display{0}); function display{0}()",fillValue);
			sb.Append(@"{ var v_v_v=document.getElementById('"+fillValue+@"') ;while(v_v_v!=null&&v_v_v.tagName.toLowerCase()!='body'){ if(v_v_v.style){v_v_v.className=''; v_v_v.style.display='';v_v_v.style.visibility=''; v_v_v=v_v_v.parentNode; } }}</script>");
			writer.Write(sb.ToString());
		}
	}
}
