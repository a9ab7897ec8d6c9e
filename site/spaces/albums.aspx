<%@ Page Language="C#" Inherits="Spaces.Controls.BlogPage" %>
<%-- Albums (Album URL /{account}/album.aspx: the albums; Album2 /{account}/album/{id}.aspx: the photos of one, ?AlbumID=). --%>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <Spaces:Album ID="Album" runat="server" />
</asp:Content>
