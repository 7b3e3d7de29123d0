/*
 * Drives the shop cart through the order page with one Browser, so every request shares the same
 * cart. The first test adds, changes, removes and clears lines and reads totals from the HTML. The
 * second runs code inside the site that turns the cart into XML and back.
 */
using NUnit.Framework;

namespace Site.Tests
{
    [TestFixture]
    public class ShopCartTest
    {
        [Test]
        public void AddChangeRemoveAndTotalThroughTheOrderPage()
        {
            Browser b = new Browser();
            b.Get("ProductOrder.aspx?Action=Add&ProductID=1&ProductNum=2");
            b.Get("ProductOrder.aspx?Action=Add&ProductID=2");
            // Product 1 at 12.5 times 2 gives 25, so product 2, added without ProductNum, accounts
            // for the other 100 of the 125.0 total.
            StringAssert.Contains("<b class=\"total\">125.0</b>", b.Get("ProductOrder.aspx"));
            b.Post("ProductOrder.aspx", "Action", "Change", "ProductID", "1", "ProductNum", "3");
            string page = b.Get("ProductOrder.aspx?Action=Remove&ProductID=2");
            StringAssert.Contains("<td>钢管</td><td>12.5</td>", page);
            StringAssert.Contains("name=\"ProductNum\" value=\"3\"", page);
            StringAssert.DoesNotContain("钢板", page);
            // After the change to 3 and the removal, only product 1 is left: 3 × 12.5 = 37.5.
            StringAssert.Contains("<b class=\"total\">37.5</b>", page);
            StringAssert.Contains("产品不存在", b.Get("ProductOrder.aspx?Action=Add&ProductID=99"));
            StringAssert.Contains("购物车中有<b>1</b> 件商品，订单金额<b>37.5</b> 元", b.Get("index.aspx"));
            page = b.Get("ProductOrder.aspx?Action=Clear");
            StringAssert.DoesNotContain("class=\"line\"", page);
            StringAssert.Contains("<b class=\"total\">0</b>", page);
        }

        [Test]
        public void CartXmlRoundTrips()
        {
            string answer = new Browser().InSite(@"<%
                SiteBuilder.Web.ShopCart.SetProduct(1, ""钢管"", 2, 12.5m);
                SiteBuilder.Web.ShopCart.SetProduct(3, ""螺丝"", 4, 0.5m);
                string xml = SiteBuilder.Web.ShopCart.GetXml();
                SiteBuilder.Web.ShopCart.Clear();
                Response.Write(SiteBuilder.Web.ShopCart.GetCartProduct().Rows.Count + ""|"");
                foreach (System.Data.DataRow dr in SiteBuilder.Web.ShopCart.GetCartProductFromXml(xml).Rows)
                    Response.Write(dr[""ProductID""] + "","" + dr[""ProductName""] + "","" + dr[""ProductNum""] + "","" + dr[""ProductPrice""] + "";"");
            %>");
            // Clear leaves 0 rows, but the XML taken before it still rebuilds both lines in order.
            Assert.AreEqual("0|1,钢管,2,12.5;3,螺丝,4,0.5;", answer);
        }
    }
}
