<%@ Page Language="C#" Inherits="Spaces.Controls.AdminPage" %>
<%@ Import Namespace="Spaces" %>
<%-- The owner's RSS and HTML parts of the home (UserLists): the layout editor offers each as rsspart:{ID} or htmlpart:{ID}. --%>
<script runat="server">
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        if (!IsPostBack)
            Bind();
    }

    private void Bind()
    {
        rptLists.DataSource = UserLists.GetUserListByAccount(Account);
        rptLists.DataBind();
    }

    protected void btnAdd_Click(object sender, EventArgs e)
    {
        UserListTyle type = (UserListTyle)int.Parse(dropListType.SelectedValue);
        string url = tbUrl.Text.Trim();
        if (tbTitle.Text.Trim().Length == 0 || (type == UserListTyle.RSS && url.Length == 0))
        {
            Message = "请输入标题和RSS地址";
            return;
        }
        UserList ul = new UserList();
        ul.Account = Account;
        ul.ListType = type;
        ul.Title = tbTitle.Text.Trim();
        if (type == UserListTyle.RSS)
        {
            int n;
            int.TryParse(tbCount.Text, out n);
            ul.SourceUrl = url;
            ul.Parameter = n.ToString();
        }
        else
            ul.Description = tbHtml.Text;
        UserLists.CreateUserList(ul);
        UserLists.ClearUserList(Account);
        tbTitle.Text = tbUrl.Text = tbHtml.Text = string.Empty;
        Bind();
    }

    protected void rptLists_ItemCommand(object source, RepeaterCommandEventArgs e)
    {
        int id = int.Parse((string)e.CommandArgument);
        if (e.CommandName == "delete" && UserLists.GetUserListByAccount(Account).Exists(l => l.ID == id))
        {
            UserLists.DelUserList(id);
            UserLists.ClearUserList(Account);
        }
        Bind();
    }
</script>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <h2>RSS与HTML模块</h2>
    <table class="admintable">
        <tr><th>标题</th><th>类型</th><th>RSS地址</th><th></th></tr>
        <asp:Repeater ID="rptLists" runat="server" OnItemCommand="rptLists_ItemCommand">
            <ItemTemplate><tr><td><%# HttpUtility.HtmlEncode((string)Eval("Title")) %></td><td><%# Eval("ListType") %></td><td><%# HttpUtility.HtmlEncode((string)Eval("SourceUrl")) %></td>
                <td><asp:LinkButton ID="lbtnDelete" runat="server" CommandName="delete" CommandArgument='<%# Eval("ID") %>' Text="删除" /></td></tr></ItemTemplate>
        </asp:Repeater>
    </table>
    <p><asp:DropDownList ID="dropListType" runat="server"><asp:ListItem Value="1">RSS</asp:ListItem><asp:ListItem Value="3">HTML</asp:ListItem></asp:DropDownList>
        标题：<asp:TextBox ID="tbTitle" runat="server" MaxLength="255" /></p>
    <p>RSS地址：<asp:TextBox ID="tbUrl" runat="server" MaxLength="1000" /> 条数：<asp:TextBox ID="tbCount" runat="server" Text="10" Columns="3" /></p>
    <p>HTML：<asp:TextBox ID="tbHtml" runat="server" TextMode="MultiLine" Rows="6" Columns="60" /></p>
    <p><asp:Button ID="btnAdd" runat="server" Text="添加" OnClick="btnAdd_Click" /></p>
    <p><a href="main.aspx">控制面板</a></p>
</asp:Content>
