<%@ Control Language="C#" %>
<%-- Module clubplay (ClubPlayPart): the club's activities. --%>
<Spaces:ClubPlays runat="server" />
