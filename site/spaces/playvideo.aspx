<%@ Page Language="C#" Inherits="Spaces.Controls.BlogPage" %>
<%-- One video with its comments (PlayVideo URL, /{account}/video/{id}.aspx, ?VideoID=). --%>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <Spaces:PlayVideo ID="PlayVideo" runat="server" />
</asp:Content>
