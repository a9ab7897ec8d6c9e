<%@ Page Language="C#" Inherits="Spaces.Controls.DiskPage" %>
<%-- Password of a protected folder (GoDirectory URL; the disk and file controls send guests here). --%>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <Spaces:GoDirectory runat="server" />
</asp:Content>
