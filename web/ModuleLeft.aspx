<%@ Page Language="C#" %>
<%-- The module menu of a category, as SystemModule.LoadModule makes it. --%>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>模块</title></head>
<body>
<ul id="modules"><%= new SysCore.Control.SystemModule().LoadModule(Request.QueryString["category"] ?? "") %></ul>
<p><a href="Default.aspx">登录</a></p>
</body>
</html>
