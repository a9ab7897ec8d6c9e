<%@ Page Language="C#" %>
<%@ Import Namespace="Spaces" %>
<%-- Saves the signed-in owner's own style sheet (UserConfig.Layout.Style, posted as "style" by the TweakUI part)
     and goes back to the space in edit mode. --%>
<script runat="server">
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        string account = User.Identity.Name;
        if (string.IsNullOrEmpty(account))
        {
            SpacesContext.GoToLogin();
            return;
        }
        UserConfig uc = Users.GetUserConfig(account);
        if (Request.HttpMethod == "POST")
        {
            if (uc.Layout == null)
                ThemeHelp.SetDefaultTheme(uc, uc.Theme);
            uc.Layout.Style = Request.Form["style"] ?? string.Empty;
            Users.UpdateUserConfig(uc);
        }
        Response.Redirect(Globals.GetSiteUrls().EditMode(uc.Account).Replace("owner=1", "owner=2"));
    }
</script>
