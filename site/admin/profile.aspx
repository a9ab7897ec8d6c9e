<%@ Page Language="C#" Inherits="Spaces.Controls.AdminPage" %>
<%@ Import Namespace="Spaces" %>
<%-- The owner's profile: nick name and e-mail (Users.UpdateUser), space title, description and language and who may visit the space (Users.UpdateUserConfig). --%>
<script runat="server">
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        if (IsPostBack)
            return;
        User user = Users.GetUser(Account);
        tbNickName.Text = user.NickName;
        tbEmail.Text = user.Email;
        tbTitle.Text = UserConfig.Title;
        tbDescription.Text = UserConfig.Description;
        foreach (System.Collections.Generic.KeyValuePair<string, string> l in LanguagePack.Resources.SupportLanguages)
            dropLanguage.Items.Add(new ListItem(l.Value, l.Key));
        if (dropLanguage.Items.FindByValue(UserConfig.Language ?? string.Empty) != null)
            dropLanguage.SelectedValue = UserConfig.Language;
        dropPermission.SelectedValue = ((int)UserConfig.SpaceVisitPermission).ToString();
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        if (tbNickName.Text.Trim().Length == 0 || tbTitle.Text.Trim().Length == 0)
        {
            Message = "昵称和空间标题不能为空";
            return;
        }
        User user = Users.GetUser(Account);
        user.NickName = tbNickName.Text.Trim();
        user.Email = tbEmail.Text.Trim();
        Users.UpdateUser(user);
        UserConfig uc = UserConfig;
        uc.NickName = user.NickName;
        uc.Title = tbTitle.Text.Trim();
        uc.Description = tbDescription.Text;
        uc.Language = dropLanguage.SelectedValue;
        uc.SpaceVisitPermission = (SpaceVisitPermission)int.Parse(dropPermission.SelectedValue);
        Users.UpdateUserConfig(uc);
        Message = "个人资料已保存";
    }
</script>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <h2>个人资料</h2>
    <div class="adminform">
    <p>昵称：<asp:TextBox ID="tbNickName" runat="server" MaxLength="50" /></p>
    <p>电子邮件：<asp:TextBox ID="tbEmail" runat="server" MaxLength="100" /></p>
    <p>空间标题：<asp:TextBox ID="tbTitle" runat="server" MaxLength="200" Columns="50" /></p>
    <p>空间介绍：<br /><asp:TextBox ID="tbDescription" runat="server" TextMode="MultiLine" Rows="5" Columns="60" /></p>
    <p>语言：<asp:DropDownList ID="dropLanguage" runat="server" /></p>
    <p>谁可以访问空间：<asp:DropDownList ID="dropPermission" runat="server">
        <asp:ListItem Value="0" Text="所有人" /><asp:ListItem Value="1" Text="仅好友" /><asp:ListItem Value="2" Text="仅自己" />
    </asp:DropDownList></p>
    <p><asp:Button ID="btnSave" runat="server" Text="保存" OnClick="btnSave_Click" /> <a href="main.aspx">控制面板</a></p>
    </div>
</asp:Content>
