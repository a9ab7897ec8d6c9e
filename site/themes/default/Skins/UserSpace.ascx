<%@ Control Language="C#" %>
<%-- Net disk, all in one (UserSpace): the folder's sub-folders and files, and for the owner the tools (new folder, new text file, upload in field file1). --%>
<asp:Literal ID="MsgJs" runat="server" />
<div class="disk">
<div id="MainFocus" runat="server" class="disk-main">
    <div class="disk-nav">
        <asp:Literal ID="litCurrentDir" runat="server" />
        <asp:HyperLink ID="linkDiskHome" runat="server" Text="根目录" />
        <asp:HyperLink ID="linkGoToUp" runat="server" Text="上一级" />
    </div>
    <table class="disk-list">
        <tr><th></th><th>名称</th><th>大小</th><th>类型</th><th>时间</th><th></th></tr>
        <asp:Repeater ID="FolderList" runat="server"><ItemTemplate>
        <tr class="folder"><td><asp:Image ID="fileIcon" runat="server" /></td><td><asp:HyperLink ID="Name" runat="server" /></td>
            <td><asp:Literal ID="FileSize" runat="server" /></td><td><asp:Literal ID="Type" runat="server" /></td><td><asp:Literal ID="Created" runat="server" /></td>
            <td><asp:HyperLink ID="Settings" runat="server" ToolTip="设置" /> <asp:LinkButton ID="Delete" runat="server" ToolTip="删除" OnClientClick="return confirm('删除？');" />
                <asp:PlaceHolder ID="pnlOpt" runat="server" /> <asp:HyperLink ID="FileKey" runat="server" /></td></tr>
        </ItemTemplate></asp:Repeater>
        <asp:Repeater ID="FileList" runat="server"><ItemTemplate>
        <tr class="file"><td><asp:Image ID="fileIcon" runat="server" /></td><td><asp:HyperLink ID="Name" runat="server" /></td>
            <td><asp:Literal ID="FileSize" runat="server" /></td><td><asp:Literal ID="Type" runat="server" /></td><td><asp:Literal ID="Created" runat="server" /></td>
            <td><asp:HyperLink ID="Settings" runat="server" ToolTip="设置" /> <asp:LinkButton ID="Delete" runat="server" ToolTip="删除" OnClientClick="return confirm('删除？');" />
                <asp:PlaceHolder ID="pnlOpt" runat="server" /> <asp:HyperLink ID="FileKey" runat="server" /></td></tr>
        </ItemTemplate></asp:Repeater>
    </table>
</div>
<div id="SupplementalE" runat="server" class="disk-tools">
    <div class="disk-status">
        <asp:Literal ID="spaceStatus" runat="server" />
        <div class="bar"><div id="tabSpaceStatus" runat="server" class="fill"></div></div> <asp:Literal ID="spacePercentage" runat="server" />
    </div>
    <fieldset id="tabUpload" runat="server"><legend>上传文件</legend>
        <input type="file" name="file1" /><br />
        <asp:DropDownList ID="upFileVisit" runat="server" /> <asp:TextBox ID="txtUpFilePrice" runat="server" Columns="4" />
        <asp:DropDownList ID="dropPriceType" runat="server"><asp:ListItem Value="1">银豆</asp:ListItem></asp:DropDownList><br />
        描述 <asp:TextBox ID="txtUpFileDesc" runat="server" /><br />
        标签 <asp:TextBox ID="txtTags" runat="server" /><br />
        <asp:Button ID="btnUpload" runat="server" Text="上传" />
    </fieldset>
    <fieldset id="tabNewFile" runat="server"><legend>新建文本文件</legend>
        文件名 <asp:TextBox ID="txtNewFileName" runat="server" />
        <asp:DropDownList ID="dropFileType" runat="server">
            <asp:ListItem Value=".txt">.txt</asp:ListItem><asp:ListItem Value=".htm">.htm</asp:ListItem>
            <asp:ListItem Value=".html">.html</asp:ListItem><asp:ListItem Value=".xml">.xml</asp:ListItem>
            <asp:ListItem Value=".css">.css</asp:ListItem><asp:ListItem Value=".js">.js</asp:ListItem>
            <asp:ListItem Value="0">其他</asp:ListItem>
        </asp:DropDownList> <asp:TextBox ID="txtFileExt" runat="server" Columns="5" /><br />
        <asp:DropDownList ID="dropNewFileVisit" runat="server"><asp:ListItem Value="0">免费</asp:ListItem><asp:ListItem Value="1">收费</asp:ListItem></asp:DropDownList>
        <asp:TextBox ID="txtNewFilePrice" runat="server" Columns="4" />
        <asp:DropDownList ID="dropNewFilePriceType" runat="server"><asp:ListItem Value="1">银豆</asp:ListItem></asp:DropDownList><br />
        <asp:Button ID="btnNewFile" runat="server" Text="新建" />
    </fieldset>
    <fieldset id="tabNewFolder" runat="server"><legend>新建文件夹</legend>
        名称 <asp:TextBox ID="txtFolderName" runat="server" /><br />
        <asp:DropDownList ID="dropSelectShare" runat="server" /> 密码 <asp:TextBox ID="txtFolderPassword" runat="server" TextMode="Password" /><br />
        权限 <asp:DropDownList ID="dropLimits" runat="server" /><br />
        描述 <asp:TextBox ID="txtFolderDesc" runat="server" /><br />
        <asp:Button ID="btnNewFolder" runat="server" Text="新建" />
    </fieldset>
</div>
</div>
