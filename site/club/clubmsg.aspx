<%@ Page Language="C#" %>
<%@ Import Namespace="Spaces" %>
<%@ Import Namespace="Spaces.Club" %>
<%-- Club messages (ClubMsg, ?msgType= a ClubMessageType): why the visitor was sent away from a club page. --%>
<script runat="server">
    protected override void OnPreInit(EventArgs e)
    {
        base.OnPreInit(e);
        MasterPageFile = Globals.GetClubSkinPath() + "/ClubCommTemplate.master";
    }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        switch ((ClubMessageType)SpacesContext.GetIntFromQueryString(Context, "msgType"))
        {
            case ClubMessageType.CanNotViewClub:
                ltlMsg.Text = "您没有查看这个圈子的权限。";
                break;
            case ClubMessageType.NoPostPermission:
                ltlMsg.Text = "您没有在这个圈子发帖的权限，请先加入圈子。";
                break;
        }
        lnkHome.NavigateUrl = Globals.GetSiteUrls().ClubHome(SpacesContext.Current.ClubID);
    }
</script>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <div class="msg"><asp:Literal ID="ltlMsg" runat="server" /></div>
    <p><asp:HyperLink ID="lnkHome" runat="server" Text="返回圈子首页" /></p>
</asp:Content>
