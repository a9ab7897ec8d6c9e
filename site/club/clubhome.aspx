<%@ Page Language="C#" %>
<%@ Import Namespace="Spaces" %>
<%-- Club home (ClubHome[F/P/FP/T/TP/FTP], ClubEditMode, AboutClub): ClubTemplete puts the club's modules (ClubInfo.Layout or the club theme's rows) into its columns. --%>
<script runat="server">
    protected override void OnPreInit(EventArgs e)
    {
        base.OnPreInit(e);
        MasterPageFile = Globals.GetClubSkinPath() + "/ClubTemplete.master";
    }
</script>
<asp:Content ContentPlaceHolderID="Main" runat="server" />
