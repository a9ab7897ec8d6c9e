<%@ Control Language="C#" %>
<%-- Upload button (UpFile). --%>
<asp:Button ID="btnUpload" runat="server" Text="上传" />
