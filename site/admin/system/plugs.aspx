<%@ Page Language="C#" Inherits="Spaces.Controls.ManagePage" %>
<%@ Import Namespace="Spaces" %>
<%@ Import Namespace="Spaces.Controls" %>
<%-- Plug-ins: the [Plug] controls of plugs/*.dll (UserPlug.GetPlugModules); installing one adds it to the space modules of modules.config, so owners can put it in their layout. --%>
<script runat="server">
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        if (!IsPostBack)
            BindPlugs();
    }

    private void BindPlugs()
    {
        rptPlugs.DataSource = UserPlug.GetPlugModules();
        rptPlugs.DataBind();
    }

    protected bool Installed(string name)
    {
        return Globals.GetModules().ModuleExists(name, ApplicationType.Spaces);
    }

    protected void rptPlugs_ItemCommand(object source, RepeaterCommandEventArgs e)
    {
        string name = (string)e.CommandArgument;
        Spaces.Modules modules = Globals.GetModules();
        foreach (Module m in UserPlug.GetPlugModules())
        {
            if (m.Name != name)
                continue;
            if (e.CommandName == "install" && !modules.ModuleExists(name, ApplicationType.Spaces))
                modules.AddModule(new Module(m.Name, m.Title, m.Title), ApplicationType.Spaces);
            else if (e.CommandName == "remove")
                modules.DelelteModule(name, ApplicationType.Spaces);
        }
        BindPlugs();
    }
</script>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>插件</title>
    <link rel="stylesheet" type="text/css" href="<%= Globals.ApplicationPath %>/themes/default/style.css" />
    <link rel="stylesheet" type="text/css" href="<%= Globals.ApplicationPath %>/admin/admin.css" />
</head>
<body>
<form id="form1" runat="server">
<div class="page">
    <div class="header"><h1>插件</h1></div>
    <p><a href="default.aspx">系统管理</a></p>
    <table class="admintable">
        <tr><th>名称</th><th>标题</th><th>说明</th><th></th></tr>
        <asp:Repeater ID="rptPlugs" runat="server" OnItemCommand="rptPlugs_ItemCommand">
            <ItemTemplate><tr><td><%# HttpUtility.HtmlEncode((string)Eval("Name")) %></td><td><%# HttpUtility.HtmlEncode((string)Eval("Title")) %></td><td><%# Eval("Description") %></td>
                <td><asp:LinkButton ID="lbtnInstall" runat="server" CommandName="install" CommandArgument='<%# Eval("Name") %>' Text="安装" Visible='<%# !Installed((string)Eval("Name")) %>' />
                    <asp:LinkButton ID="lbtnRemove" runat="server" CommandName="remove" CommandArgument='<%# Eval("Name") %>' Text="卸载" Visible='<%# Installed((string)Eval("Name")) %>' /></td></tr></ItemTemplate>
        </asp:Repeater>
    </table>
</div>
</form>
</body>
</html>
