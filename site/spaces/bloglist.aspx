<%@ Page Language="C#" Inherits="Spaces.Controls.BlogPage" %>
<%-- Blog list (BlogHome, BlogPage, BlogCategory[Page], TagPage[2]; ?by=reply|view, ?order=asc, ?key=): UserBlog, and the BlogCalendar plug-in (plugs/BlogCalendar.dll, ?d=yyyy-m). --%>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <Spaces:PlugHolder ID="Calendar" runat="server" PlugID="blogcalendar" />
    <Spaces:UserBlog ID="UserBlog" runat="server" />
</asp:Content>
