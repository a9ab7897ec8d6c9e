<%@ Page Language="C#" Inherits="Spaces.Controls.DiskPage" %>
<%-- Play a Flash file of the net disk (PlayFlash URL). --%>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <Spaces:FlashPlayer runat="server" />
</asp:Content>
