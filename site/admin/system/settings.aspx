<%@ Page Language="C#" Inherits="Spaces.Controls.ManagePage" %>
<%@ Import Namespace="Spaces" %>
<%-- Site settings (SiteSettings, saved as the settings row through SiteSettings.Save). --%>
<script runat="server">
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        if (IsPostBack)
            return;
        SiteSettings s = Globals.GetSiteSettings();
        tbSiteName.Text = s.SiteName;
        tbSiteUrl.Text = s.SiteUrl;
        tbSiteDescription.Text = s.SiteDescription;
        tbSiteLogo.Text = s.SiteLogo;
        tbSpacesLogo.Text = s.SpacesLogo;
        tbPublicTags.Text = s.PublicTags;
        chkEnableVerifyCode.Checked = s.EnableVerifyCode;
        tbDayRegIPCount.Text = s.DayRegIPCount.ToString();
        tbMaxDiskFileLength.Text = s.MaxDiskFileLength.ToString();
        tbAllowExts.Text = s.AllowExts;
        dropDownloadLimitType.SelectedValue = ((int)s.DownloadLimitType).ToString();
        dropValidatePostMode.SelectedValue = ((int)s.ValidatePostMode).ToString();
        chkEnableRSS.Checked = s.EnableRSS;
        chkEnableATOM.Checked = s.EnableATOM;
        chkDisabledTrackBack.Checked = s.DisabledTrackBack;
        chkDisabledSpaces.Checked = s.DisabledSpaces;
        chkEnableTopAD.Checked = s.EnableTopAD;
        tbTopAD.Text = s.TopAD;
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        int dayRegIPCount;
        long maxDiskFileLength;
        if (!int.TryParse(tbDayRegIPCount.Text.Trim(), out dayRegIPCount) || dayRegIPCount < 0
            || !long.TryParse(tbMaxDiskFileLength.Text.Trim(), out maxDiskFileLength) || maxDiskFileLength < 0)
        {
            Message = "请输入正确的数字";
            return;
        }
        SiteSettings s = Globals.GetSiteSettings();
        s.SiteName = tbSiteName.Text.Trim();
        s.SiteUrl = tbSiteUrl.Text.Trim();
        s.SiteDescription = tbSiteDescription.Text;
        s.SiteLogo = tbSiteLogo.Text.Trim();
        s.SpacesLogo = tbSpacesLogo.Text.Trim();
        s.PublicTags = tbPublicTags.Text.Trim();
        s.EnableVerifyCode = chkEnableVerifyCode.Checked;
        s.DayRegIPCount = dayRegIPCount;
        s.MaxDiskFileLength = maxDiskFileLength;
        s.AllowExts = tbAllowExts.Text.Trim();
        s.DownloadLimitType = (DownloadLimitType)int.Parse(dropDownloadLimitType.SelectedValue);
        s.ValidatePostMode = (ValidatePostMode)int.Parse(dropValidatePostMode.SelectedValue);
        s.EnableRSS = chkEnableRSS.Checked;
        s.EnableATOM = chkEnableATOM.Checked;
        s.DisabledTrackBack = chkDisabledTrackBack.Checked;
        s.DisabledSpaces = chkDisabledSpaces.Checked;
        s.EnableTopAD = chkEnableTopAD.Checked;
        s.TopAD = tbTopAD.Text;
        s.Save();
        Message = "设置已保存";
    }
</script>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>站点设置</title>
    <link rel="stylesheet" type="text/css" href="<%= Globals.ApplicationPath %>/themes/default/style.css" />
    <link rel="stylesheet" type="text/css" href="<%= Globals.ApplicationPath %>/admin/admin.css" />
    <script type="text/javascript" src="<%= Globals.ApplicationPath %>/themes/default/js/spaces.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div class="page adminform">
    <div class="header"><h1>站点设置</h1></div>
    <p><a href="default.aspx">系统管理</a></p>
    <asp:Literal ID="ltlMsg" runat="server" EnableViewState="false" />
    <p>网站名称：<asp:TextBox ID="tbSiteName" runat="server" Columns="40" /></p>
    <p>网站地址：<asp:TextBox ID="tbSiteUrl" runat="server" Columns="40" /></p>
    <p>网站说明：<asp:TextBox ID="tbSiteDescription" runat="server" Columns="60" /></p>
    <p>网站Logo：<asp:TextBox ID="tbSiteLogo" runat="server" Columns="40" /> 空间Logo：<asp:TextBox ID="tbSpacesLogo" runat="server" Columns="40" /></p>
    <p>推荐标签：<asp:TextBox ID="tbPublicTags" runat="server" Columns="40" /></p>
    <p><asp:CheckBox ID="chkEnableVerifyCode" runat="server" Text="注册、评论时使用验证码" /></p>
    <p>每个IP每天可注册的帐户数（0为不限）：<asp:TextBox ID="tbDayRegIPCount" runat="server" Columns="6" /></p>
    <p>上传文件大小上限（字节）：<asp:TextBox ID="tbMaxDiskFileLength" runat="server" Columns="12" /> 允许的文件类型（*为全部）：<asp:TextBox ID="tbAllowExts" runat="server" Columns="30" /></p>
    <p>文件下载：<asp:DropDownList ID="dropDownloadLimitType" runat="server">
        <asp:ListItem Value="1">所有人</asp:ListItem>
        <asp:ListItem Value="2">只从本站</asp:ListItem>
        <asp:ListItem Value="3">登录用户</asp:ListItem>
    </asp:DropDownList></p>
    <p>日志中的禁用词：<asp:DropDownList ID="dropValidatePostMode" runat="server">
        <asp:ListItem Value="1">替换</asp:ListItem>
        <asp:ListItem Value="2">交管理员审核</asp:ListItem>
    </asp:DropDownList></p>
    <p><asp:CheckBox ID="chkEnableRSS" runat="server" Text="启用RSS" /> <asp:CheckBox ID="chkEnableATOM" runat="server" Text="启用ATOM" /> <asp:CheckBox ID="chkDisabledTrackBack" runat="server" Text="关闭引用通告" /> <asp:CheckBox ID="chkDisabledSpaces" runat="server" Text="关闭空间" /></p>
    <p><asp:CheckBox ID="chkEnableTopAD" runat="server" Text="显示顶部广告" /><br /><asp:TextBox ID="tbTopAD" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /></p>
    <p><asp:Button ID="btnSave" runat="server" Text="保存" OnClick="btnSave_Click" /></p>
</div>
</form>
</body>
</html>
