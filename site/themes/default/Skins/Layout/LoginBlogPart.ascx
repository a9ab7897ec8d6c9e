<%@ Control Language="C#" %>
<div class="box"><h3>刚刚登录的空间</h3><div class="body">
    <asp:DataList ID="dlstNewLoginBlog" runat="server" RepeatLayout="Flow">
        <ItemTemplate><asp:HyperLink ID="LnkNewBlog" runat="server" /></ItemTemplate>
    </asp:DataList>
</div></div>
