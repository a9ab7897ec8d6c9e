<%@ Page Language="C#" %>
<%@ Import Namespace="Spaces" %>
<%-- Club members (ClubFriend; ?MemberType=&key=&page=). --%>
<script runat="server">
    protected override void OnPreInit(EventArgs e)
    {
        base.OnPreInit(e);
        MasterPageFile = Globals.GetClubSkinPath() + "/ClubCommTemplate.master";
    }
</script>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <Spaces:ClubFriends ID="Friends" runat="server" />
</asp:Content>
