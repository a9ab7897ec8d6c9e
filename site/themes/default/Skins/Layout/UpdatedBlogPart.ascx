<%@ Control Language="C#" %>
<div class="box"><h3>最近更新的空间</h3><div class="body">
    <asp:DataList ID="dlstUpdatedBlog" runat="server" RepeatLayout="Flow">
        <ItemTemplate><asp:HyperLink ID="LnkUpdatedBlog" runat="server" /></ItemTemplate>
    </asp:DataList>
</div></div>
