<%@ Page Language="C#" %>
<%@ Import Namespace="Spaces" %>
<%-- System message (SpacesContext.RedirectToMessage): message.aspx?messageID=n, texts from Languages/{lang}/message.xml. --%>
<script runat="server">
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        LanguagePack.Message msg;
        try
        {
            msg = Globals.Messages[SpacesContext.Current.MessageID];
        }
        catch (ApplicationException)
        {
            Response.StatusCode = 404;
            msg = null;
        }
        if (msg != null)
        {
            ltlTitle.Text = msg.Title;
            ltlBody.Text = msg.Body;
        }
        lnkHome.NavigateUrl = Globals.GetSiteUrls().HomePage();
        lnkLogin.NavigateUrl = Globals.GetSiteUrls().Login();
    }
</script>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>系统消息</title>
    <link rel="stylesheet" type="text/css" href="<%= Globals.ApplicationPath %>/themes/default/style.css" />
</head>
<body>
<div class="page">
    <div class="header"><h1>系统消息</h1></div>
    <div class="cols"><div class="col">
        <h2><asp:Literal ID="ltlTitle" runat="server" /></h2>
        <div class="msg"><asp:Literal ID="ltlBody" runat="server" /></div>
        <p><asp:HyperLink ID="lnkHome" runat="server" Text="返回首页" /> | <asp:HyperLink ID="lnkLogin" runat="server" Text="登录" /></p>
    </div></div>
</div>
</body>
</html>
