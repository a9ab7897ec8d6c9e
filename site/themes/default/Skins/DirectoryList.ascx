<%@ Control Language="C#" %>
<%-- Sub-folders of the current folder (DirectoryList), with settings and delete links; the new-folder form posts addnewfoldername, DirType, dirPassword, dirDesc and limit_*. --%>
<asp:Literal ID="FolderList" runat="server" />
<table class="disk-list">
<asp:Repeater ID="rptFolderList" runat="server"><ItemTemplate>
    <tr><td><asp:Image ID="DirIcon" runat="server" /> <asp:HyperLink ID="DirLink" runat="server" /></td>
        <td><asp:HyperLink ID="UpdateDir" runat="server" ToolTip="设置" /> <asp:HyperLink ID="btnDelDir" runat="server" ToolTip="删除" onclick="return confirm('删除？');" /></td></tr>
</ItemTemplate></asp:Repeater>
</table>
<table id="TabNewTable" runat="server" class="disk-form">
    <tr><td>新文件夹 <input type="text" name="addnewfoldername" />
        <select name="DirType"><option value="1">默认</option><option value="2">文件</option><option value="3">图片</option><option value="4">音乐</option></select></td></tr>
    <tr><td>密码 <input type="password" name="dirPassword" /> 描述 <input type="text" name="dirDesc" /></td></tr>
    <tr><td><label><input type="checkbox" name="limit_L" value="L" checked="checked" />浏览</label>
        <label><input type="checkbox" name="limit_R" value="R" checked="checked" />下载</label>
        <label><input type="checkbox" name="limit_C" value="C" />上传</label>
        <input type="submit" value="新建" /></td></tr>
</table>
