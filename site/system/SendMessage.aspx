<%@ Page Language="C#" %>
<%@ Import Namespace="Spaces" %>
<%-- Send a private message (the SendMessage control's pop-up, system/SendMessage.aspx?ToUser={account}):
     signed-in users only; the message goes to the account's inbox (MsgType.Private). --%>
<script runat="server">
    private string toUser;

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        if (!User.Identity.IsAuthenticated)
        {
            SpacesContext.GoToLogin();
            return;
        }
        toUser = (Request.QueryString["ToUser"] ?? string.Empty).Trim();
        User to = toUser.Length == 0 ? null : Users.GetUserByAccount(toUser);
        if (to == null)
        {
            phForm.Visible = false;
            ltlMsg.Text = "用户不存在。";
            return;
        }
        toUser = to.Account;
        ltlTo.Text = HttpUtility.HtmlEncode(to.NickName + " (" + to.Account + ")");
    }

    protected void btnSend_Click(object sender, EventArgs e)
    {
        if (tbSubject.Text.Trim().Length == 0 || tbBody.Text.Trim().Length == 0)
        {
            ltlMsg.Text = "请填写标题和内容。";
            return;
        }
        Message msg = new Message();
        msg.Account = toUser;
        msg.FromAccount = User.Identity.Name;
        msg.Subject = tbSubject.Text.Trim();
        msg.Body = tbBody.Text.Trim();
        msg.MsgType = MsgType.Private;
        SpacesDataProvider.Instance().CreateMessage(msg);
        phForm.Visible = false;
        ltlMsg.Text = "消息已发送。 <a href=\"javascript:window.close()\">关闭</a>";
    }
</script>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>发送消息</title>
    <link rel="stylesheet" type="text/css" href="<%= Globals.ApplicationPath %>/themes/default/style.css" />
</head>
<body>
<form id="form1" runat="server">
<div class="box"><h3>发送消息</h3><div class="body">
    <div class="msg"><asp:Literal ID="ltlMsg" runat="server" /></div>
    <asp:PlaceHolder ID="phForm" runat="server">
        <p>收件人：<asp:Literal ID="ltlTo" runat="server" /></p>
        <p>标题：<asp:TextBox ID="tbSubject" runat="server" MaxLength="255" Width="300" /></p>
        <p><asp:TextBox ID="tbBody" runat="server" TextMode="MultiLine" Rows="8" Width="360" /></p>
        <p><asp:Button ID="btnSend" runat="server" Text="发送" OnClick="btnSend_Click" /></p>
    </asp:PlaceHolder>
</div></div>
</form>
</body>
</html>
