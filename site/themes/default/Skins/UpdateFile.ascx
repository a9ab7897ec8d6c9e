<%@ Control Language="C#" %>
<%-- File settings (UpdateFile): name, price, description, tags. --%>
<div class="disk-form">
    <p>名称 <asp:TextBox ID="txtFileName" runat="server" /></p>
    <p><asp:DropDownList ID="dropFileVisit" runat="server"><asp:ListItem Value="0">免费</asp:ListItem><asp:ListItem Value="1">收费</asp:ListItem></asp:DropDownList>
        <asp:TextBox ID="txtFilePrice" runat="server" Columns="4" />
        <asp:DropDownList ID="dropFilePriceType" runat="server"><asp:ListItem Value="1">×1</asp:ListItem><asp:ListItem Value="2">×10</asp:ListItem><asp:ListItem Value="3">×1000</asp:ListItem></asp:DropDownList> 银豆</p>
    <p>描述 <asp:TextBox ID="txtFileDesc" runat="server" /></p>
    <p>标签 <asp:TextBox ID="txtTags" runat="server" /></p>
    <asp:Button ID="btnFile" runat="server" Text="保存" />
</div>
