/*
 * Skinned sidebar that shows the first few friends of blogContext.UserConfig, plus a link to the
 * full friends page. Each friend gets a home page link, a send-message target and an avatar.
 * GetNewList cuts the list before binding, and the repeater's ItemCreated handler fills each row.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Spaces;
using System.Collections.Generic;

namespace Spaces.Controls
{
	public class FriendsPart : SkinnedWebControl
	{
        private UserConfig UserConfig;

        private Repeater rptFriends;
        private HyperLink lnkMore;
        private string skinFilename = "Layout/FriendsPart.ascx";

		public FriendsPart()
		{
            if (this.SkinFilename == null)
                this.SkinFilename = skinFilename;
            // The config is taken at construction; InitializeSkin reads its Friends and Account.
            UserConfig = blogContext.UserConfig;
        }

        protected override void InitializeSkin(Control skin)
        {
            rptFriends = skin.FindControl("rptFriends") as Repeater;
            if (rptFriends != null)
            {
                // The handler is attached before DataBind, so each bound row is filled while
                // DataItem is set.
                rptFriends.ItemCreated += new RepeaterItemEventHandler(rptFriends_ItemCreated);
                rptFriends.DataSource = GetNewList(UserConfig.Friends);
                rptFriends.DataBind();
            }

            lnkMore = skin.FindControl("lnkMore") as HyperLink;
            if (lnkMore != null)
            {
                lnkMore.NavigateUrl = Globals.GetSiteUrls().MyFriends(UserConfig.Account);
                lnkMore.ToolTip = "查看更多好友";
            }
        }

        /// <summary>
        /// Copies items in order and stops after adding index 7, so at most eight friends are kept;
        /// e.g. ten friends give indexes 0 to 7, and three friends give all three.
        /// </summary>
        private List<Friend> GetNewList(List<Friend> list)
        {
            List<Friend> newList = new List<Friend>();
            for (int i = 0; i < list.Count; i++)
            {
                newList.Add(list[i]);
                // The check comes after the Add, so the item at index 7 is still added before the
                // loop breaks.
                if (i > 6)
                {
                    break;
                }
            }
            return newList;
        }

        private void rptFriends_ItemCreated(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                Friend friend = e.Item.DataItem as Friend;
                if (friend != null)
                {
                    HyperLink lnkHomePage = e.Item.FindControl("LnkHomePage") as HyperLink;
                    if (lnkHomePage != null)
                    {
                        lnkHomePage.Text = System.Web.HttpUtility.HtmlEncode(friend.NickName);
                        lnkHomePage.NavigateUrl = friend.HomePage;
                        lnkHomePage.Target = "_blank";
                    }

                    SendMessage sendMsg = e.Item.FindControl("sendMsg") as SendMessage;
                    if (sendMsg != null)
                    {
                        sendMsg.ToUser = friend.Account;
                    }

                    Image imgAvatar = e.Item.FindControl("AvatarImage") as Image;
                    if (imgAvatar != null)
                    {
                        // With no avatar file the site's default avatar image is used; otherwise
                        // the path is built from the album URL, the friend's account and the file
                        // name.
                        if (friend.AvatarImage == null || friend.AvatarImage == string.Empty)
                        {
                            imgAvatar.ImageUrl = string.Format("{0}/images/AvatarImage.gif", Globals.ApplicationPath);
                        }
                        else
                        {
                            imgAvatar.ImageUrl = string.Format("{0}/{1}/Avatar/{2}", Config.GetConfig().BlogAlbumUrl, friend.Account, friend.AvatarImage);
                        }
                        // The tooltip uses the friend's Title, not the nickname shown in the link.
                        imgAvatar.ToolTip = friend.Title;
                    }
                }
            }
        }
	}
}
