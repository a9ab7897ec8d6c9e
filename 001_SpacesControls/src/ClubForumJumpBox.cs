/*
 * Renders a drop-down of the current club's forums that sends the browser to the chosen entry's
 * URL. The constructor fills it with a leading entry for the club home, then one entry per forum
 * except the root. It preselects the forum named by the ForumID request value and wires an
 * onchange script that navigates to the chosen value.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Spaces.Controls
{
    [ParseChildren(true)]
    public class ClubForumJumpBox : HtmlSelect
    {
        public ClubForumJumpBox()
        {
            SiteUrls urls = Globals.GetSiteUrls();

            int curForumID = this.ForumID;

            Items.Clear();
            ListItem li = new ListItem("所有版块....", urls.ClubHome(this.ClubID));
            System.Collections.Generic.List<Spaces.Club.ClubForum> forums = Spaces.Club.ClubForums.GetClubForums(this.ClubID);
            Items.Add(li);

            //找到根版块
            int rootid = getRootID(forums);
            // With no forum whose ParentID is below 1, the list keeps only the leading club-home
            // entry and gets no onchange handler.
            if (rootid == -1)
                return;

            foreach (Spaces.Club.ClubForum f in forums)
            {
                if (rootid != f.ID)
                {
                    li = new ListItem();
                    li.Text = string.Format("├『{0}』",f.Name);
                    li.Value = urls.ClubHome(this.ClubID, f.ID);
                    if (curForumID == f.ID)
                        li.Selected = true;
                    Items.Add(li);
                }
            }

            this.Attributes.Add("onchange", "location=this.options[this.selectedIndex].value;");
        }

        /// <summary>
        /// Returns the ID of the first forum, in list order, whose ParentID is below 1, or -1 when
        /// none is found.
        /// </summary>
        private int getRootID(System.Collections.Generic.List<Spaces.Club.ClubForum> fs)
        {
            foreach (Spaces.Club.ClubForum f in fs)
            {
                if (f.ParentID<1)
                    return f.ID;

            }
            return -1;
        }



        private int ClubID
        {
            get
            {
                return SpacesContext.Current.ClubID;
            }
        }

        private int ForumID
        {
            get
            {
                try
                {
                    // A missing or non-numeric ForumID makes int.Parse throw, and -1 is returned
                    // instead.
                    return int.Parse(SpacesContext.Current.Context.Request["ForumID"]);
                }
                catch
                {
                    return -1;
                }
            }
        }
    }
}
