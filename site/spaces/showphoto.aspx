<%@ Page Language="C#" Inherits="Spaces.Controls.BlogPage" %>
<%-- One photo (ShowPhoto URL, /{account}/photo/{id}.aspx, ?PhotoID=). --%>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <Spaces:ShowPhoto ID="ShowPhoto" runat="server" />
</asp:Content>
