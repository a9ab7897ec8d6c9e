<%@ Control Language="C#" %>
<%-- Media player (MP3Play): FileName and Embed get the file's address. --%>
<div class="player"><h3><asp:Literal ID="MusicName" runat="server" /></h3>
<audio id="Embed" runat="server" controls="controls" autoplay="autoplay"><param id="FileName" runat="server" name="FileName" /></audio></div>
