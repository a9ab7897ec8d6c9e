<%@ Control Language="C#" %>
<%-- MusicFolder: the music folder's files; the owner adds music by link (tbMusicLink) or uploads it (tbUpload, field file1). --%>
<asp:Literal ID="MsgJs" runat="server" />
<div class="box"><h3>音乐列表</h3><div class="body">
    <table class="list">
        <tr><th></th><th>歌曲</th><th>类型</th><th>歌手</th><th>日期</th><th>播放</th><th>下载</th><th></th></tr>
        <asp:Repeater ID="MusicList" runat="server">
            <ItemTemplate><tr>
                <td><asp:Image ID="icon" runat="server" /></td>
                <td><asp:HyperLink ID="singName" runat="server" /></td>
                <td><asp:Literal ID="musicType" runat="server" /></td>
                <td><asp:Literal ID="singer" runat="server" /></td>
                <td><asp:Literal ID="created" runat="server" /></td>
                <td><asp:HyperLink ID="playMusic" runat="server" Text="播放" /></td>
                <td><asp:HyperLink ID="download" runat="server" Text="下载" /></td>
                <td><asp:LinkButton ID="delMusic" runat="server" CommandName="delete" /></td>
            </tr></ItemTemplate>
        </asp:Repeater>
    </table>
</div></div>
<div class="box" id="tbMusicLink" runat="server"><h3>添加音乐链接</h3><div class="body">
    <p>歌曲名：<asp:TextBox ID="txtLinkMusicName" runat="server" MaxLength="100" /></p>
    <p>地址：<asp:TextBox ID="txtLinkMusicAddress" runat="server" MaxLength="255" Columns="50" /></p>
    <p>歌手：<asp:TextBox ID="txtLinkSinger" runat="server" MaxLength="100" /></p>
    <p><asp:Button ID="btnAddLink" runat="server" Text="添加" /></p>
</div></div>
<div class="box" id="tbUpload" runat="server"><h3>上传音乐</h3><div class="body">
    <p>文件：<input type="file" name="file1" /></p>
    <p>歌曲名：<asp:TextBox ID="txtUpMusicName" runat="server" MaxLength="100" /></p>
    <p>歌手：<asp:TextBox ID="txtUpSinger" runat="server" MaxLength="100" /></p>
    <p>标签：<asp:TextBox ID="txtTags" runat="server" MaxLength="255" /></p>
    <p>共享：<asp:DropDownList ID="upFileVisit" runat="server" />
        价格：<asp:TextBox ID="txtUpFilePrice" runat="server" Columns="5" Text="0" />
        <asp:DropDownList ID="dropPriceType" runat="server" /></p>
    <p><asp:Button ID="btnUpload" runat="server" Text="上传" /></p>
</div></div>
