<%@ Page Language="C#" Inherits="SEOClass.admin_seo_Login" %>
<html>
<head><title>登录 91Biz</title></head>
<body>
<p>请先<a href="../login.aspx">登录网站管理</a>，再登录 91Biz。</p>
</body>
</html>
