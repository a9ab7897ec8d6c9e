<%@ Page Language="C#" %>
<%@ Import Namespace="Spaces" %>
<%-- Login: the name may be the user name or the account; the password is compared as ViewTopic's inline login does. --%>
<script runat="server">
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        lnkRegister.NavigateUrl = Globals.GetSiteUrls().Register();
        lnkHome.NavigateUrl = Globals.GetSiteUrls().HomePage();
    }

    // returnURL / returnUrl / backUrl / backurl (query keys are case-insensitive); only a path on this site
    private string BackUrl
    {
        get
        {
            string url = Request.QueryString["returnUrl"];
            if (string.IsNullOrEmpty(url)) url = Request.QueryString["backUrl"];
            if (string.IsNullOrEmpty(url) || !url.StartsWith("/") || url.StartsWith("//")) return null;
            return url;
        }
    }

    protected void btnLogin_Click(object sender, EventArgs e)
    {
        string password = Utils.PasswordFormat(tbPassword.Text).ToLower();
        User user = Users.GetUser(tbName.Text.Trim().ToLower());
        if (user == null)
        {
            errMsg.Text = Globals.Text["UserError"];
            return;
        }
        if (user.Password.ToLower() != password)
        {
            errMsg.Text = Globals.Text["PasswordError"];
            return;
        }
        if (SiteTools.IsLoginDisallowed(user.Account))
        {
            SpacesContext.RedirectToMessage(MessageType.LoginBanned);
            return;
        }
        Users.SetTicket(user.Account, chkRemember.Checked);
        user.LastIP = SpacesContext.Current.UserIpAddress;
        user.DateLastLogin = DateTime.Now;
        Users.UpdateUser(user);
        Response.Redirect(BackUrl ?? Globals.GetSiteUrls().Default(user.Account));
    }
</script>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>登录</title>
    <link rel="stylesheet" type="text/css" href="<%= Globals.ApplicationPath %>/themes/default/style.css" />
</head>
<body>
<form id="form1" runat="server">
<div class="page">
    <div class="header"><h1>登录</h1></div>
    <div class="cols"><div class="col">
        <p><asp:Label ID="errMsg" runat="server" ForeColor="Red" EnableViewState="false" /></p>
        <p>用户名：<asp:TextBox ID="tbName" runat="server" MaxLength="50" /></p>
        <p>密　码：<asp:TextBox ID="tbPassword" runat="server" TextMode="Password" MaxLength="50" /></p>
        <p><asp:CheckBox ID="chkRemember" runat="server" Text="下次自动登录" /></p>
        <p><asp:Button ID="btnLogin" runat="server" Text="登录" OnClick="btnLogin_Click" /></p>
        <p><asp:HyperLink ID="lnkRegister" runat="server" Text="注册新用户" /> | <asp:HyperLink ID="lnkHome" runat="server" Text="返回首页" /></p>
    </div></div>
</div>
</form>
</body>
</html>
