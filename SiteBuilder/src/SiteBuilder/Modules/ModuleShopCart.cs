/*
 * Renders a shopping-cart summary link. It counts the cart's product rows and takes the cart's
 * computed total, formats them into a localized sentence, and exposes the result as OrderText to
 * the caller's template.
 */
namespace SiteBuilder.Modules
{
    using Velleto.Db;
    using SiteBuilder;
    using SiteBuilder.Web;
    using System;
    using System.Data;

    public class ModuleShopCart : ModuleAbstract
    {
        public ModuleShopCart()
        {
        }

        public ModuleShopCart(DbLib db, int ModleID)
        {
            this.Load(db, ModleID);
        }

        public ModuleShopCart(DataRow modleInfo)
        {
            this.Init(modleInfo);
        }

        public override string Render(string tpldata, SiteDataAdapter dataAdapter)
        {
            var parserContext = this.SetPublicTplVars(dataAdapter);
            parserContext.AddType("Common", typeof(Common));
            // {0} and {1} stay as placeholders for the string.Format call below. With 3 product
            // rows and a total of 150, the link shows <b>3</b> and <b>150</b>.
            var orderText = "<a href='ProductOrder.aspx' target='_blank'>" + Common.lg("cartin") + "<b>{0}</b> " + Common.lg("product") + "，" + Common.lg("ordermount") + "<b>{1}</b> " + Common.lg("yuan") + "</a>";
            orderText = string.Format(orderText, ShopCart.GetCartProduct().Rows.Count, ShopCart.CalMoney());
            parserContext.Set<string>("OrderText", orderText);
            return this.RenderAct(parserContext, tpldata);
        }
    }
}
