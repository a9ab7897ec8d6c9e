<%@ Control Language="C#" %>
<%-- Club header (ClubHead): club title and menu, sign-in links, the owner's control panel and layout links. --%>
<div class="topbar">
    <asp:HyperLink ID="LnkPreview" runat="server" />
    <asp:HyperLink ID="LnkLogout" runat="server" />
    <a id="linkLogin" runat="server">登录</a> |
    <a id="linkRegister" runat="server">注册</a> |
    <a id="linkPost" runat="server">写日志</a> |
    <asp:HyperLink ID="lnkSpaceHome" runat="server" Text="我的空间" /> |
    <asp:HyperLink ID="lnkControlPanel" runat="server" Text="控制面板" />
    <span id="ClubControlSep" runat="server" visible="false"> | <asp:HyperLink ID="lnkClubControlPanel" runat="server" Text="圈子管理" /></span> |
    <a id="linkHelp" runat="server">帮助</a>
</div>
<div class="header">
    <h1><asp:HyperLink ID="HomeLink" runat="server"><asp:Literal ID="UserTitle" runat="server" /></asp:HyperLink></h1>
    <div class="subtitle"><asp:Literal ID="SubTitle" runat="server" /></div>
</div>
<table class="menu"><tr>
    <td id="mainDiv" runat="server"><span id="LblHeaderLinks" runat="server"></span> <a id="RssLink" runat="server" target="_blank"></a></td>
    <td><asp:HyperLink ID="linkHome" runat="server" /></td>
    <td><asp:HyperLink ID="lnkForum" runat="server" Text="论坛" /></td>
    <td><asp:HyperLink ID="linkAlbum" runat="server" /></td>
    <td><asp:HyperLink ID="lnkPlay" runat="server" Text="活动" /></td>
    <td><asp:HyperLink ID="aboutus" runat="server" /></td>
</tr></table>
<div class="nav"><asp:Literal ID="UserNav" runat="server" /></div>
<div class="manage" id="divManageSet" runat="server">布局编辑：圈子的布局不能保存。</div>
<div class="manage" id="layoutSetTab" runat="server"></div>
