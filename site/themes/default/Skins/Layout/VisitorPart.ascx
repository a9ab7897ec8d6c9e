<%@ Control Language="C#" %>
<%@ Import Namespace="Spaces" %>
<div class="box"><h3>最近访客</h3><div class="body"><ul>
    <asp:Repeater ID="rptVisitorList" runat="server">
        <ItemTemplate><li><a href="<%# Globals.GetSiteUrls().Default((string)Eval("Account")) %>"><%# HttpUtility.HtmlEncode((string)Eval("NickName")) %></a> <%# Formatter.FormatDateTime(Convert.ToDateTime(Eval("VisitorDate"))) %></li></ItemTemplate>
    </asp:Repeater>
</ul></div></div>
