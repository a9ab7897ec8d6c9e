/*
 * Skinned control that lists videos in a repeater. Each row gets a thumbnail link to the play
 * page, a linked title placed into a localized format, and localized reply and hit counts.
 */
using System;
using System.Web.UI.WebControls;
using Spaces;
using Spaces.Video;

namespace Spaces.Controls
{
    public class MyVideo : SkinnedWebControl
    {
        private Literal musicList;
        private Repeater rptVideos;
        private string skinFilename = "MyVideo.ascx";

        public MyVideo()
        {
            if (this.SkinFilename == null)
                this.SkinFilename = skinFilename;
        }

        protected override void InitializeSkin(System.Web.UI.Control skin)
        {
            this.musicList = skin.FindControl("VideoList") as Literal;
            rptVideos = skin.FindControl("rptVideos") as Repeater;
            if (rptVideos == null) return;
            rptVideos.ItemCreated += new RepeaterItemEventHandler(rptVideos_ItemCreated);
            // Videos are loaded for blogContext.Account, and the same account builds each play
            // URL.
            rptVideos.DataSource = Videos.GetVideosByAccount(blogContext.Account);
            rptVideos.DataBind();
        }

        void rptVideos_ItemCreated(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                Spaces.Video.Video video = e.Item.DataItem as Spaces.Video.Video;
                string  url= Globals.GetSiteUrls().PlayVideo(this.blogContext.Account, video.VideoID);
                HyperLink lnkTitle = e.Item.FindControl("lnkTitle") as HyperLink;
                // An image sized 100x80 is added inside the title link, so the thumbnail itself is
                // the link.
                Image img = new Image();
                img.ImageUrl = video.ImageUrl.Trim();
                img.AlternateText = video.Title;
                img.Attributes.Add("style", "width:100px;height:80px");
                lnkTitle.Controls.Add(img);
                lnkTitle.NavigateUrl = url;
                Literal ltlName = e.Item.FindControl("ltlName") as Literal;
                if (ltlName!= null)
                {
                    
                    // The title is HTML-encoded and the URL attribute-encoded before they form the
                    // anchor, which fills {0} of the Video_Name_Format text.
                    string s = string.Format("<a href=\"{1}\">{0}</a>", System.Web.HttpUtility.HtmlEncode(video.Title), System.Web.HttpUtility.HtmlAttributeEncode(url));
                    ltlName.Text = string.Format(Globals.Text["Video_Name_Format"], s);
                }

                Literal ltlReplyCount = e.Item.FindControl("ltlReplyCount") as Literal;
                // Each count literal is optional in the skin; missing ones are skipped.
                if (ltlReplyCount != null)
                {
                    // The reply count is the only format argument, so it fills {0}; e.g. 3 replies
                    // give Video_Comments_Format with 3 in place of {0}.
                    ltlReplyCount.Text = string.Format(Globals.Text["Video_Comments_Format"], video.ReplyCount);
                }

                Literal ltlHits = e.Item.FindControl("ltlHits") as Literal;
                if (ltlHits != null)
                {
                    ltlHits.Text = string.Format(Globals.Text["Video_Hits_Format"], video.Hits);
                }
            }
        }
    }
}
