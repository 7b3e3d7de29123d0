/*
 * Keeps a shopping cart as a DataTable in the ASP.NET session under the key "ShopCart", with one
 * row per product ID. Every public method starts from GetCartProduct, which returns the session
 * table or a fresh empty one from CreateTable. The methods that change the cart write the table
 * back to the session, so a change is kept only once that write happens. CalMoney totals quantity
 * times price, and GetXml and GetCartProductFromXml turn the cart into XML and back using the
 * column layout CreateTable defines.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using Velleto.Common;


namespace SiteBuilder.Web
{
    //购物车操作
    public class ShopCart
    {

        /// <summary>
        /// Each accessor reads HttpContext.Current on every use, so these work only while a request
        /// is being handled.
        /// </summary>
        static HttpRequest request { get { return HttpContext.Current.Request; } }
        static HttpResponse response { get { return HttpContext.Current.Response; } }
        static HttpServerUtility server { get { return HttpContext.Current.Server; } }
        static HttpSessionState session { get { return HttpContext.Current.Session; } }


        #region 构造函数
        public ShopCart()
        {
        }
        #endregion

        #region 获取购物车中商品
        public static DataTable GetCartProduct()
        {
            DataTable dt = null;
            if (session["ShopCart"] != null)
            {
                dt = (DataTable)session["ShopCart"];
            }
            else
            {
                // The fresh table is not stored here; callers that change the cart save it to the
                // session themselves.
                dt = CreateTable();
            }
            return dt;
        }
        #endregion

        #region 添加商品入购物车
        public static void SetProduct(int ProductID, String ProductName, int ProductNum, decimal ProductPrice)
        {

            DataTable dt = GetCartProduct();
            // Despite its name, exists stays true only when no row has this ProductID, and that is
            // the case where a new row is added.
            bool exists = true;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (dt.Rows[i]["ProductID"].ToString() == ProductID.ToString())
                {
                    // An existing line keeps its name and price, and its quantity is replaced, not
                    // added to: calling with 3 for a product that has 2 leaves 3.
                    dt.Rows[i]["ProductNum"] = ProductNum;
                    exists = false;
                    break;
                }
            }
            if (exists)
            {
                DataRow dr = dt.NewRow();
                dr["ProductID"] = ProductID;
                dr["ProductName"] = ProductName;
                dr["ProductNum"] = ProductNum;
                dr["ProductPrice"] = ProductPrice;
                dt.Rows.Add(dr);
            }
            session["ShopCart"] = dt;
        }
        #endregion

        #region 移除商品
        public static void RemoveProduct(int ProductID)
        {
            DataTable dt = GetCartProduct();

            foreach (DataRow dr in dt.Rows)
            {
                if (dr["ProductID"].ToString() == ProductID.ToString())
                {

                    // The break is needed because removing a row while foreach walks the same Rows
                    // collection would make the next step of the loop throw.
                    dt.Rows.Remove(dr);
                    break;
                }
            }

            session["ShopCart"] = dt;
        }
        #endregion

        #region 计算总价
        public static decimal CalMoney()
        {
            DataTable dt = GetCartProduct();

            decimal money = 0;

            for (int i = 0; i < dt.Rows.Count; i++)
            {

                // Example: 2 at 9.50 plus 1 at 3.00 gives 19.00 + 3.00 = 22.00; an empty cart
                // returns 0.
                money += Convert.ToInt32(dt.Rows[i]["ProductNum"]) * Convert.ToDecimal(dt.Rows[i]["ProductPrice"]);
            }
            return money;
        }
        #endregion 

        #region 清空购物车
        public static void Clear()
        {
            session.Remove("ShopCart");
        }
        #endregion

        #region 将购物车中商品转换为XML
        public static String GetXml()
        {
            DataTable dt = GetCartProduct();

            DataSet ds = new DataSet();
            // A DataTable can belong to only one DataSet, so a copy is added; adding the session
            // table itself would tie it to this DataSet and make the next call throw.
            ds.Tables.Add(dt.Copy());

            return ds.GetXml();

        }
        #endregion

        #region 将xml中转换为数据表

        public static DataTable GetCartProductFromXml(string xml)
        {

            StringReader stream = new StringReader(xml);
            DataSet ds = new DataSet();
            System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
            // DTDs are ignored and no resolver is set, so the reader fetches no external resources
            // while parsing.
            settings.DtdProcessing = System.Xml.DtdProcessing.Ignore;
            settings.XmlResolver = null;
            using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(stream, settings))
            {
                ds.ReadXml(reader);
            }
            stream.Close();
            DataTable temp = CreateTable();

            // Only the first table is read. Each row is converted into a fresh table with
            // CreateTable's types, and a repeated ProductID throws on Rows.Add because of the
            // primary key.
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                DataRow dr = temp.NewRow();
                dr["ProductID"] = Convert.ToInt32(ds.Tables[0].Rows[i]["ProductID"]);
                dr["ProductName"] = ds.Tables[0].Rows[i]["ProductName"];
                dr["ProductNum"] = Convert.ToInt32(ds.Tables[0].Rows[i]["ProductNum"]);
                dr["ProductPrice"] = Convert.ToDecimal(ds.Tables[0].Rows[i]["ProductPrice"]);
                temp.Rows.Add(dr);
            }
            return temp;
        }
        #endregion 

        #region 创建空的购物车表
        private static DataTable CreateTable()
        {
            DataTable dt = new DataTable();
            // The table name becomes the element name of each row in GetXml's output, which
            // GetCartProductFromXml reads back.
            dt.TableName = "OrderGoods";
            dt.Columns.Add(new DataColumn("ProductID", typeof(Int32)));
            dt.Columns.Add(new DataColumn("ProductName", typeof(String)));
            dt.Columns.Add(new DataColumn("ProductNum", typeof(Int32)));
            dt.Columns.Add(new DataColumn("ProductPrice", typeof(decimal)));


            // The primary key keeps one row per product.
            dt.PrimaryKey = new DataColumn[] { dt.Columns["ProductID"] };
            return dt;
        }
        #endregion
    }
}
