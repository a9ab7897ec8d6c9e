<%@ Control Language="C#" %>
<div class="box"><h3><asp:Literal ID="lTitle" runat="server" /></h3><div class="body">
    <p><asp:Literal ID="lSignInDesc" runat="server" /></p>
    <p><asp:Literal ID="lDescr" runat="server" /></p>
    <script type="text/javascript">var signInUrl = '<asp:Literal ID="lSignIn" runat="server" />';</script>
    <button id="btnSigIn" runat="server" type="button" onclick="location.href = signInUrl"></button>
</div></div>
