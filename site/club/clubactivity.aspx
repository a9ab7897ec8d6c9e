<%@ Page Language="C#" %>
<%@ Import Namespace="Spaces" %>
<%@ Import Namespace="Spaces.Club" %>
<%-- One club activity (ClubAcivityDetail, ?ActivityID=); a signed-in club member signs up for it. --%>
<script runat="server">
    protected override void OnPreInit(EventArgs e)
    {
        base.OnPreInit(e);
        MasterPageFile = Globals.GetClubSkinPath() + "/ClubCommTemplate.master";
    }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        btnApply.Visible = User.Identity.IsAuthenticated && SpacesContext.Current.ClubInfo.IsMember(User.Identity.Name);
    }

    protected void btnApply_Click(object sender, EventArgs e)
    {
        SpacesDataProvider.Instance().Club_Activity_Apply(SpacesContext.Current.ActivityID, User.Identity.Name);
        Response.Redirect(Globals.GetSiteUrls().ClubAcivityDetail(SpacesContext.Current.ClubID, SpacesContext.Current.ActivityID));
    }
</script>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <Spaces:ClubActivitiydetail ID="Activity" runat="server" />
    <p><asp:Button ID="btnApply" runat="server" Text="报名参加" OnClick="btnApply_Click" /></p>
</asp:Content>
