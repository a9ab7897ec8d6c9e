<%@ Control Language="C#" %>
<Spaces:DorsaniaVersion ID="myblogVersion" runat="server" />
