<%@ Page Language="C#" %>
<%@ Import Namespace="Spaces" %>
<%-- Sign-in of the system manage (ManagePage sends here who may not manage the site): as the site's login page, then only an account with the system right CanManageSpace goes on to default.aspx. --%>
<script runat="server">
    protected void btnLogin_Click(object sender, EventArgs e)
    {
        User user = Users.GetUser(tbName.Text.Trim().ToLower());
        if (user == null)
        {
            errMsg.Text = Globals.Text["UserError"];
            return;
        }
        if (user.Password.ToLower() != Utils.PasswordFormat(tbPassword.Text).ToLower())
        {
            errMsg.Text = Globals.Text["PasswordError"];
            return;
        }
        if (!PermissionManager.Instance(ApplicationType.System).CheckPermession(user.Account, Permission.CanManageSpace))
        {
            errMsg.Text = "您没有权限访问该资源";
            return;
        }
        Users.SetTicket(user.Account, false);
        user.LastIP = SpacesContext.Current.UserIpAddress;
        user.DateLastLogin = DateTime.Now;
        Users.UpdateUser(user);
        Response.Redirect("default.aspx");
    }
</script>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>系统管理登录</title>
    <link rel="stylesheet" type="text/css" href="<%= Globals.ApplicationPath %>/themes/default/style.css" />
</head>
<body>
<form id="form1" runat="server">
<div class="page">
    <div class="header"><h1>系统管理登录</h1></div>
    <p><asp:Label ID="errMsg" runat="server" ForeColor="Red" EnableViewState="false" /></p>
    <p>用户名：<asp:TextBox ID="tbName" runat="server" MaxLength="50" /></p>
    <p>密　码：<asp:TextBox ID="tbPassword" runat="server" TextMode="Password" MaxLength="50" /></p>
    <p><asp:Button ID="btnLogin" runat="server" Text="登录" OnClick="btnLogin_Click" /></p>
</div>
</form>
</body>
</html>
