<%@ Page Language="C#" %>
<%@ Import Namespace="Spaces" %>
<%-- A club forum thread (ClubForumThreads, ClubForumThreadPage): the topic, its replies, quick reply and moderators' reply delete. --%>
<script runat="server">
    protected override void OnPreInit(EventArgs e)
    {
        base.OnPreInit(e);
        MasterPageFile = Globals.GetClubSkinPath() + "/ClubCommTemplate.master";
    }
</script>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <Spaces:ClubForumThreads ID="Threads" runat="server" />
</asp:Content>
