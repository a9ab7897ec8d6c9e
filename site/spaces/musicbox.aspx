<%@ Page Language="C#" Inherits="Spaces.Controls.BlogPage" %>
<%-- Music box (MusicBox URL, /{account}/music.aspx): the music folder of the space's net disk (MusicFolder) and its player (MusicBox). --%>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <Spaces:MusicBox ID="MusicBox" runat="server" />
    <Spaces:MusicFolder ID="MusicFolder" runat="server" />
</asp:Content>
