<%@ Control Language="C#" %>
<%-- Extraction key of a file (FileKey): downloads and days it lasts, then the key and the Download.aspx?key= address. --%>
<div class="disk-form">
    <p>文件：<asp:Literal ID="FileName" runat="server" /></p>
    <p><asp:Literal ID="Message" runat="server" /></p>
    <table id="tabOpt" runat="server"><tr><td>
        可下载 <asp:DropDownList ID="DownCount" runat="server" EnableViewState="false" />
        有效 <asp:DropDownList ID="SaveDay" runat="server" EnableViewState="false" />
        <asp:Button ID="btnFileKey" runat="server" Text="生成提取码" />
    </td></tr></table>
    <table id="tabAddress" runat="server"><tr><td>地址 <asp:TextBox ID="txtAddress" runat="server" Columns="60" ReadOnly="true" /></td></tr></table>
</div>
