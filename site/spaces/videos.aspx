<%@ Page Language="C#" Inherits="Spaces.Controls.BlogPage" %>
<%-- The space's videos (MyVideo URL, /{account}/video.aspx). --%>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <Spaces:MyVideo ID="MyVideo" runat="server" />
</asp:Content>
