using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Spaces.BBS;
using System.Collections.Generic;
using System.Web;
namespace Spaces.Controls.BBS
{
    [ParseChildren(true)]
    public class ForumJumpBox : HtmlSelect
    {
        /// <summary>
        /// Builds the whole dropdown in the constructor, so the items and the selection reflect the
        /// request current when the control is created.
        /// </summary>
        public ForumJumpBox()
        {
            int forumid = ForumID;
            Items.Clear();
            ListItem li = new ListItem("论坛跳转到....", "-1");
            List<ForumGroup> forumgroups = Forums.GetForumGroups();
            // Each group becomes a header item valued "-1", followed by one item per forum whose
            // value is the forum's ID.
            foreach (ForumGroup forumgroup in forumgroups)
            {
                ListItem li1 = new ListItem();
                li1.Text = string.Format("╋{0}", forumgroup.Name);
                li1.Value = "-1";
                Items.Add(li1);
                foreach (Forum forum in forumgroup.Forums)
                {
                    ListItem li2 = new ListItem();
                    li2.Text = string.Format("├『{0}』", forum.Name);
                    li2.Value = string.Format("{0}", forum.ID);
                    // Preselects the forum named by the request's ForumID; for example, ?ForumID=7
                    // selects the item whose value is 7.
                    if (forumid == forum.ID)
                    {
                        li2.Selected = true;
                    }
                    Items.Add(li2);
                }
            }
            // A forum item navigates to viewForum.aspx with its ID; choosing an item valued "-1",
            // such as a group header, leaves the page where it is.
            this.Attributes.Add("onchange", "if(this.options[this.selectedIndex].value!='-1'){location='viewForum.aspx?ForumID='+this.options[this.selectedIndex].value;}else{ return ;location='index.aspx?GroupID='+this.options[this.selectedIndex].value;}");
        }

        /// <summary>
        /// Any parse failure, including a missing or non-numeric value, yields -1.
        /// </summary>
        private int ForumID
        {
            get
            {
                try
                {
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
