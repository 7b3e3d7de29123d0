<%@ Page Language="C#" Inherits="SEOClass.admin_seo_offer" %>
<html>
<head><title>发布供应信息</title></head>
<body>
<%= Message %>
<form method="post" action="offer.aspx">
  <input type="hidden" name="oid" value="<%= offer.Oid > 0 ? offer.Oid.ToString() : "" %>" />
  <p>类型 <select name="mType"><option value="1"<%= offer.OType == 1 ? " selected" : "" %>>供应</option><option value="2"<%= offer.OType == 2 ? " selected" : "" %>>求购</option></select>
     有效天数 <input type="text" name="mTimeOut" value="<%= offer.OTimeOut ?? "30" %>" /></p>
  <p>大类 <input type="text" name="fClass" value="<%= Server.HtmlEncode(offer.ParentId + "") %>" />
     小类 <input type="text" name="sClass" value="<%= Server.HtmlEncode(offer.Cid + "") %>" /></p>
  <p>标题 <input type="text" name="mTitle" value="<%= Server.HtmlEncode(offer.OTitle + "") %>" /></p>
  <p>内容 <textarea name="mContent"><%= Server.HtmlEncode(offer.OContent + "") %></textarea></p>
  <p>发布日期 <%= offer.Oid > 0 ? offer.CDate.ToString("yyyy-MM-dd") : "" %> <input type="submit" value="提交" /></p>
</form>
</body>
</html>
