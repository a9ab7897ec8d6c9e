<%@ Page Language="C#" Inherits="Spaces.Controls.ManagePage" %>
<%@ Import Namespace="Spaces" %>
<%-- System manage home (Manage URL): ManagePage lets in only the accounts with the system right CanManageSpace (the Administrator role). --%>
<script runat="server">
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        ltlAccount.Text = HttpUtility.HtmlEncode(User.Identity.Name);
        lnkHome.NavigateUrl = Globals.GetSiteUrls().HomePage();
    }

    protected void lbtnLogout_Click(object sender, EventArgs e)
    {
        Logout();
    }
</script>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>系统管理</title>
    <link rel="stylesheet" type="text/css" href="<%= Globals.ApplicationPath %>/themes/default/style.css" />
    <link rel="stylesheet" type="text/css" href="<%= Globals.ApplicationPath %>/admin/admin.css" />
</head>
<body>
<form id="form1" runat="server">
<div class="page">
    <div class="header"><h1>系统管理</h1></div>
    <p>管理员：<asp:Literal ID="ltlAccount" runat="server" /> | <a href="../main.aspx">控制面板</a> | <asp:HyperLink ID="lnkHome" runat="server" Text="网站首页" /> | <asp:LinkButton ID="lbtnLogout" runat="server" Text="退出" OnClick="lbtnLogout_Click" /></p>
    <ul class="adminmenu">
        <li><a href="settings.aspx">站点设置</a></li>
        <li><a href="roles.aspx">角色与权限</a></li>
        <li><a href="plugs.aspx">插件</a></li>
    </ul>
</div>
</form>
</body>
</html>
