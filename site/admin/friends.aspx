<%@ Page Language="C#" Inherits="Spaces.Controls.AdminPage" %>
<%@ Import Namespace="Spaces" %>
<%-- The owner's friends (UserConfig.Friends): add one by account, remove one. --%>
<script runat="server">
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        if (!IsPostBack)
            Bind();
    }

    private void Bind()
    {
        rptFriends.DataSource = UserConfig.Friends;
        rptFriends.DataBind();
    }

    protected void btnAdd_Click(object sender, EventArgs e)
    {
        User friend = Users.GetUserByAccount(tbAccount.Text.Trim().ToLower());
        if (friend == null || friend.Account == Account)
        {
            Message = Globals.Text["UserError"];
            return;
        }
        if (!UserConfig.IsFriend(friend.Account))
            SpacesDataProvider.Instance().AddFriend(Account, friend.Account, FriendType.Friend);
        tbAccount.Text = string.Empty;
        Bind();
    }

    protected void rptFriends_ItemCommand(object source, RepeaterCommandEventArgs e)
    {
        if (e.CommandName == "delete")
            SpacesDataProvider.Instance().RemoveFriend(Account, (string)e.CommandArgument);
        Bind();
    }
</script>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <h2>好友</h2>
    <table class="admintable">
        <tr><th>好友</th><th>空间</th><th></th></tr>
        <asp:Repeater ID="rptFriends" runat="server" OnItemCommand="rptFriends_ItemCommand">
            <ItemTemplate><tr><td><%# HttpUtility.HtmlEncode((string)Eval("NickName")) %> (<%# Eval("Account") %>)</td>
                <td><a href="<%# Globals.GetSiteUrls().Default((string)Eval("Account")) %>"><%# HttpUtility.HtmlEncode((string)Eval("Title")) %></a></td>
                <td><asp:LinkButton ID="lbtnDelete" runat="server" CommandName="delete" CommandArgument='<%# Eval("Account") %>' Text="删除" /></td></tr></ItemTemplate>
        </asp:Repeater>
    </table>
    <p>帐户：<asp:TextBox ID="tbAccount" runat="server" MaxLength="50" /> <asp:Button ID="btnAdd" runat="server" Text="加为好友" OnClick="btnAdd_Click" /></p>
    <p><a href="main.aspx">控制面板</a></p>
</asp:Content>
