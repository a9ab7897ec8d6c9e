/*
 * Shows a comment form for the current post and handles its submission. The constructor sets a
 * default skin name, then InitializeSkin finds the form controls in the loaded skin, wires the
 * submit handler, prefills name and URL from the "CommentUser" cookie and the title from the post,
 * and hides the control when the post is not found. On submit, a comment post is built with the
 * current post as parent and saved, the author details are optionally kept in a cookie, and the
 * browser is redirected to the post view.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace NetDisk.Controls
{
    /// <summary>
    /// Renders a textarea that allows users to post comments on a post.
    /// </summary>
    public class PostComment : SkinnedWebControl
    {

        private string skinFilename = "PostComment.ascx";

        public PostComment()
        {
            // A skin file name that is already present is kept; the default applies only when none
            // is set.
            if (SkinFilename == null)
            {
                SkinFilename = skinFilename;

            }

        }




        private TextBox tbTitle;
        private TextBox tbName;
        private TextBox tbUrl;
        private TextBox tbComment;
        private CheckBox chkRemember;
        private Button btnSubmit;



        protected override void InitializeSkin(Control skin)
        {
            tbTitle = (TextBox)skin.FindControl("tbTitle");
            tbName = (TextBox)skin.FindControl("tbName");
            tbUrl = (TextBox)skin.FindControl("tbUrl");
            tbComment = (TextBox)skin.FindControl("tbComment");
            chkRemember = (CheckBox)skin.FindControl("chkRemember");
            btnSubmit = (Button)skin.FindControl("btnSubmit");
            // The click handler is attached only when the skin contains a button with this ID.
            if (btnSubmit != null) btnSubmit.Click += new EventHandler(btnSubmit_Click);

            DayBook post = Blogs.GetPost(NetDiskContext.Current.PostID, 0);

            // The cookie values were URL-encoded when written in btnSubmit_Click, so decoding here
            // restores the original name and URL.
            HttpCookie cookie = blogContext.Context.Request.Cookies["CommentUser"];
            if (cookie != null)
            {
                tbName.Text = blogContext.Context.Server.UrlDecode(cookie.Values["Name"]);
                tbUrl.Text = blogContext.Context.Server.UrlDecode(cookie.Values["Url"]);
            }

            if (post != null)
            {
                // The title defaults to a fixed prefix followed by the parent post's title.
                tbTitle.Text = "回复: " + post.Title;
            }
            else Visible = false;
        }


        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            // The post is looked up again on postback, and its ID becomes the comment's ParentID.
            DayBook post = Blogs.GetPost(NetDiskContext.Current.PostID, 0);
            DayBook comment = new DayBook(PostType.Comment);
            comment.Author = tbName.Text;
            comment.TitleUrl = Utils.CheckForUrl(tbUrl.Text);
            // The comment text goes through the formatter before it is stored.
            comment.Text = Blog.Formatter.SafeFormatWithUrl(tbComment.Text);
            comment.Title = tbTitle.Text;
            comment.ParentID = post.ID;
            comment.SourceName = NetDiskContext.Current.UserIpAddress;
            comment.PostType = PostType.Comment;
            comment.DateAdded = DateTime.Now;
            Blogs.CreatePost(comment);

            // Save the user's name in a cookie
            if (chkRemember.Checked)
            {
                HttpCookie cookie = new HttpCookie("CommentUser");
                cookie.Values["Name"] = blogContext.Context.Server.UrlEncode(tbName.Text);
                cookie.Values["Url"] = blogContext.Context.Server.UrlEncode(tbUrl.Text);
                // The remembered details expire 30 days after the comment is submitted.
                cookie.Expires = DateTime.Now.AddDays(30);
                blogContext.Context.Response.Cookies.Add(cookie);
            }

            // Redirecting after saving sends the browser to the view of the current blog and post.
            blogContext.Context.Response.Redirect(Globals.GetSiteUrls().BlogView(NetDiskContext.Current.BlogID, NetDiskContext.Current.PostID));
        }

    }
}
