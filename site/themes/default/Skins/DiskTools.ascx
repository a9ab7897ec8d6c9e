<%@ Control Language="C#" %>
<%-- Net-disk tools (DiskTools): up one folder, and the notice when guests may not list the folder. --%>
<div class="disk-bar"><a id="UpDirLink" runat="server">上一级目录</a> <asp:Literal ID="DirDesc" runat="server" /></div>
