<%@ Page Language="C#" Inherits="Spaces.Controls.DiskPage" %>
<%-- Extraction key of a file (FileKey URL): the key opens /Download.aspx?key= for anyone, a number of times until a day. --%>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <Spaces:FileKey runat="server" />
</asp:Content>
