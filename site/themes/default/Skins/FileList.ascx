<%@ Control Language="C#" %>
<%-- Files of the current folder (FileList): name (download), extraction key, and the open / edit / play link. --%>
<table class="disk-list">
<asp:Repeater ID="rprFileList" runat="server"><ItemTemplate>
    <tr><td><span id="fileChk" runat="server"></span><asp:Image ID="fileIcon" runat="server" /> <asp:HyperLink ID="linkName" runat="server" /></td>
        <td><asp:HyperLink ID="linkFileKey" runat="server" /> <asp:HyperLink ID="linkOperate" runat="server" ToolTip="打开" /></td></tr>
</ItemTemplate></asp:Repeater>
</table>
<table id="tabNewFile" runat="server"><tr><td></td></tr></table>
<table id="tabFileOpt" runat="server"><tr><td></td></tr></table>
