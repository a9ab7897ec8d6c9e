<%@ Page Language="C#" %>
<%@ Import Namespace="Spaces" %>
<%@ Import Namespace="System.Text.RegularExpressions" %>
<%-- Register: Users.CreateUser, then the first post from Templates.config, the ticket, and the new space. --%>
<script runat="server">
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        divVC.Visible = Globals.GetSiteSettings().EnableVerifyCode;
        if (!IsPostBack)
        {
            tbAgreement.Text = Templates.Get().Agreement;
        }
        lnkLogin.NavigateUrl = Globals.GetSiteUrls().Login();
    }

    protected void btnRegister_Click(object sender, EventArgs e)
    {
        if (Globals.GetSiteSettings().EnableVerifyCode)
        {
            if (Session["Verify"] == null || tbVC.Text.Trim().ToLower() != Session["Verify"].ToString().ToLower())
            {
                errMsg.Text = Globals.Text["Verifiedcode"];
                return;
            }
            Session.Remove("Verify");
        }
        if (!chkAgree.Checked)
        {
            errMsg.Text = Globals.Text["Register_Agreement"];
            return;
        }
        string account = tbAccount.Text.Trim().ToLower();
        if (!Regex.IsMatch(account, "^[a-z0-9_-]{3,20}$"))
        {
            errMsg.Text = Globals.Text["Register_" + CreateUserStatus.InvalidUserName];
            return;
        }
        if (tbPassword.Text.Length == 0 || tbPassword.Text != tbPassword2.Text)
        {
            errMsg.Text = Globals.Text["Register_PasswordMismatch"];
            return;
        }
        string email = tbEmail.Text.Trim();
        if (!Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
        {
            errMsg.Text = Globals.Text["Register_" + CreateUserStatus.InvalidEmail];
            return;
        }
        string ip = SpacesContext.Current.UserIpAddress;
        int dayCount = Globals.GetSiteSettings().DayRegIPCount;
        if (dayCount > 0 && new Users().GetDayRegIPCount(ip) >= dayCount)
        {
            SpacesContext.RedirectToMessage(MessageType.RegisterBanned);
            return;
        }

        Config config = Config.GetConfig();
        string nickName = tbNickName.Text.Trim();
        if (nickName.Length == 0) nickName = account;

        User u = new User();
        u.Username = account;
        u.Account = account;
        u.Password = Utils.PasswordFormat(tbPassword.Text);
        u.NickName = nickName;
        u.Email = email;
        u.Country = u.State = u.City = u.Address = u.IdNumber = u.Question = u.Answer = string.Empty;
        u.RegIP = ip;

        UserConfig uc = new UserConfig();
        uc.Account = account;
        uc.NickName = nickName;
        uc.Title = string.Format("{0}的空间", nickName);
        uc.Description = string.Empty;
        uc.Language = Globals.Language;
        uc.Timezone = config.TimezoneOffset;
        uc.DateFormat = config.DateFormat;
        uc.TimeFormat = config.TimeFormat;
        UserGroup group = Users.GetDefaultGroup;
        uc.GroupID = group != null ? group.GroupID : 0;
        ThemeHelp.SetDefaultTheme(uc);

        CreateUserStatus status = Users.CreateUser(u, uc);
        if (status == CreateUserStatus.DisallowedUsername)
        {
            SpacesContext.RedirectToMessage(MessageType.RegisterBanned);
            return;
        }
        if (status != CreateUserStatus.Created)
        {
            errMsg.Text = Globals.Text["Register_" + status];
            return;
        }

        // the first post of the new blog
        WeblogPost template = Templates.Get().DefaultWeblogPost;
        WeblogPost post = new WeblogPost(PostType.BlogPost);
        post.BlogID = Users.GetUserConfig(account).BlogID;
        post.Account = account;
        post.Author = template.Author;
        post.Title = template.Title;
        post.Text = template.Text;
        post.TitleUrl = string.Empty;
        post.ParentID = -1;
        post.SourceName = ip;
        post.EnableComment = true;
        post.DateAdded = post.DateUpdated = DateTime.Now;
        Blogs.CreatePost(post);

        Users.SetTicket(account, false);
        Response.Redirect(Globals.GetSiteUrls().Default(account));
    }
</script>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>注册</title>
    <link rel="stylesheet" type="text/css" href="<%= Globals.ApplicationPath %>/themes/default/style.css" />
</head>
<body>
<form id="form1" runat="server">
<div class="page">
    <div class="header"><h1>注册新用户</h1></div>
    <div class="cols"><div class="col">
        <p><asp:Label ID="errMsg" runat="server" ForeColor="Red" EnableViewState="false" /></p>
        <p>用户名：<asp:TextBox ID="tbAccount" runat="server" MaxLength="20" /> 3-20个字母、数字、_ 或 -，也是空间地址</p>
        <p>密　码：<asp:TextBox ID="tbPassword" runat="server" TextMode="Password" MaxLength="50" /></p>
        <p>确认密码：<asp:TextBox ID="tbPassword2" runat="server" TextMode="Password" MaxLength="50" /></p>
        <p>昵　称：<asp:TextBox ID="tbNickName" runat="server" MaxLength="20" /></p>
        <p>电子邮件：<asp:TextBox ID="tbEmail" runat="server" MaxLength="50" /></p>
        <div id="divVC" runat="server"><p>验证码：<asp:TextBox ID="tbVC" runat="server" MaxLength="6" Width="60" />
            <img src="<%= Globals.ApplicationPath %>/VerifyCode.aspx" alt="验证码" onclick="this.src=this.src.split('?')[0]+'?'+Math.random()" /></p></div>
        <p><asp:TextBox ID="tbAgreement" runat="server" TextMode="MultiLine" ReadOnly="true" Rows="6" Columns="70" /></p>
        <p><asp:CheckBox ID="chkAgree" runat="server" Text="我已阅读并同意注册协议" /></p>
        <p><asp:Button ID="btnRegister" runat="server" Text="注册" OnClick="btnRegister_Click" /></p>
        <p>已有帐号？<asp:HyperLink ID="lnkLogin" runat="server" Text="登录" /></p>
    </div></div>
</div>
</form>
</body>
</html>
