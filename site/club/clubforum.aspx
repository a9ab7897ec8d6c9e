<%@ Page Language="C#" %>
<%@ Import Namespace="Spaces" %>
<%-- Club forum (ClubShowForum[F/P/FP/T/TP/FTP], ClubBBS): boards, jump box, topic list with moderation, tags. --%>
<script runat="server">
    protected override void OnPreInit(EventArgs e)
    {
        base.OnPreInit(e);
        MasterPageFile = Globals.GetClubSkinPath() + "/ClubCommTemplate.master";
    }
</script>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <Spaces:ClubForumCate ID="ForumCate" runat="server" />
    <div>版块跳转：<Spaces:ClubForumJumpBox ID="JumpBox" runat="server" /></div>
    <Spaces:ClubShowForum ID="ShowForum" runat="server" />
    <Spaces:ClubForumTagPart ID="ForumTags" runat="server" />
</asp:Content>
