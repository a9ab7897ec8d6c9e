<%@ Control Language="C#" %>
<%-- Flash file (FlashPlayer): FlashUrl is the file's download address. --%>
<embed src="<asp:Literal ID="FlashUrl" runat="server" />" type="application/x-shockwave-flash" width="550" height="400" />
