<%@ Control Language="C#" %>
<%-- Post a topic or reply in a club forum (ClubForumAddPost); ImagesPath gets the editor's image folder. --%>
<asp:Literal ID="clubFourmNav" runat="server" />
<script type="text/javascript">var forumImagesPath = '<asp:Literal ID="ImagesPath" runat="server" />';</script>
<p>标题：<asp:TextBox ID="txtTitle" runat="server" MaxLength="200" Columns="60" /></p>
<p><asp:TextBox ID="PostEditor" runat="server" TextMode="MultiLine" Rows="12" Columns="80" /></p>
<asp:PlaceHolder ID="TagHolder" runat="server"><p>标签：<asp:TextBox ID="txtTags" runat="server" Columns="40" /> 多个标签用逗号分开</p>
<p><asp:CheckBox ID="chkToMyBlog" runat="server" Text="同时发表到我的博客" /></p></asp:PlaceHolder>
<p><asp:Button ID="btn_Post" runat="server" Text="发表" /></p>
