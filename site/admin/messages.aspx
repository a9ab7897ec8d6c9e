<%@ Page Language="C#" Inherits="Spaces.Controls.AdminPage" %>
<%@ Import Namespace="Spaces" %>
<%-- The owner's inbox (messages sent by system/SendMessage.aspx): list, read (?id=), delete. --%>
<script runat="server">
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        int id = SpacesContext.GetIntFromQueryString(Context, "id");
        if (id > 0 && !IsPostBack)
        {
            Spaces.Message msg = SpacesDataProvider.Instance().GetMessage(id);
            if (msg != null && msg.Account == Account)
            {
                phRead.Visible = true;
                ltlSubject.Text = HttpUtility.HtmlEncode(msg.Subject);
                ltlFrom.Text = HttpUtility.HtmlEncode(string.IsNullOrEmpty(msg.FromNickName) ? msg.FromAccount : msg.FromNickName);
                ltlDate.Text = Formatter.FormatDateTime(msg.ReceiveDated);
                ltlBody.Text = HttpUtility.HtmlEncode(msg.Body).Replace("\n", "<br />");
            }
        }
        if (!IsPostBack)
            Bind();
    }

    private void Bind()
    {
        rptMessages.DataSource = SpacesDataProvider.Instance().GetMessagesFromUser(Account);
        rptMessages.DataBind();
    }

    protected void rptMessages_ItemCommand(object source, RepeaterCommandEventArgs e)
    {
        int id = int.Parse((string)e.CommandArgument);
        if (e.CommandName == "delete")
            foreach (Spaces.Message m in SpacesDataProvider.Instance().GetMessagesFromUser(Account))
                if (m.ID == id)
                    SpacesDataProvider.Instance().DeleteMessage(id);
        phRead.Visible = false;
        Bind();
    }
</script>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <h2>短消息</h2>
    <asp:PlaceHolder ID="phRead" runat="server" Visible="false">
        <div class="box"><h3><asp:Literal ID="ltlSubject" runat="server" /></h3><div class="body">
            <p>发件人：<asp:Literal ID="ltlFrom" runat="server" /> <asp:Literal ID="ltlDate" runat="server" /></p>
            <p><asp:Literal ID="ltlBody" runat="server" /></p>
        </div></div>
    </asp:PlaceHolder>
    <table class="admintable">
        <tr><th>标题</th><th>发件人</th><th>时间</th><th></th></tr>
        <asp:Repeater ID="rptMessages" runat="server" OnItemCommand="rptMessages_ItemCommand">
            <ItemTemplate><tr><td><a href="messages.aspx?id=<%# Eval("ID") %>"><%# (bool)Eval("Readed") ? "" : "[新] " %><%# HttpUtility.HtmlEncode((string)Eval("Subject")) %></a></td>
                <td><%# HttpUtility.HtmlEncode((string)Eval("FromNickName")) %></td><td><%# Formatter.FormatDateTime((DateTime)Eval("ReceiveDated")) %></td>
                <td><asp:LinkButton ID="lbtnDelete" runat="server" CommandName="delete" CommandArgument='<%# Eval("ID") %>' Text="删除" /></td></tr></ItemTemplate>
        </asp:Repeater>
    </table>
    <p><a href="main.aspx">控制面板</a></p>
</asp:Content>
