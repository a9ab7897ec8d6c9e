<%@ Page Language="C#" Inherits="Spaces.Controls.AdminPage" %>
<%@ Import Namespace="Spaces" %>
<%@ Import Namespace="Spaces.Blog" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%-- Write a post (BlogPost URL) or edit one of the signed-in user's posts (?postid=, the edit links of UserBlog and ViewTopic):
     its category (one of the blog's, or a new one by name) and, when editing, delete it. --%>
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
        btnDelete.Visible = post != null;
        if (!IsPostBack)
        {
            ddlCategory.Items.Add(new ListItem("", "0"));
            foreach (BlogCategory bc in UserConfig.BlogCategories)
                ddlCategory.Items.Add(new ListItem(bc.Title, bc.CategoryID.ToString()));
            if (post != null)
                foreach (BlogCategory bc in SpacesDataProvider.Instance().GetBlogCategoryByPostID(post.ID))
                    ddlCategory.SelectedValue = bc.CategoryID.ToString();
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
        int categoryID = int.Parse(ddlCategory.SelectedValue);
        if (tbNewCategory.Text.Trim().Length > 0)
        {
            BlogCategory category = new BlogCategory();
            category.BlogID = UserConfig.BlogID;
            category.Title = tbNewCategory.Text.Trim();
            category.IsActive = true;
            categoryID = SpacesDataProvider.Instance().CreateBlogCategory(category);
        }
        List<Link> links = new List<Link>();
        if (categoryID > 0)
        {
            Link link = new Link();
            link.BlogID = UserConfig.BlogID;
            link.CategoryID = categoryID;
            links.Add(link);
        }
        if (isNew)
            Blogs.CreatePost(post, links);
        else
            Blogs.UpdatePost(post, links);
        Response.Redirect(Globals.GetSiteUrls().BlogView(Account, post.ID));
    }

    protected void btnDelete_Click(object sender, EventArgs e)
    {
        Blogs.DelPost(post.ID);
        Response.Redirect(Globals.GetSiteUrls().BlogHome(Account));
    }
</script>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <h2>写日志</h2>
    <p>标题：<asp:TextBox ID="tbTitle" runat="server" MaxLength="255" Columns="60" /></p>
    <p><asp:TextBox ID="tbText" runat="server" TextMode="MultiLine" Rows="15" Columns="80" /></p>
    <p>标签：<asp:TextBox ID="tbTags" runat="server" MaxLength="255" Columns="40" /> 多个标签用逗号分开</p>
    <p>分类：<asp:DropDownList ID="ddlCategory" runat="server" /> 新分类：<asp:TextBox ID="tbNewCategory" runat="server" MaxLength="255" /></p>
    <p><asp:CheckBox ID="chkComment" runat="server" Text="允许评论" Checked="true" /></p>
    <p><asp:Button ID="btnSave" runat="server" Text="发表" OnClick="btnSave_Click" />
        <asp:Button ID="btnDelete" runat="server" Visible="false" Text="删除" OnClick="btnDelete_Click" OnClientClick="return confirm('确定要删除这篇日志吗？');" /></p>
</asp:Content>
