<%@ Page Language="C#" %>
<%@ Import Namespace="Spaces" %>
<%-- Club activities (ClubPlay). --%>
<script runat="server">
    protected override void OnPreInit(EventArgs e)
    {
        base.OnPreInit(e);
        MasterPageFile = Globals.GetClubSkinPath() + "/ClubCommTemplate.master";
    }
</script>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <Spaces:ClubPlays ID="Plays" runat="server" />
</asp:Content>
