<%@ Control Language="C#" %>
<%-- Password of a protected folder (GoDirectory). --%>
<div class="disk-form">此文件夹需要密码：<asp:TextBox ID="Password" runat="server" TextMode="Password" /> <asp:Button ID="btnGO" runat="server" Text="进入" /></div>
