<%@ Page Language="C#" %>
<%@ Import Namespace="Spaces" %>
<%-- Where the ManageLink of the space pages ({app}/Admin) lands: the control panel (main.aspx). --%>
<script runat="server">
    protected override void OnLoad(EventArgs e)
    {
        Response.Redirect(Globals.ApplicationPath + "/admin/main.aspx");
    }
</script>
