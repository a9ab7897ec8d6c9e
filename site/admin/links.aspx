<%@ Page Language="C#" Inherits="Spaces.Controls.AdminPage" %>
<%@ Import Namespace="Spaces" %>
<%-- The owner's links (UserLinks): friend links of the side bar (LinkType.Link) and the space's top menu (LinkType.Menu). --%>
<script runat="server">
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        if (!IsPostBack)
            Bind();
    }

    private void Bind()
    {
        rptLinks.DataSource = UserLinks.GetUserLinks(Account);
        rptLinks.DataBind();
    }

    protected void btnAdd_Click(object sender, EventArgs e)
    {
        string url = tbUrl.Text.Trim();
        if (tbName.Text.Trim().Length == 0 || url.Length == 0)
        {
            Message = "请输入链接名称和地址";
            return;
        }
        UserLink ul = new UserLink();
        ul.Account = Account;
        ul.LinkName = tbName.Text.Trim();
        ul.UrlAddress = url;
        ul.Description = string.Empty;
        ul.NewWindow = chkNewWindow.Checked;
        ul.LinkType = (LinkType)int.Parse(dropLinkType.SelectedValue);
        UserLinks.CreateUserLink(ul);
        tbName.Text = tbUrl.Text = string.Empty;
        Bind();
    }

    protected void rptLinks_ItemCommand(object source, RepeaterCommandEventArgs e)
    {
        int id = int.Parse((string)e.CommandArgument);
        if (e.CommandName == "delete" && UserLinks.FindLink(UserLinks.GetUserLinks(Account), id) != null)
            UserLinks.DelUserLink(id);
        Bind();
    }
</script>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <h2>链接</h2>
    <table class="admintable">
        <tr><th>名称</th><th>地址</th><th>位置</th><th></th></tr>
        <asp:Repeater ID="rptLinks" runat="server" OnItemCommand="rptLinks_ItemCommand">
            <ItemTemplate><tr><td><%# HttpUtility.HtmlEncode((string)Eval("LinkName")) %></td><td><%# HttpUtility.HtmlEncode((string)Eval("UrlAddress")) %></td>
                <td><%# (LinkType)Eval("LinkType") == LinkType.Menu ? "顶部菜单" : "友情链接" %></td>
                <td><asp:LinkButton ID="lbtnDelete" runat="server" CommandName="delete" CommandArgument='<%# Eval("LinkID") %>' Text="删除" /></td></tr></ItemTemplate>
        </asp:Repeater>
    </table>
    <p>名称：<asp:TextBox ID="tbName" runat="server" MaxLength="50" /> 地址：<asp:TextBox ID="tbUrl" runat="server" MaxLength="255" Text="http://" />
        <asp:DropDownList ID="dropLinkType" runat="server"><asp:ListItem Value="1">友情链接</asp:ListItem><asp:ListItem Value="2">顶部菜单</asp:ListItem></asp:DropDownList>
        <asp:CheckBox ID="chkNewWindow" runat="server" Text="新窗口" Checked="true" />
        <asp:Button ID="btnAdd" runat="server" Text="添加" OnClick="btnAdd_Click" /></p>
    <p><a href="main.aspx">控制面板</a></p>
</asp:Content>
