<%@ Page Language="C#" EnableViewState="false" %>
<%@ Import Namespace="Spaces" %>
<%-- Open a text or picture file of the net disk in the browser (ReadPage URL). ReadFile writes the file itself; the page gives it the type of its name and renders nothing more. --%>
<script runat="server">
    protected override void Render(HtmlTextWriter writer)
    {
        UserFile file = Tools.GetCurrentFile();
        if (file != null && System.IO.File.Exists(Tools.GetFilePath(SpacesContext.Current.Account, file)))
            Response.ContentType = MimeMapping.GetMimeMapping(file.SourceName);
        else
            base.Render(writer);
    }
</script>
<Spaces:ReadFile runat="server" />
