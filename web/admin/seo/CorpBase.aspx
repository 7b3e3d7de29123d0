<%@ Page Language="C#" %>
<% SiteBuilder.Web.SiteAdmin.Security.CheckLogin(); %>
<html>
<head><title>网站推广 - 公司基本资料</title></head>
<body>
<% if (Request.HttpMethod == "POST") Response.Write(new SEOClass.Biz91().Register()); %>
<form method="post" action="CorpBase.aspx">
  <p>公司名称 <input type="text" name="tbCompany" /> 经营模式 <select name="slMetier"><option value="1">生产型</option><option value="2">贸易型</option><option value="3">服务型</option></select></p>
  <p>联系人 <input type="text" name="tbContact" /> 邮箱 <input type="text" name="SmtpMail" /></p>
  <p>电话 <input type="text" name="tbTel" /> 传真 <input type="text" name="tbFax" /> 邮编 <input type="text" name="tbPostCode" /></p>
  <p>地址 <input type="text" name="tbAddress" /> 关键字 <input type="text" name="tbKeyword" /></p>
  <p>公司简介 <textarea name="About"></textarea></p>
  <p><input type="submit" value="提交" /></p>
</form>
</body>
</html>
