<%@ Page Language="C#" %>
<%@ Import Namespace="Spaces" %>
<%-- Logout: drops the forms ticket and goes back to the page named by returnUrl/backUrl, else the portal. --%>
<script runat="server">
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        FormsAuthentication.SignOut();
        string url = Request.QueryString["returnUrl"];
        if (string.IsNullOrEmpty(url)) url = Request.QueryString["backUrl"];
        if (string.IsNullOrEmpty(url) || !url.StartsWith("/") || url.StartsWith("//")) url = Globals.GetSiteUrls().HomePage();
        Response.Redirect(url);
    }
</script>
