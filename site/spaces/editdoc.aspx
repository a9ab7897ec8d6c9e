<%@ Page Language="C#" Inherits="Spaces.Controls.DiskPage" ValidateRequest="false" %>
<%@ Import Namespace="Spaces" %>
<%@ Import Namespace="System.IO" %>
<%-- Edit a text file of the net disk online (EditDoc URL, the edit links of UserSpace and FileList): the owner
     only; the text is read and written in GB2312, the encoding UserSpace gives new text files. --%>
<script runat="server">
    private UserFile file;
    private string path;

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        string account = SpacesContext.Current.Account;
        file = Tools.GetCurrentFile();
        if (file == null || User.Identity.Name == string.Empty || User.Identity.Name != account || file.Account != account)
        {
            Response.Redirect(Globals.GetSiteUrls().DiskHome(account));
            return;
        }
        path = Tools.GetFilePath(account, file);
        ltlName.Text = HttpUtility.HtmlEncode(file.Name);
        if (!IsPostBack && File.Exists(path))
            txtText.Text = File.ReadAllText(path, Encoding.GetEncoding(936));
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        File.WriteAllText(path, txtText.Text, Encoding.GetEncoding(936));
        file.FileSize = new FileInfo(path).Length;
        file.Updated = DateTime.Now;
        Files.UpdateFile(file);
        Cacher.ClearSpaceSize(file.Account);
        Response.Redirect(Globals.GetSiteUrls().UserDisk(file.Account, file.DirectoryID));
    }
</script>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <div class="disk-form">
        <h3><asp:Literal ID="ltlName" runat="server" /></h3>
        <asp:TextBox ID="txtText" runat="server" TextMode="MultiLine" Rows="24" Columns="100" /><br />
        <asp:Button ID="btnSave" runat="server" Text="保存" OnClick="btnSave_Click" />
    </div>
</asp:Content>
