<%@ Page Language="C#" Inherits="Spaces.Controls.AdminPage" %>
<%@ Import Namespace="Spaces" %>
<%@ Import Namespace="Spaces.Blog" %>
<%-- The categories of the owner's blog: add, rename, delete (the provider's blog category calls). --%>
<script runat="server">
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        if (!IsPostBack)
            Bind();
    }

    private void Bind()
    {
        rptCategories.DataSource = UserConfig.BlogCategories;
        rptCategories.DataBind();
    }

    // one of the owner's own categories, else null
    private BlogCategory OwnCategory(int id)
    {
        BlogCategory bc = SpacesDataProvider.Instance().GetBlogCategory(id);
        return bc != null && bc.BlogID == UserConfig.BlogID ? bc : null;
    }

    protected void btnAdd_Click(object sender, EventArgs e)
    {
        if (tbTitle.Text.Trim().Length == 0)
        {
            Message = "请输入分类名称";
            return;
        }
        BlogCategory bc = new BlogCategory();
        bc.BlogID = UserConfig.BlogID;
        bc.Title = tbTitle.Text.Trim();
        bc.Description = tbDescription.Text.Trim();
        bc.IsActive = true;
        SpacesDataProvider.Instance().CreateBlogCategory(bc);
        tbTitle.Text = tbDescription.Text = string.Empty;
        Bind();
    }

    protected void rptCategories_ItemCommand(object source, RepeaterCommandEventArgs e)
    {
        BlogCategory bc = OwnCategory(int.Parse((string)e.CommandArgument));
        if (bc == null)
            return;
        if (e.CommandName == "delete")
            SpacesDataProvider.Instance().DelBlogCategory(bc.CategoryID);
        else if (e.CommandName == "update")
        {
            string title = ((TextBox)e.Item.FindControl("tbItemTitle")).Text.Trim();
            if (title.Length == 0)
                return;
            bc.Title = title;
            SpacesDataProvider.Instance().UpdateBlogCategory(bc);
        }
        Bind();
    }
</script>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <h2>日志分类</h2>
    <table class="admintable">
        <tr><th>分类</th><th></th></tr>
        <asp:Repeater ID="rptCategories" runat="server" OnItemCommand="rptCategories_ItemCommand">
            <ItemTemplate><tr><td><asp:TextBox ID="tbItemTitle" runat="server" MaxLength="255" Text='<%# Eval("Title") %>' /></td>
                <td><asp:LinkButton ID="lbtnUpdate" runat="server" CommandName="update" CommandArgument='<%# Eval("CategoryID") %>' Text="改名" />
                    <asp:LinkButton ID="lbtnDelete" runat="server" CommandName="delete" CommandArgument='<%# Eval("CategoryID") %>' Text="删除" OnClientClick="return confirm('删除该分类？');" /></td></tr></ItemTemplate>
        </asp:Repeater>
    </table>
    <p>新分类：<asp:TextBox ID="tbTitle" runat="server" MaxLength="255" /> 说明：<asp:TextBox ID="tbDescription" runat="server" MaxLength="255" />
        <asp:Button ID="btnAdd" runat="server" Text="添加" OnClick="btnAdd_Click" /></p>
    <p><a href="main.aspx">控制面板</a></p>
</asp:Content>
