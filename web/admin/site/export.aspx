<%@ Page Language="C#" Inherits="SiteBuilder.Aspx.export" %>
<html>
<head><title>导出网站</title></head>
<body>
<form runat="server">
  <asp:Button id="btnExport" runat="server" Text="导出网站" OnClick="ExportClick" />
  <p><asp:Label id="lbResult" runat="server" /></p>
</form>
</body>
</html>
