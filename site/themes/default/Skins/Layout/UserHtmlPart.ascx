<%@ Control Language="C#" %>
<div class="box htmlpart"><h3><asp:Literal ID="modTitle" runat="server" /><span style="display:none"><asp:Literal ID="modID" runat="server" /></span></h3><div class="body">
    <asp:Literal ID="HtmlCode" runat="server" />
</div></div>
