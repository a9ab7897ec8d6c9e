/*
 * Shows up to 20 members of a club, filtered by member type, under a heading chosen from that
 * type. The constructor captures the club from the context. InitializeSkin sets the title, points
 * the more link at the club's ClubFriend URL and binds the repeater to the members that GetMembers
 * collects. The ItemCreated handler then fills each row's name link and avatar. MemberType must be
 * assigned before InitializeSkin runs, because both the title and the member query read it.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;

using Spaces.Club;

namespace Spaces.Controls
{
    /// <summary>
    /// 俱乐部指定类型的会员
    /// </summary>
    public class ClubMembersPart : ClubSkinnedWebControl
    {
        private ClubInfo clubInfo;

        private Repeater rptMembers;
        private HyperLink lnkMore;
        private Literal ltlTitle;

        private string skinFilename = @"Layout/ClubMembersPart.ascx";
        /// <summary>
        /// 9999 lies outside the named member types. setTitle maps it to the newest-members
        /// heading, and GetMembers passes it unchanged to GetClubMembersByType.
        /// </summary>
        private ClubMemberType memberType = (ClubMemberType)9999;

        public ClubMembersPart()
        {
            if (SkinFilename == null)
            {
                SkinFilename = skinFilename;
            }

            // Captured once, so the club is the one in the context at construction time.
            clubInfo = blogContext.ClubInfo;
        }

        public ClubMemberType MemberType
        {
            get { return memberType; }
            set { memberType = value; }
        }

        protected override void InitializeSkin(Control skin)
        {
            ltlTitle = (Literal)skin.FindControl("ltlTitle");

            setTitle();

            rptMembers = skin.FindControl("rptMembers") as Repeater;
            lnkMore = skin.FindControl("lnkMore") as HyperLink;
            if (lnkMore != null)
            {
                lnkMore.NavigateUrl = Globals.GetSiteUrls().ClubFriend(clubInfo.ClubID);
                
            }
            if (rptMembers != null)
            {
                rptMembers.ItemCreated += new RepeaterItemEventHandler(rptMembers_ItemCreated);
                // Capped at 20 rows; GetMembers stops enumerating as soon as the count is reached.
                rptMembers.DataSource = GetMembers(20);
                rptMembers.DataBind();
            }

            
        }



        private void setTitle()
        {
            if (ltlTitle == null)
                return;


            // Types without a case leave the literal's text from the skin untouched.
            switch (MemberType)
            {
                case (ClubMemberType)9999:
                    {
                        ltlTitle.Text = "最新加入";
                        break;
                    }
                case ClubMemberType.Partner:
                       {
                           ltlTitle.Text = "贵宾";
                           break;
                       }
                case ClubMemberType.BOSS:
                   {
                       ltlTitle.Text = "圈议员";
                       break;
                   }
            }
        }


        /// <summary>
        /// Copies members in enumeration order up to count. With count 20 and 35 members, it
        /// returns the first 20; with 5 members, it returns all 5.
        /// </summary>
        private List<ClubMember> GetMembers(int count)
        {
            List<ClubMember> list = new List<ClubMember>();

            int a = 0;

            foreach (ClubMember member in clubInfo.GetClubMembersByType(MemberType))
            {
                list.Add(member);
                a++;

                if (a >= count)
                    break;
            }

            return list;
        }

        private void rptMembers_ItemCreated(object sender, RepeaterItemEventArgs e)
        {
            // Only data rows carry a member.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                Spaces.Club.ClubMember member = e.Item.DataItem as Spaces.Club.ClubMember;

                // DataItem is null when rows are rebuilt from view state, so such rows are left
                // unfilled.
                if (member == null)
                    return;
                HyperLink lnkName = (HyperLink)e.Item.FindControl("lnkName");
                // The nickname is encoded because HyperLink.Text is rendered as markup.
                lnkName.Text = HttpUtility.HtmlEncode(member.NickName);
                lnkName.NavigateUrl = Globals.GetSiteUrls().Default(member.Account);
                lnkName.Target = "_blank";
                Image imgAvatar = (Image)e.Item.FindControl("imgAvatar");
                // A null or empty avatar falls back to the site's default image. Otherwise the
                // path is the album base URL, the account and the file name, for example
                // base/acct/Avatar/a.jpg.
                if (string.IsNullOrEmpty(member.AvatarImage))
                {
                    imgAvatar.ImageUrl = string.Format("{0}/images/AvatarImage.gif", Globals.ApplicationPath);
                }
                else
                {
                    imgAvatar.ImageUrl = string.Format("{0}/{1}/Avatar/{2}", Config.GetConfig().BlogAlbumUrl, member.Account, member.AvatarImage);
                }
                imgAvatar.AlternateText = member.NickName;


            }
        }
    }
}
