<%@ Page Language="C#" %>
<% SiteBuilder.Web.SiteAdmin.Security.CheckLogin(); %>
<html>
<head><title>供应信息</title></head>
<body>
<%= new SEOClass.Biz91().Delete() %>
<p><a href="offer.aspx">发布供应信息</a></p>
<form method="post" action="offerList.aspx">
  <p>删除供应信息：编号 <input type="text" name="oid" /> 会员 <input type="text" name="mid" /> <input type="submit" value="删除" /></p>
</form>
</body>
</html>
