/*
 * Shows a paged, searchable list of a club's members, each with an avatar, a profile link, a role
 * icon and an add-friend action. The constructor captures the club and, for a signed-in visitor,
 * that visitor's user config. InitializeSkin then finds the pager and repeater in the skin, wires
 * their events and binds the first page. GetMembers builds a query from the request's MemberType
 * and key values and the pager's position, and feeds the total count back into the pager.
 * rptMembers_ItemCreated fills each row, and the add-friend command stores the friendship and
 * rebinds so the rows re-render.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using Spaces.Club;
using Wellalix.WebUI;

namespace Spaces.Controls
{
    public class ClubFriends : ClubSkinnedWebControl
    {
        /// <summary>
        /// The club whose members are listed, taken from the blog context when the control is
        /// constructed.
        /// </summary>
        private ClubInfo clubInfo;
        private string skinFilename = "ClubFriends.ascx";
        /// <summary>
        /// Null for anonymous visitors. rptMembers_ItemCreated relies on that to hide the
        /// add-friend button, and the command handler only uses it after its own sign-in check.
        /// </summary>
        private UserConfig curUser;
        private AspNetPager membersPage;
        private Repeater rptMembers;

        public ClubFriends()
        {
            // A skin file name set before this point wins over the default.
            if (SkinFilename == null)
            {
                SkinFilename = skinFilename;
            }

            clubInfo = blogContext.ClubInfo;
            if (blogContext.Context.User.Identity.IsAuthenticated)
            {
                curUser = Users.GetUserConfig(blogContext.Context.User.Identity.Name);
            }
        }

        protected override void InitializeSkin(Control skin)
        {
            membersPage = skin.FindControl("membersPage") as AspNetPager;
            rptMembers = skin.FindControl("rptMembers") as Repeater;

            // Handlers are attached before BindMembers so that the ItemCreated handler sees every
            // row of the first binding.
            membersPage.PageChanged += new EventHandler(membersPage_PageChanged);
            rptMembers.ItemCreated += new RepeaterItemEventHandler(rptMembers_ItemCreated);
            rptMembers.ItemCommand += new RepeaterCommandEventHandler(rptMembers_ItemCommand);
            // Binds on every pass through skin setup, postbacks included, so the rows always have
            // data items to read.
            BindMembers();
        }

        /// <summary>
        /// Rebinds so the repeater shows the page the pager has moved to, because GetMembers reads
        /// CurrentPageIndex again.
        /// </summary>
        void membersPage_PageChanged(object sender, EventArgs e)
        {
            BindMembers();
        }

        private void BindMembers()
        {
            rptMembers.DataSource = GetMembers();
            rptMembers.DataBind();
        }

        private List<ClubMember> GetMembers()
        {
            ClubMemberType memberType = ClubMemberType.All;
            // A missing value leaves the type at All, and any parse failure also falls back to
            // All; for example "?MemberType=abc" lists every member type.
            if (blogContext.Context.Request["MemberType"] != null)
            {
                try
                {
                    memberType = (ClubMemberType)(int.Parse(blogContext.Context.Request["MemberType"]));
                }
                catch
                {
                    memberType = ClubMemberType.All;
                }
            }

            // Null when the request has no key, and it is then passed to the query as null.
            string key = blogContext.Context.Request["key"];

            ClubMemberQuery query=new ClubMemberQuery();
            query.ClubID=clubInfo.ClubID;
            query.PageIndex=membersPage.CurrentPageIndex;
            query.PageSize=membersPage.PageSize;
            query.KeyWord=key;
            query.MemberType=memberType;
            query.SortBy=SortClubMembersBy.Popular;
            // SearchMembers fills query.TotalRecords, so RecordCount must be read after this call
            // and not before.
            List<ClubMember> clist = Clubs.SearchMembers(query);
            membersPage.RecordCount = query.TotalRecords;
            membersPage.Pattern = Globals.GetSiteUrls().ClubFriend(ClubInfo.ClubID) + "?page=-9999";
            return clist;
        }

        private void rptMembers_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            // An anonymous click goes to login instead of adding a friend, so curUser is only used
            // past this check.
            if (!SpacesContext.Current.Context.User.Identity.IsAuthenticated)
            {
                SpacesContext.GoToLogin();
            }
            else if (e.CommandName == "addfriend")
            {
                SpacesDataProvider.Instance().AddFriend(curUser.Account, (string)e.CommandArgument, FriendType.Friend);
                // Rebinding rebuilds the row of the new friend, where IsFriend now hides its
                // button.
                BindMembers();
            }
        }

        private List<ClubMember> GetMembersByKey(string key)
        {
            List<ClubMember> members = new List<ClubMember>();
            List<ClubMember> clist = clubInfo.GetClubMembersByType(ClubMemberType.All);
            foreach (ClubMember member in clist)
            {
                if (member.NickName.IndexOf(key) != -1 || member.Account.IndexOf(key) != -1)
                {
                    members.Add(member);
                }
            }

            return members;
        }

        private void rptMembers_ItemCreated(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                ClubMember member = e.Item.DataItem as ClubMember;
                Image imgAvator = e.Item.FindControl("imgAvator") as Image;
                // A null or empty avatar name uses the site's default image. Otherwise the path is
                // the album root, then the account, then the Avatar folder, then the file name.
                if (member.AvatarImage == null || member.AvatarImage == string.Empty)
                {
                    imgAvator.ImageUrl = string.Format("{0}/images/AvatarImage.gif", Globals.ApplicationPath);
                }
                else
                {
                    imgAvator.ImageUrl = string.Format("{0}/{1}/Avatar/{2}", Config.GetConfig().BlogAlbumUrl, member.Account, member.AvatarImage);
                }
                imgAvator.ToolTip = member.NickName;

                HyperLink lnkNickName = e.Item.FindControl("lnkNickName") as HyperLink;
                // The nickname is user-entered text shown as link content, so it is HTML-encoded.
                lnkNickName.Text = HttpUtility.HtmlEncode(member.NickName);
                lnkNickName.NavigateUrl = Globals.GetSiteUrls().Default(member.Account);

                Literal ltlUpdated=e.Item.FindControl("ltlJoined") as Literal;
                ltlUpdated.Text = member.AddDated.ToString();

                Image imgTypeIcon = e.Item.FindControl("imgTypeIcon") as Image;
                imgTypeIcon.ImageUrl = getMemberIcon(member.MemberType);
                LinkButton lbtnAddFriend = e.Item.FindControl("lbtnAddFriend") as LinkButton;
                if (lbtnAddFriend != null)
                {
                    // The button shows only to a signed-in visitor, and only for members who are
                    // not already friends and are not the visitor. In every other case it is
                    // hidden.
                    if (curUser != null && !curUser.IsFriend(member.Account) && member.Account!=curUser.Account)
                    {
                        lbtnAddFriend.CommandArgument = member.Account;
                        lbtnAddFriend.CommandName = "addfriend";
                    }
                    else
                    {
                        lbtnAddFriend.Visible = false;
                    }
                }

                // Optional in the skin; when present, it is set to send to this row's member
                // account.
                SendMessage sendMsg = e.Item.FindControl("sendMsg") as SendMessage;
                if (sendMsg != null)
                {
                    sendMsg.ToUser = member.Account;
                }
            }
        }

        /// <summary>
        /// Managers get the boss icon and every other member type gets the plain member icon, both
        /// from the club skin's images folder.
        /// </summary>
        private string getMemberIcon(ClubMemberType type)
        {
            string imgName = "icon_member.gif";
            if (type == ClubMemberType.Manager)
            {
                imgName = "icon_boss.gif";
            }

            return string.Format("{0}/images/{1}", Globals.GetClubSkinPath(), imgName);

        }
    }
}
