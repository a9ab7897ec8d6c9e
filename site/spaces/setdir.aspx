<%@ Page Language="C#" Inherits="Spaces.Controls.DiskPage" %>
<%-- Folder settings (SetFolder URL): rename, type, password or limits, description; the owner only. --%>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <Spaces:UpdateDir runat="server" />
</asp:Content>
