<%@ Control Language="C#" %>
<%-- Folder settings (UpdateDir): name, type, password or open limits, description. --%>
<div class="disk-form">
    <asp:Literal ID="Message" runat="server" />
    <p><asp:Image ID="dirIco" runat="server" /> 名称 <asp:TextBox ID="txtFolderName" runat="server" />
        <asp:DropDownList ID="DropFolderType" runat="server">
            <asp:ListItem Value="1">默认</asp:ListItem><asp:ListItem Value="2">文件</asp:ListItem><asp:ListItem Value="3">图片</asp:ListItem>
            <asp:ListItem Value="4">音乐</asp:ListItem><asp:ListItem Value="7">系统</asp:ListItem><asp:ListItem Value="8">加密</asp:ListItem>
        </asp:DropDownList></p>
    <p><asp:DropDownList ID="dropSelectShare" runat="server"><asp:ListItem Value="0">加密</asp:ListItem><asp:ListItem Value="1">公开</asp:ListItem></asp:DropDownList>
        密码 <asp:TextBox ID="txtFolderPassword" runat="server" />
        权限 <asp:DropDownList ID="dropLimits" runat="server"><asp:ListItem Value="L">只能浏览</asp:ListItem><asp:ListItem Value="LR">浏览和下载</asp:ListItem><asp:ListItem Value="LRC">浏览、下载和上传</asp:ListItem></asp:DropDownList></p>
    <p>描述 <asp:TextBox ID="txtFolderDesc" runat="server" /></p>
    <asp:Button ID="btnUpdateFolder" runat="server" Text="保存" />
</div>
