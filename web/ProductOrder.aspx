<%@ Page Language="C#" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="SiteBuilder.Web" %>
<script runat="server">
    string Message = "";

    // 购物车：Action=Add|Change（ProductID、ProductNum，名称与价格取自产品表）、Remove、Clear
    void Page_Load(object sender, EventArgs e)
    {
        string action = Request["Action"] + "";
        string id = SiteBuilder.Web.Validate.SafeRequest("ProductID", true);
        if (action == "Clear")
        {
            ShopCart.Clear();
        }
        else if (action == "Remove" && id != "")
        {
            ShopCart.RemoveProduct(Convert.ToInt32(id));
        }
        else if ((action == "Add" || action == "Change") && id != "")
        {
            string num = SiteBuilder.Web.Validate.SafeRequest("ProductNum", true);
            Velleto.Db.DbLib db = Common.GetDbLib();
            DataTable dt = db.GetData("select * from tbl_Product" + Common.GetLeftByLang("tbl_Product", "ProductID", "ProductID_1")
                + " where SiteID = " + Common.GetSiteInfo().GetInt("SiteID") + " and ProductID = " + id);
            db.Close();
            if (dt.Rows.Count == 0)
                Message = "产品不存在";
            else
                ShopCart.SetProduct(Convert.ToInt32(id), dt.Rows[0]["ProductName"] + "", num == "" ? 1 : Convert.ToInt32(num), Convert.ToDecimal(dt.Rows[0]["Price"]));
        }
    }
</script>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=gb2312" /><title>购物车</title></head>
<body>
<p class="message"><%= Message %></p>
<table class="cart" border="1" cellpadding="4">
<tr><th>产品</th><th>单价</th><th>数量</th><th>小计</th><th></th></tr>
<% foreach (DataRow dr in ShopCart.GetCartProduct().Rows) { %>
<tr class="line"><td><%= Server.HtmlEncode(dr["ProductName"] + "") %></td><td><%= dr["ProductPrice"] %></td>
  <td><form method="post" action="ProductOrder.aspx"><input type="hidden" name="Action" value="Change" /><input type="hidden" name="ProductID" value="<%= dr["ProductID"] %>" /><input type="text" name="ProductNum" value="<%= dr["ProductNum"] %>" size="3" /><input type="submit" value="修改" /></form></td>
  <td><%= Convert.ToInt32(dr["ProductNum"]) * Convert.ToDecimal(dr["ProductPrice"]) %></td>
  <td><a href="ProductOrder.aspx?Action=Remove&amp;ProductID=<%= dr["ProductID"] %>">删除</a></td></tr>
<% } %>
</table>
<p>合计：<b class="total"><%= ShopCart.CalMoney() %></b> 元 | <a href="ProductOrder.aspx?Action=Clear">清空购物车</a> | <a href="/">继续购物</a></p>
</body>
</html>
