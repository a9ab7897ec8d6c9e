<%@ Control Language="C#" %>
<%-- Space header (PageHead): title, menu (the cells Music, Photos, blog, file, Videos and their separators are hidden when switched off), owner links, edit-mode areas. --%>
<div class="topbar">
    <asp:HyperLink ID="LnkPreview" runat="server" />
    <asp:HyperLink ID="LnkLogout" runat="server" />
    <a id="linkLogin" runat="server">登录</a> |
    <a id="linkRegister" runat="server">注册</a> |
    <a id="linkPost" runat="server">写日志</a> |
    <asp:HyperLink ID="ManageLink" runat="server" /> |
    <a id="linkHelp" runat="server">帮助</a>
</div>
<div class="header">
    <h1><asp:HyperLink ID="HomeLink" runat="server"><asp:Literal ID="UserTitle" runat="server" /></asp:HyperLink></h1>
    <div class="subtitle"><asp:Literal ID="SubTitle" runat="server" /></div>
</div>
<table class="menu"><tr>
    <td id="mainDiv" runat="server"><span id="LblHeaderLinks" runat="server"></span> <a id="RssLink" runat="server" target="_blank">RSS</a></td>
    <td runat="server"><asp:HyperLink ID="linkHome" runat="server" /></td>
    <td id="blogSep" runat="server">|</td>
    <td id="blog" runat="server"><asp:HyperLink ID="BlogLink" runat="server" /></td>
    <td id="fileSep" runat="server">|</td>
    <td id="file" runat="server"><asp:HyperLink ID="NetDiskLink" runat="server" /></td>
    <td id="albumSep" runat="server">|</td>
    <td id="Photos" runat="server"><asp:HyperLink ID="linkAlbum" runat="server" /></td>
    <td id="musicSep" runat="server">|</td>
    <td id="Music" runat="server"><asp:HyperLink ID="linkMusicBox" runat="server" /></td>
    <td id="videoSep" runat="server">|</td>
    <td id="Videos" runat="server"><asp:HyperLink ID="lnkVideo" runat="server" /></td>
    <td><span id="menuFormat" runat="server">
        <asp:DataList ID="userMenu" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow">
            <ItemTemplate><a href="<%# Eval("UrlAddress") %>" target="<%# (bool)Eval("NewWindow") ? "_blank" : "_self" %>"><%# HttpUtility.HtmlEncode((string)Eval("LinkName")) %></a></ItemTemplate>
        </asp:DataList>
    </span></td>
</tr></table>
<div class="nav"><asp:Literal ID="UserNav" runat="server" /></div>
<div class="manage" id="divManageSet" runat="server">布局编辑：拖动模块调整位置，完成后保存。</div>
<div class="manage" id="layoutSetTab" runat="server"></div>
