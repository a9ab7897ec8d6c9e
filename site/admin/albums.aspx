<%@ Page Language="C#" Inherits="Spaces.Controls.AdminPage" %>
<%@ Import Namespace="Spaces" %>
<%@ Import Namespace="System.IO" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="Wellalix.Upload" %>
<%-- The owner's albums (the Album skin's AlbumManageOpt links here): create an album, add a photo to one. The photo
     goes to {photosPath}/{account}/{album}/, its thumbnail to .../small/; the album's first photo becomes its cover. --%>
<script runat="server">
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        new UploadHelper().RegisterProgressBar(btnUpload, false, Globals.GetSiteSettings().MaxDiskFileLength, "jpg,jpeg,gif,png,bmp");
        if (!IsPostBack)
            BindAlbums();
    }

    private void BindAlbums()
    {
        List<PhotoCategory> albums = Photos.GetCategories(Account);
        rptAlbums.DataSource = albums;
        rptAlbums.DataBind();
        ddlAlbum.Items.Clear();
        foreach (PhotoCategory c in albums)
            ddlAlbum.Items.Add(new ListItem(c.Name, c.ID.ToString()));
        lnkAlbums.NavigateUrl = Globals.GetSiteUrls().Album(Account);
    }

    protected void btnCreate_Click(object sender, EventArgs e)
    {
        if (tbName.Text.Trim().Length == 0)
        {
            Message = "请输入相册名称";
            return;
        }
        PhotoCategory album = new PhotoCategory();
        album.Account = Account;
        album.Name = tbName.Text.Trim();
        album.Description = tbDescription.Text.Trim();
        album.Password = string.Empty;
        album.Limits = string.Empty;
        int id = SpacesDataProvider.Instance().Photo_CreateCategory(album);
        Response.Redirect(Globals.GetSiteUrls().Album2(Account, id));
    }

    protected void btnUpload_Click(object sender, EventArgs e)
    {
        int albumID;
        int.TryParse(ddlAlbum.SelectedValue, out albumID);
        PhotoCategory album = SpacesDataProvider.Instance().Photo_GetCategory(albumID);
        if (album.Account != Account)
        {
            Message = "请先创建相册";
            return;
        }
        UploadFile file = UploadHelper.GetUploadFile("file1");
        if (file == null)
        {
            Message = UploadFile.GetStatus() == UploadState.ExtBanned ? Globals.Text["UserDisk_ExtBanned_Msg"]
                : UploadFile.GetStatus() == UploadState.LengthBanned ? Globals.Text["UserDisk_FileLengthBanned_Msg"]
                : Globals.Text["UserDisk_UnknownErrMsg"];
            return;
        }
        string dir = Path.Combine(Path.Combine(Config.GetConfig().PhotosPath, Account), albumID.ToString());
        Directory.CreateDirectory(Path.Combine(dir, "small"));
        string path = Path.Combine(dir, Utils.GetNewFileName(Path.Combine(dir, file.FileName)));
        file.SaveAs(path);

        Photo photo = new Photo();
        photo.CategoryID = albumID;
        photo.Image = Path.GetFileName(path);
        photo.SmallPic = photo.Image;
        photo.Title = tbTitle.Text.Trim();
        photo.Detail = tbDetail.Text.Trim();
        photo.Size = (int)file.ContentLength;
        try
        {
            using (System.Drawing.Image image = System.Drawing.Image.FromFile(path))
            {
                photo.Width = image.Width;
                photo.Height = image.Height;
            }
            Thumbnail.MakeThumbnail(path, Path.Combine(Path.Combine(dir, "small"), photo.SmallPic), 160, 160, false);
        }
        catch (Exception)
        {
            File.Delete(path);
            Message = Globals.Text["UserDisk_UnknownErrMsg"];
            return;
        }
        int photoID = SpacesDataProvider.Instance().Photo_CreatePhoto(photo);
        if (album.MainPhotoID == -1)
        {
            album.MainPhotoID = photoID;
            album.Updated = DateTime.Now;
            SpacesDataProvider.Instance().Photo_UpdateCategory(album);
        }
        Response.Redirect(Globals.GetSiteUrls().ShowPhoto(Account, photoID));
    }
</script>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <h2>相册管理</h2>
    <p><asp:HyperLink ID="lnkAlbums" runat="server" Text="查看相册" /></p>
    <ul>
        <asp:Repeater ID="rptAlbums" runat="server">
            <ItemTemplate><li><a href="<%# Globals.GetSiteUrls().Album2(Account, (int)Eval("ID")) %>"><%# HttpUtility.HtmlEncode((string)Eval("Name")) %></a> (<%# Eval("NumPhotos") %>)</li></ItemTemplate>
        </asp:Repeater>
    </ul>
    <h3>新建相册</h3>
    <p>名称：<asp:TextBox ID="tbName" runat="server" MaxLength="255" /></p>
    <p>描述：<asp:TextBox ID="tbDescription" runat="server" MaxLength="1000" Columns="50" /></p>
    <p><asp:Button ID="btnCreate" runat="server" Text="新建" OnClick="btnCreate_Click" /></p>
    <h3>上传照片</h3>
    <p>相册：<asp:DropDownList ID="ddlAlbum" runat="server" /></p>
    <p>照片：<input type="file" name="file1" /></p>
    <p>标题：<asp:TextBox ID="tbTitle" runat="server" MaxLength="255" /></p>
    <p>说明：<asp:TextBox ID="tbDetail" runat="server" TextMode="MultiLine" Rows="3" Columns="50" /></p>
    <p><asp:Button ID="btnUpload" runat="server" Text="上传" OnClick="btnUpload_Click" /></p>
</asp:Content>
