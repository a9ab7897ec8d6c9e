<%@ Page Language="C#" Inherits="Spaces.Controls.BasePage" %>
<%@ Import Namespace="Spaces" %>
<%@ Import Namespace="Spaces.Controls" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%-- Space home (URL Default / EditMode): BasePage picks the theme's MasterPage.master, whose template puts the
     layout's modules into the page. Here: the visit (visitor list, webcount.aspx counter), the owner's own style
     sheet, and for the owner in edit mode (?owner=1) the layout form posted to dllayoutsettings.aspx, the TweakUI
     part (?owner=2, saved by style.aspx) and the saved layouts (Favorites). --%>
<script runat="server">
    private static readonly string[] LayoutNames = { "onecol", "symmetrictwocol", "classicthreecol", "classictwocol", "backwardstwocol", "rightheavythreecol" };
    private SpacesContext ctx = SpacesContext.Current;
    protected UserConfig Owner;
    protected bool IsOwner;

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        Owner = ctx.UserConfig;
        string name = User.Identity.Name;
        IsOwner = ctx.IsAuthenticated && string.Compare(name, Owner.Account, true) == 0;
        if (ctx.IsAuthenticated && !IsOwner && !IsPostBack)
        {
            Users.UpdateVisitorList(Owner.Account, name, ctx.UserIpAddress, DateTime.Now);
        }
        if (Owner.Layout != null && !string.IsNullOrEmpty(Owner.Layout.Style))
        {
            ltlStyle.Text = string.Format("<style><!--\n{0}\n--></style>", Owner.Layout.Style.Replace("</", "<\\/"));
        }
        lnkEdit.Visible = IsOwner && !ctx.EditMode;
        lnkEdit.NavigateUrl = Globals.GetSiteUrls().EditMode(Owner.Account);
        phEdit.Visible = IsOwner && ctx.EditMode;
        if (!phEdit.Visible)
            return;

        lnkView.NavigateUrl = Globals.GetSiteUrls().Default(Owner.Account);
        lnkTweak.NavigateUrl = lnkEdit.NavigateUrl.Replace("owner=1", "owner=2");
        if (Request.QueryString["owner"] == "2" && !(Master is MsnTemplate))
            Spaces.Controls.Modules.LoadModule(phTweak, "twealui");

        Theme theme = Globals.GetThemes().FindSpacesTheme(Owner.Theme);
        List<ThemeRow> rows = Owner.Layout != null && Owner.Layout.Layout != null ? Owner.Layout.Rows : theme.Rows;
        string layout = Owner.Layout != null && Owner.Layout.Layout != null ? Owner.Layout.Layout : theme.Layout;
        rColor.Value = Owner.Layout != null && Owner.Layout.Theme != null ? Owner.Layout.Theme : theme.Style;
        rLayout.Items.Clear();
        foreach (string l in LayoutNames)
        {
            ListItem item = new ListItem(l);
            item.Selected = string.Compare(l, layout, true) == 0;
            rLayout.Items.Add(item);
        }

        // the modules in their columns first, then the ones not on the page
        List<object[]> parts = new List<object[]>();
        List<string> shown = new List<string>();
        List<Module> all = Spaces.Controls.Modules.GetAllModules(Owner);
        for (int r = 0; r < rows.Count; r++)
            foreach (ThemeCell cell in rows[r].Cells)
            {
                shown.Add(cell.ModuleName.ToLower());
                Module m = all.Find(delegate(Module x) { return x.Name == cell.ModuleName; });
                parts.Add(new object[] { cell.ModuleName, m == null ? cell.ModuleName : m.Title, r + 1 });
            }
        foreach (Module m in all)
            if (!shown.Contains(m.Name.ToLower()))
                parts.Add(new object[] { m.Name, m.Title, 0 });
        rptParts.DataSource = parts;
        rptParts.DataBind();

        if (!IsPostBack)
            BindFavorites();
    }

    private void BindFavorites()
    {
        rptFav.DataSource = Favorites.GetLayouts(Owner.Account);
        rptFav.DataBind();
    }

    protected string ColumnOptions(int col)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        for (int i = 0; i <= 3; i++)
            sb.AppendFormat("<option value=\"{0}\"{1}>{2}</option>", i, i == col ? " selected" : "", i == 0 ? "不显示" : "第" + i + "列");
        return sb.ToString();
    }

    protected void btnAddFav_Click(object sender, EventArgs e)
    {
        if (tbFavName.Text.Trim().Length > 0)
            Favorites.AddLayoutToFav(tbFavName.Text.Trim(), Owner);
        tbFavName.Text = string.Empty;
        BindFavorites();
    }

    protected void rptFav_ItemCommand(object source, RepeaterCommandEventArgs e)
    {
        int id = int.Parse((string)e.CommandArgument);
        FavLayout fav = Favorites.GetLayouts(Owner.Account).Find(delegate(FavLayout f) { return f.ID == id; });
        if (fav == null)
            return;
        if (e.CommandName == "apply")
        {
            Favorites.FavToUserConfig(fav, Owner);
            Response.Redirect(Globals.GetSiteUrls().EditMode(Owner.Account));
        }
        else if (e.CommandName == "delete")
        {
            Favorites.DelFavLayout(id);
            BindFavorites();
        }
    }
</script>
<asp:Content ContentPlaceHolderID="Main" runat="server">
<asp:Literal ID="ltlStyle" runat="server" />
<img src="<%= Globals.ApplicationPath %>/webcount.aspx?Account=<%= HttpUtility.UrlEncode(Owner.Account) %>&amp;Page=<%= HttpUtility.UrlEncode(Request.RawUrl) %>&amp;ref=<%= HttpUtility.UrlEncode(Request.UrlReferrer == null ? "" : Request.UrlReferrer.ToString()) %>" width="1" height="1" alt="" />
<asp:HyperLink ID="lnkEdit" runat="server" Text="修改布局" CssClass="manage" />
<asp:PlaceHolder ID="phEdit" runat="server">
<div class="manage" id="layoutEditor">
    <b>布局编辑</b> <asp:HyperLink ID="lnkView" runat="server" Text="查看空间" /> | <asp:HyperLink ID="lnkTweak" runat="server" Text="自定义样式" />
    <div>版式 <asp:DropDownList ID="rLayout" runat="server" /><input type="hidden" id="rColor" runat="server" /></div>
    <table>
    <asp:Repeater ID="rptParts" runat="server">
        <ItemTemplate><tr><td><%# HttpUtility.HtmlEncode((string)((object[])Container.DataItem)[1]) %></td>
            <td><select class="partcol" data-part="<%# HttpUtility.HtmlAttributeEncode((string)((object[])Container.DataItem)[0]) %>"><%# ColumnOptions((int)((object[])Container.DataItem)[2]) %></select></td></tr></ItemTemplate>
    </asp:Repeater>
    </table>
    <button type="button" onclick="saveLayout()">保存布局</button>
    <div>收藏当前布局：<asp:TextBox ID="tbFavName" runat="server" /> <asp:Button ID="btnAddFav" runat="server" Text="收藏" OnClick="btnAddFav_Click" /></div>
    <ul>
    <asp:Repeater ID="rptFav" runat="server" OnItemCommand="rptFav_ItemCommand">
        <ItemTemplate><li><%# HttpUtility.HtmlEncode((string)Eval("Name")) %> (<%# Eval("Theme") %>, <%# Eval("FavDated", "{0:yyyy-MM-dd HH:mm}") %>)
            <asp:LinkButton ID="lbtnApply" runat="server" CommandName="apply" CommandArgument='<%# Eval("ID") %>' Text="应用" />
            <asp:LinkButton ID="lbtnDelete" runat="server" CommandName="delete" CommandArgument='<%# Eval("ID") %>' Text="删除" /></li></ItemTemplate>
    </asp:Repeater>
    </ul>
</div>
<asp:PlaceHolder ID="phTweak" runat="server" />
<script type="text/javascript">
// builds the layout document that dllayoutsettings.aspx reads: <L><Rs><R><Ps><P T="module"/></Ps></R>...</Rs></L>
function saveLayout() {
    var layout = document.getElementById('<%= rLayout.ClientID %>').value;
    var n = { onecol: 1, symmetrictwocol: 2, classictwocol: 2, backwardstwocol: 2, classicthreecol: 3, rightheavythreecol: 3 }[layout];
    var cols = [], sels = document.querySelectorAll('#layoutEditor select.partcol');
    for (var i = 0; i < n; i++) cols.push('');
    for (var j = 0; j < sels.length; j++) {
        var c = parseInt(sels[j].value, 10);
        if (c > 0) cols[Math.min(c, n) - 1] += '<P T="' + sels[j].getAttribute('data-part').replace(/&/g, '&amp;').replace(/"/g, '&quot;').replace(/</g, '&lt;') + '"/>';
    }
    var f = document.createElement('form');
    f.method = 'post'; f.action = '<%= Globals.ApplicationPath %>/dllayoutsettings.aspx';
    var v = { homePageLayout: '<L><Rs><R><Ps>' + cols.join('</Ps></R><R><Ps>') + '</Ps></R></Rs></L>', rLayout: layout, rColor: document.getElementById('<%= rColor.ClientID %>').value };
    for (var k in v) { var h = document.createElement('input'); h.type = 'hidden'; h.name = k; h.value = v[k]; f.appendChild(h); }
    document.body.appendChild(f); f.submit();
}
</script>
</asp:PlaceHolder>
</asp:Content>
