<%@ Page Language="C#" %>
<%@ Import Namespace="Spaces" %>
<%-- Post a topic, reply or quote in a club forum (ClubForumAddPost, ClubForumReply, ClubForumQuoteReply ?QuoteID=). --%>
<script runat="server">
    protected override void OnPreInit(EventArgs e)
    {
        base.OnPreInit(e);
        MasterPageFile = Globals.GetClubSkinPath() + "/ClubCommTemplate.master";
    }
</script>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <Spaces:ClubForumAddPost ID="AddPost" runat="server" />
</asp:Content>
