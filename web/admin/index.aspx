<%@ Page Language="C#" %>
<% SiteBuilder.Web.SiteAdmin.Security.CheckLogin(); %>
<html>
<head><title>网站管理</title></head>
<body>
<p>欢迎，<%= Server.HtmlEncode(Session["SiteRealName"] + "") %>（<%= Server.HtmlEncode(Session["SiteUserName"] + "") %>）</p>
<ul>
  <li><a href="/">网站首页</a></li>
  <li><a href="site/export.aspx">导出网站</a></li>
  <li><a href="login.aspx?Action=Logout">退出</a></li>
</ul>
</body>
</html>
