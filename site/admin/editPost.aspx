<%@ Page Language="C#" Inherits="Spaces.Controls.AdminPage" %>
<%@ Import Namespace="Spaces" %>
<%@ Import Namespace="Spaces.Blog" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%-- Write a post (BlogPost URL) or edit one of the signed-in user's posts (?postid=, the edit links of UserBlog and ViewTopic). --%>
<script runat="server">
    private WeblogPost post;

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        int postID = SpacesContext.GetIntFromQueryString(Context, "postid");
        if (postID > 0)
        {
            post = Blogs.GetPost(postID, UserConfig.BlogID);
            if (post == null || post.BlogID != UserConfig.BlogID)
            {
                Message = Globals.Text["Topic_NotFond"];
                btnSave.Visible = false;
                return;
            }
        }
        if (!IsPostBack && post != null)
        {
            tbTitle.Text = post.Title;
            tbText.Text = post.Text;
            tbTags.Text = Utils.TagsToString(post.Tags);
            chkComment.Checked = post.EnableComment;
        }
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        if (tbTitle.Text.Trim().Length == 0)
        {
            Message = Globals.Text["EditPost_NoTitle"];
            return;
        }
        bool isNew = post == null;
        if (isNew)
        {
            post = new WeblogPost(PostType.BlogPost);
            post.BlogID = UserConfig.BlogID;
            post.Account = Account;
            post.Author = UserConfig.NickName ?? Account;
            post.ParentID = -1;
            post.TitleUrl = string.Empty;
            post.SourceName = SpacesContext.Current.UserIpAddress;
            post.DateAdded = DateTime.Now;
        }
        post.Title = tbTitle.Text.Trim();
        post.Text = tbText.Text;
        post.Tags = Utils.GetTags(tbTags.Text);
        post.EnableComment = chkComment.Checked;
        post.DateUpdated = DateTime.Now;
        if (isNew)
            Blogs.CreatePost(post);
        else
            Blogs.UpdatePost(post, new List<Link>());
        Response.Redirect(Globals.GetSiteUrls().BlogView(Account, post.ID));
    }
</script>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <h2>写日志</h2>
    <p>标题：<asp:TextBox ID="tbTitle" runat="server" MaxLength="255" Columns="60" /></p>
    <p><asp:TextBox ID="tbText" runat="server" TextMode="MultiLine" Rows="15" Columns="80" /></p>
    <p>标签：<asp:TextBox ID="tbTags" runat="server" MaxLength="255" Columns="40" /> 多个标签用逗号分开</p>
    <p><asp:CheckBox ID="chkComment" runat="server" Text="允许评论" Checked="true" /></p>
    <p><asp:Button ID="btnSave" runat="server" Text="发表" OnClick="btnSave_Click" /></p>
</asp:Content>
