<%@ Page Language="C#" Inherits="Spaces.Controls.PostViewPage" %>
<%@ Import Namespace="Spaces" %>
<%-- A post with its comments (BlogView, BlogView2 ?Page=): ViewTopic. The date link ViewPost (/archive/y/m/d/{id}.aspx) names no account: it goes on to the post's BlogView address. --%>
<script runat="server">
    protected override void OnPreInit(EventArgs e)
    {
        SpacesContext sc = SpacesContext.Current;
        if (string.IsNullOrEmpty(sc.Account))
        {
            WeblogPost post = sc.PostID > 0 ? Blogs.GetPost(sc.PostID) : null;
            if (post == null || post.ParentID > 0)
            {
                Response.StatusCode = 404;
                Response.Write(HttpUtility.HtmlEncode(Globals.Text["Topic_NotFond"]));
                Response.End();
            }
            Response.Redirect(Globals.GetSiteUrls().BlogView(post.Account, post.ID));
        }
        base.OnPreInit(e);
    }
</script>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <Spaces:ViewTopic ID="ViewTopic" runat="server" />
</asp:Content>
