/*
 * Shows one user-defined HTML block. Given a nonzero id, InitializeSkin writes that id into modID.
 * It then scans the page owner's lists from UserLists for the entry with the same id and puts its
 * Title and Description into modTitle and HtmlCode as they are, without encoding.
 */
using System.Web; 
using System.Data.OleDb; 
using System.Collections.Generic; 
using System.Web.UI; 
using System.Web.UI.WebControls; 
using System.Web.UI.HtmlControls; 

using Spaces; 
using Spaces.Controls; 
using Spaces.Configuration; 

namespace Spaces.Controls
{
	public class UserHtmlPart : SkinnedWebControl
	{
        public string ModuleName
        {
            get { return moduleName; }
        }
        string moduleName = "UserHtmlPart";


        string skinFilename = @"Layout/UserHtmlPart.ascx";

        private int HtmlID = 0;
        private Literal HtmlCode;
        private Literal modID;
        private Literal modTitle;

        /// <summary>
        /// With this constructor, HtmlID stays 0, and InitializeSkin returns before filling
        /// anything.
        /// </summary>
        public UserHtmlPart()
        {
            if (this.SkinFilename == null)
                this.SkinFilename = skinFilename;

        }

        public UserHtmlPart(int _HtmlID)
        {
            if (this.SkinFilename == null)
                this.SkinFilename = skinFilename;

            this.HtmlID = _HtmlID;
        }
        protected override void InitializeSkin(Control skin)
        {
            if (HtmlID == 0)
                return;

            this.modID = skin.FindControl("modID") as Literal;
            if (modID != null)
            {
                modID.Text = HtmlID.ToString();
            }

            UserConfig grp = blogContext.UserConfig;
            this.modTitle = skin.FindControl("modTitle") as Literal;
            this.HtmlCode = skin.FindControl("HtmlCode") as Literal;

            // A linear scan that stops at the first matching id; with no match, the title and body
            // literals keep their skin text.
            List<UserList> HtmlList = UserLists.GetUserListByAccount(grp.Account);
            foreach (UserList list in HtmlList)
            {

                if (list.ID == HtmlID)
                {
                    this.modTitle.Text = list.Title;
                    this.HtmlCode.Text = list.Description;
                    break;

                }
            }

        }
    }
}
