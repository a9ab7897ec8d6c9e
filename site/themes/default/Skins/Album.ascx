<%@ Control Language="C#" %>
<%@ Import Namespace="Spaces" %>
<%-- Album: the space's albums (dlstAlbum), or the photos of the album ?AlbumID= (dlstAlbum2); AlbumScript gets the
     albums as script data; AlbumManageOpt is shown to the owner only. --%>
<asp:Literal ID="AlbumScript" runat="server" />
<div class="box"><h3>相册</h3><div class="body">
    <div id="AlbumManageOpt" runat="server"><a href="<%= Globals.ApplicationPath %>/admin/albums.aspx">管理相册</a></div>
    <asp:DataList ID="dlstAlbum" runat="server" RepeatColumns="4" RepeatDirection="Horizontal">
        <ItemTemplate>
            <a href="<%# Globals.GetSiteUrls().Album2((string)Eval("Account"), (int)Eval("ID")) %>"><img width="96" alt="" src="<%# (int)Eval("MainPhotoID") != -1 ? string.Format("{0}/{1}/{2}/small/{3}", Config.GetConfig().PhotosUrl, Eval("Account"), Eval("ID"), Eval("Image")) : Globals.ApplicationPath + "/images/NoPhoto.gif" %>" /><br />
            <%# HttpUtility.HtmlEncode((string)Eval("Name")) %></a> (<%# Eval("NumPhotos") %>)
        </ItemTemplate>
    </asp:DataList>
    <asp:DataList ID="dlstAlbum2" runat="server" RepeatColumns="4" RepeatDirection="Horizontal">
        <ItemTemplate>
            <a href="<%# Globals.GetSiteUrls().ShowPhoto((string)Eval("Account"), (int)Eval("PhotoID")) %>"><img width="96" alt="" src="<%# Eval("SmallImageUrl") %>" /><br />
            <%# HttpUtility.HtmlEncode((string)Eval("Title")) %></a>
        </ItemTemplate>
    </asp:DataList>
</div></div>
