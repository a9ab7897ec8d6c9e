<%@ Page Language="C#" Inherits="Spaces.Controls.BlogPage" %>
<%@ Import Namespace="Spaces" %>
<%-- Ratings of a post (RankDetail /{account}/blog/{id}/ratings.aspx, ?Page=): EntityRating; a signed-in member rates the post 1-5 (Blogs.Rating; rating again replaces the rank). --%>
<script runat="server">
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        phRate.Visible = User.Identity.IsAuthenticated;
    }

    protected void btnRate_Click(object sender, EventArgs e)
    {
        SpacesContext sc = SpacesContext.Current;
        WeblogPost post = Blogs.GetPost(sc.PostID);
        if (post != null && post.BlogID == sc.UserConfig.BlogID && post.PostType == PostType.BlogPost)
            Blogs.Rating(post.ID, User.Identity.Name, int.Parse(ddlRank.SelectedValue));
        Response.Redirect(Globals.GetSiteUrls().RankDetail(sc.Account, sc.PostID));
    }
</script>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <Spaces:EntityRating ID="EntityRating" runat="server" />
    <asp:PlaceHolder ID="phRate" runat="server">
        <p>我的评分：<asp:DropDownList ID="ddlRank" runat="server">
            <asp:ListItem Value="5">5星</asp:ListItem><asp:ListItem Value="4">4星</asp:ListItem>
            <asp:ListItem Value="3">3星</asp:ListItem><asp:ListItem Value="2">2星</asp:ListItem>
            <asp:ListItem Value="1">1星</asp:ListItem>
        </asp:DropDownList> <asp:Button ID="btnRate" runat="server" Text="评分" OnClick="btnRate_Click" /></p>
    </asp:PlaceHolder>
</asp:Content>
