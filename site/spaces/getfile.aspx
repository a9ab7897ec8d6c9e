<%@ Page Language="C#" EnableViewState="false" %>
<%-- Download a file of the net disk (download URL). FileDownload writes the file itself, so once it has, nothing more is rendered. --%>
<script runat="server">
    protected override void Render(HtmlTextWriter writer)
    {
        if (Response.ContentType != "application/octet-stream")
            base.Render(writer);
    }
</script>
<Spaces:FileDownload runat="server" />
