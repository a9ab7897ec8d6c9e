<%@ Page Language="C#" Inherits="Spaces.Controls.DiskPage" %>
<%-- File settings (UpdateFile URL): name, price, description, tags; the owner only. --%>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <Spaces:UpdateFile runat="server" />
</asp:Content>
