<%@ Page Language="C#" Inherits="Spaces.Controls.DiskPage" %>
<%-- Net disk (DiskHome, UserDisk): a folder of the space's disk (?DirectoryID=, the root without it). --%>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <Spaces:DiskTools runat="server" />
    <Spaces:UserSpace runat="server" />
    <Spaces:DiskHome runat="server" />
</asp:Content>
