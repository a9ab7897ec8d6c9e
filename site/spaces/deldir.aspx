<%@ Page Language="C#" Inherits="Spaces.Controls.DiskPage" %>
<%@ Import Namespace="Spaces" %>
<%-- Delete a folder (DelFolder URL, the delete links of DirectoryList): the owner only, and only an empty folder other than the music box's, as UserSpace deletes one; then back to the folder above. --%>
<script runat="server">
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        SpacesContext context = SpacesContext.Current;
        UserDirectory dir = Tools.GetCurrentDirectory();
        lnkBack.NavigateUrl = Globals.GetSiteUrls().UserDisk(context.Account, dir.ParentID);
        if (User.Identity.Name == string.Empty || User.Identity.Name != context.Account || dir.Directory == Config.GetConfig().DefaultMusic)
        {
            Response.Redirect(Globals.GetSiteUrls().DiskHome(context.Account));
            return;
        }

        UserDisk disk = Files.GetUserDisk(dir.DirectoryID);
        if (disk.FileCount > 0)
        {
            ltlMsg.Text = Globals.Text["Disk_DeleteFile"];
            return;
        }
        if (disk.FolderCount > 0)
        {
            ltlMsg.Text = Globals.Text["Disk_DeleteDirectory"];
            return;
        }

        string path = System.IO.Path.Combine(Config.GetConfig().UploadFilesPath, context.Account) + dir.Directory;
        try
        {
            System.IO.Directory.Delete(path);
        }
        catch { }
        Directorys.DelFolder(dir.DirectoryID);
        Response.Redirect(lnkBack.NavigateUrl);
    }
</script>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <p><asp:Literal ID="ltlMsg" runat="server" /></p>
    <asp:HyperLink ID="lnkBack" runat="server" Text="返回" />
</asp:Content>
