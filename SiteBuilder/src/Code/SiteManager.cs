/*
 * Deletes every row of one site from each table named in SiteTables. It sends one delete per table
 * over a single connection, and the finally block closes that connection even when a statement
 * fails.
 */
using System.Data;
using Velleto.Db;

namespace SiteBuilder.Core
{
    /// <summary>
    /// 网站管理
    /// </summary>
    public class SiteManager
    {
        /// <summary>
        /// 网站数据所在的表
        /// </summary>
        public const string SiteTables = "tbl_SiteAdmin,tbl_SinglePage,tbl_SinglePage_cn,tbl_SinglePage_en,tbl_Modules,tbl_Links"
            + ",tbl_DownClass,tbl_DownClass_cn,tbl_DownClass_en,tbl_Down,tbl_Down_cn,tbl_Down_en,tbl_Cert,tbl_Cert_cn,tbl_Cert_en"
            + ",tbl_Product,tbl_Product_cn,tbl_Product_en,tbl_Counter,tbl_Site_cn,tbl_Site_en,tbl_Site";

        /// <summary>
        /// 删除网站的全部数据行（按各表的 SiteID 或 SiteID_1 字段）
        /// </summary>
        public static void DeleteSite(int SiteID)
        {
            DbLib db = SiteBuilder.Web.Common.GetDbLib();
            try
            {
                foreach (string table in SiteTables.Split(','))
                {
                    // The query fetches no rows, only the schema, to learn whether the table names
                    // the site by SiteID or, like the language tables such as tbl_Site_cn, by
                    // SiteID_1. A table with neither column makes its delete throw, which stops
                    // the loop and leaves the tables before it already emptied.
                    DataTable dt = db.GetData("select * from " + table + " where 1 = 0");
                    string column = dt.Columns.Contains("SiteID") ? "SiteID" : "SiteID_1";
                    db.ExecuteNonQuery("delete from " + table + " where " + column + " = " + SiteID);
                }
            }
            finally
            {
                db.Close();
            }
        }
    }
}
