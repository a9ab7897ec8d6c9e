<%@ Page Language="C#" Inherits="Spaces.Controls.dllayoutsettings" %>
<%-- Saves the owner's layout posted by the space home's layout editor (homePageLayout, rColor, rLayout). --%>
