<%@ Page Language="C#" Inherits="Spaces.Controls.ManagePage" %>
<%@ Import Namespace="Spaces" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%-- Roles (Roles), the rights of a role in one application (Permissions) and the accounts in a role. --%>
<script runat="server">
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        if (!IsPostBack)
        {
            foreach (string name in Enum.GetNames(typeof(ApplicationType)))
            {
                ApplicationType t = (ApplicationType)Enum.Parse(typeof(ApplicationType), name);
                if (t != ApplicationType.Unknown && t != ApplicationType.All && dropAppType.Items.FindByValue(((int)t).ToString()) == null)
                    dropAppType.Items.Add(new ListItem(name, ((int)t).ToString()));
            }
            foreach (string name in Enum.GetNames(typeof(Permission)))
            {
                long v = (long)Enum.Parse(typeof(Permission), name);
                if (v != 0 && chkPermissions.Items.FindByValue(v.ToString()) == null)
                    chkPermissions.Items.Add(new ListItem(name, v.ToString()));
            }
            dropAppType.SelectedValue = ((int)ApplicationType.System).ToString();
            BindRoles();
        }
    }

    private void BindRoles()
    {
        List<Role> roles = Spaces.Roles.GetAllRoles(false);
        rptRoles.DataSource = roles;
        rptRoles.DataBind();
        string selected = dropRole.SelectedValue;
        dropRole.Items.Clear();
        foreach (Role r in roles)
            dropRole.Items.Add(new ListItem(r.Name, r.RoleID.ToString()));
        if (dropRole.Items.FindByValue(selected) != null)
            dropRole.SelectedValue = selected;
        ShowPermission();
    }

    private Role SelectedRole
    {
        get { return dropRole.SelectedValue.Length == 0 ? null : Spaces.Roles.GetRole(int.Parse(dropRole.SelectedValue)); }
    }

    // the allowed rights of the selected role in the selected application
    private void ShowPermission()
    {
        Permission mask = Permission.Undefined;
        Role r = SelectedRole;
        if (r != null)
            foreach (PermissionBase pb in Permissions.GetPermssionsByRoleID(r.RoleID))
                if ((int)pb.ApplicationType == int.Parse(dropAppType.SelectedValue))
                    mask = pb.AllowMask;
        foreach (ListItem item in chkPermissions.Items)
        {
            Permission p = (Permission)long.Parse(item.Value);
            item.Selected = (mask & p) == p;
        }
    }

    protected void btnShow_Click(object sender, EventArgs e)
    {
        ShowPermission();
    }

    protected void btnCreate_Click(object sender, EventArgs e)
    {
        string name = tbRoleName.Text.Trim();
        if (name.Length == 0 || Spaces.Roles.RoleExists(name))
        {
            Message = "角色名称为空或已存在";
            return;
        }
        Spaces.Roles.CreateRole(name, tbDescription.Text.Trim());
        tbRoleName.Text = tbDescription.Text = string.Empty;
        BindRoles();
        Message = "角色已创建";
    }

    protected void rptRoles_ItemCommand(object source, RepeaterCommandEventArgs e)
    {
        if (e.CommandName == "delete")
        {
            Spaces.Roles.DeleteRole(int.Parse((string)e.CommandArgument));
            BindRoles();
            Message = "角色已删除";
        }
    }

    protected void btnSavePermission_Click(object sender, EventArgs e)
    {
        Role r = SelectedRole;
        if (r == null)
            return;
        PermissionBase pb = new PermissionBase();
        pb.RoleID = r.RoleID;
        pb.RoleName = r.Name;
        pb.ApplicationType = (ApplicationType)int.Parse(dropAppType.SelectedValue);
        foreach (ListItem item in chkPermissions.Items)
            if (item.Selected)
                pb.SetBit((Permission)long.Parse(item.Value));
        Permissions.UpdatePermission(pb);
        Message = "权限已保存";
    }

    protected void btnAddUser_Click(object sender, EventArgs e)
    {
        ChangeUser(true);
    }

    protected void btnRemoveUser_Click(object sender, EventArgs e)
    {
        ChangeUser(false);
    }

    private void ChangeUser(bool add)
    {
        Role r = SelectedRole;
        string account = tbAccount.Text.Trim().ToLower();
        if (r == null || Users.GetUser(account) == null)
        {
            Message = Globals.Text["UserError"];
            return;
        }
        if (add)
            Spaces.Roles.AddUserToRole(account, r.Name);
        else
            Spaces.Roles.RemoveUserFromRole(account, r.RoleID);
        ltlUserRoles.Text = HttpUtility.HtmlEncode(account + "：" + string.Join(", ", Spaces.Roles.GetUserRoleNames(account, false)));
    }
</script>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>角色与权限</title>
    <link rel="stylesheet" type="text/css" href="<%= Globals.ApplicationPath %>/themes/default/style.css" />
    <link rel="stylesheet" type="text/css" href="<%= Globals.ApplicationPath %>/admin/admin.css" />
    <script type="text/javascript" src="<%= Globals.ApplicationPath %>/themes/default/js/spaces.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div class="page adminform">
    <div class="header"><h1>角色与权限</h1></div>
    <p><a href="default.aspx">系统管理</a></p>
    <asp:Literal ID="ltlMsg" runat="server" EnableViewState="false" />
    <table class="admintable">
        <tr><th>角色</th><th>说明</th><th></th></tr>
        <asp:Repeater ID="rptRoles" runat="server" OnItemCommand="rptRoles_ItemCommand">
            <ItemTemplate><tr><td><%# HttpUtility.HtmlEncode((string)Eval("Name")) %></td><td><%# HttpUtility.HtmlEncode((string)Eval("Description")) %></td>
                <td><asp:LinkButton ID="lbtnDelete" runat="server" CommandName="delete" CommandArgument='<%# Eval("RoleID") %>' Text="删除" OnClientClick="return confirm('删除该角色？');" /></td></tr></ItemTemplate>
        </asp:Repeater>
    </table>
    <p>新角色：<asp:TextBox ID="tbRoleName" runat="server" MaxLength="255" /> 说明：<asp:TextBox ID="tbDescription" runat="server" MaxLength="255" />
        <asp:Button ID="btnCreate" runat="server" Text="创建" OnClick="btnCreate_Click" /></p>
    <h3>权限</h3>
    <p>角色：<asp:DropDownList ID="dropRole" runat="server" /> 应用：<asp:DropDownList ID="dropAppType" runat="server" />
        <asp:Button ID="btnShow" runat="server" Text="查看权限" OnClick="btnShow_Click" /></p>
    <asp:CheckBoxList ID="chkPermissions" runat="server" RepeatColumns="6" />
    <p><asp:Button ID="btnSavePermission" runat="server" Text="保存权限" OnClick="btnSavePermission_Click" /></p>
    <h3>角色成员</h3>
    <p>帐户：<asp:TextBox ID="tbAccount" runat="server" MaxLength="50" />
        <asp:Button ID="btnAddUser" runat="server" Text="加入所选角色" OnClick="btnAddUser_Click" />
        <asp:Button ID="btnRemoveUser" runat="server" Text="移出所选角色" OnClick="btnRemoveUser_Click" /></p>
    <p><asp:Literal ID="ltlUserRoles" runat="server" EnableViewState="false" /></p>
</div>
</form>
</body>
</html>
