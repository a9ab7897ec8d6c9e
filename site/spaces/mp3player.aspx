<%@ Page Language="C#" Inherits="Spaces.Controls.DiskPage" %>
<%-- Play a sound or video file of the net disk (PlayMP3 URL). --%>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <Spaces:MP3Play runat="server" />
</asp:Content>
