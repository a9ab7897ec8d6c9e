<%@ Control Language="C#" %>
<%-- Net disk home (DiskHome): the folder list and the file list of the current folder (UserSpace holds the upload form). --%>
<div class="diskhome">
    <Spaces:DirectoryList ID="DirectoryList" runat="server" />
    <Spaces:FileList ID="FileList" runat="server" />
</div>
