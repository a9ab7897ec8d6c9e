<%@ Control Language="C#" %>
<%-- Media player (MP3Play): FileName and Embed get the file's address. --%>
<div class="player"><h3><asp:Literal ID="MusicName" runat="server" /></h3>
<object type="application/x-mplayer2" width="320" height="64"><param id="FileName" runat="server" name="FileName" />
<embed id="Embed" runat="server" type="application/x-mplayer2" autostart="true" width="320" height="64" /></object></div>
