<%@ Page Language="C#" %>
<%@ Import Namespace="Spaces" %>
<%-- Where ManagePage.Check sends a manager without the right a page asks for (?msg=). --%>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>系统提示信息</title>
    <link rel="stylesheet" type="text/css" href="<%= Globals.ApplicationPath %>/themes/default/style.css" />
</head>
<body>
<div class="page">
    <div class="header"><h1>系统提示信息</h1></div>
    <p><%= HttpUtility.HtmlEncode(Request.QueryString["msg"]) %></p>
    <p><a href="default.aspx">系统管理</a> | <a href="login.aspx">登录</a></p>
</div>
</body>
</html>
