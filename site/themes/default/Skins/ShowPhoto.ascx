<%@ Control Language="C#" %>
<%-- ShowPhoto: the photo ?PhotoID= with its title, author, date and description. --%>
<div class="box"><h3><asp:Literal ID="Title" runat="server" /></h3><div class="body">
    <p><asp:Image ID="imgShow" runat="server" /></p>
    <p><asp:Literal ID="Author" runat="server" /> <asp:Literal ID="DateAdded" runat="server" /></p>
    <p><asp:Literal ID="Description" runat="server" /></p>
</div></div>
