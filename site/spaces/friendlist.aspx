<%@ Page Language="C#" Inherits="Spaces.Controls.BlogPage" %>
<%@ Import Namespace="Spaces" %>
<%-- The space's friends (MyFriends URL /{account}/friends.aspx, the "more" link of FriendsPart): all of them, as FriendsPart shows its first few. --%>
<script runat="server">
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        rptFriends.DataSource = SpacesContext.Current.UserConfig.Friends.FindAll(delegate(Friend f) { return f.FriendType == FriendType.Friend; });
        rptFriends.DataBind();
    }

    protected string Avatar(Friend f)
    {
        if (string.IsNullOrEmpty(f.AvatarImage))
            return string.Format("{0}/images/AvatarImage.gif", Globals.ApplicationPath);
        return string.Format("{0}/{1}/Avatar/{2}", Config.GetConfig().BlogAlbumUrl, f.Account, f.AvatarImage);
    }
</script>
<asp:Content ContentPlaceHolderID="Main" runat="server">
<div class="box"><h3>好友</h3><div class="body">
    <asp:Repeater ID="rptFriends" runat="server">
        <ItemTemplate><div class="friend"><img src="<%# Avatar((Friend)Container.DataItem) %>" width="48" alt="" />
            <a href="<%# HttpUtility.HtmlAttributeEncode(((Friend)Container.DataItem).HomePage) %>"><%# HttpUtility.HtmlEncode(((Friend)Container.DataItem).NickName) %></a>
            <%# HttpUtility.HtmlEncode(((Friend)Container.DataItem).Title) %>
            <Spaces:SendMessage runat="server" ToUser='<%# ((Friend)Container.DataItem).Account %>' /></div></ItemTemplate>
        <FooterTemplate><%# rptFriends.Items.Count == 0 ? "还没有好友。" : "" %></FooterTemplate>
    </asp:Repeater>
</div></div>
</asp:Content>
