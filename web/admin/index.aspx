<%@ Page Language="C#" %>
<% SiteBuilder.Web.SiteAdmin.Security.CheckLogin(); %>
<html>
<head><title>网站管理</title></head>
<body>
<p>欢迎，<%= Server.HtmlEncode(Session["SiteRealName"] + "") %>（<%= Server.HtmlEncode(Session["SiteUserName"] + "") %>）</p>
<ul>
  <li><a href="/">网站首页</a></li>
  <li><a href="site/export.aspx">导出网站</a></li>
  <li><a href="seo/CorpBase.aspx">网站推广 -&gt; 公司基本资料</a></li>
  <li><a href="seo/offer.aspx">发布供应信息</a> | <a href="seo/offerList.aspx">供应信息</a></li>
  <li><a href="seo/Login.aspx">登录 91Biz</a></li>
  <li><a href="login.aspx?Action=Logout">退出</a></li>
</ul>
</body>
</html>
