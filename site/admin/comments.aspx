<%@ Page Language="C#" Inherits="Spaces.Controls.AdminPage" %>
<%@ Import Namespace="Spaces" %>
<%@ Import Namespace="Spaces.Blog" %>
<%-- The comments on the owner's blog (Blogs.GetAllPagedFeedBack), newest first, 20 a page (?page=); delete one (Blogs.DelPost). --%>
<script runat="server">
    private const int PageSize = 20;

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        if (!IsPostBack)
            Bind();
    }

    private int PageIndex
    {
        get { return Math.Max(1, SpacesContext.GetIntFromQueryString(Context, "page")); }
    }

    private System.Collections.Generic.List<BlogComment> OwnComments()
    {
        PagedFeedBack p = new PagedFeedBack(0, PageIndex, PageSize);
        p.BlogID = UserConfig.BlogID;
        int total;
        System.Collections.Generic.List<BlogComment> list = Blogs.GetAllPagedFeedBack(p, out total);
        lnkPrev.Visible = PageIndex > 1;
        lnkPrev.NavigateUrl = "comments.aspx?page=" + (PageIndex - 1);
        lnkNext.Visible = PageIndex * PageSize < total;
        lnkNext.NavigateUrl = "comments.aspx?page=" + (PageIndex + 1);
        return list;
    }

    private void Bind()
    {
        rptComments.DataSource = OwnComments();
        rptComments.DataBind();
    }

    protected void rptComments_ItemCommand(object source, RepeaterCommandEventArgs e)
    {
        int id = int.Parse((string)e.CommandArgument);
        if (e.CommandName == "delete")
            foreach (BlogComment c in OwnComments())
                if (c.ID == id)
                    Blogs.DelPost(id);
        Bind();
    }
</script>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <h2>评论管理</h2>
    <table class="admintable">
        <tr><th>评论</th><th>作者</th><th>时间</th><th></th></tr>
        <asp:Repeater ID="rptComments" runat="server" OnItemCommand="rptComments_ItemCommand">
            <ItemTemplate><tr><td><a href="<%# Eval("Link") %>"><%# Formatter.FilterScript((string)Eval("Title")) %></a><br /><%# Formatter.StripHTML((string)Eval("Content"), 100) %></td>
                <td><%# HttpUtility.HtmlEncode((string)Eval("Author")) %></td><td><%# Formatter.FormatDateTime((DateTime)Eval("DateAdded")) %></td>
                <td><asp:LinkButton ID="lbtnDelete" runat="server" CommandName="delete" CommandArgument='<%# Eval("ID") %>' Text="删除" OnClientClick="return confirm('删除该评论？');" /></td></tr></ItemTemplate>
        </asp:Repeater>
    </table>
    <p><asp:HyperLink ID="lnkPrev" runat="server" Text="上一页" /> <asp:HyperLink ID="lnkNext" runat="server" Text="下一页" /></p>
    <p><a href="main.aspx">控制面板</a></p>
</asp:Content>
