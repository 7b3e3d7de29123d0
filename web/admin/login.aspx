<%@ Page Language="C#" Inherits="SiteBuilder.Aspx.admin_login" %>
<html>
<head><title>网站管理登录</title></head>
<body>
<form method="post" action="login.aspx">
  <p>用户名 <input type="text" name="UserName" /></p>
  <p>密码 <input type="password" name="Password" /></p>
  <p><input type="submit" value="登录" /></p>
  <asp:Label id="lMessage" runat="server" />
</form>
</body>
</html>
