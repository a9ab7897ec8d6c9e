<%@ Control Language="C#" %>
<div class="box"><h3>新开通的空间</h3><div class="body">
    <asp:DataList ID="dlstNewBlog" runat="server" RepeatLayout="Flow">
        <ItemTemplate><asp:HyperLink ID="LnkNewBlog" runat="server" /></ItemTemplate>
    </asp:DataList>
</div></div>
