<%@ Control Language="C#" %>
<%-- Net disk home (DiskHome): the folder list, the file list and the upload button of the current folder. --%>
<div class="diskhome">
    <Spaces:DirectoryList ID="DirectoryList" runat="server" />
    <Spaces:FileList ID="FileList" runat="server" />
    <Spaces:UpFile ID="UpFile" runat="server" />
</div>
