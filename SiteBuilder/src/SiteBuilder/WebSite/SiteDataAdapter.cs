/*
 * Supplies the HTML fragments and row lists that page and module templates ask for, all limited to
 * the current site. The constructor fetches the site row once through Common.GetSiteInfo and keeps
 * the caller's open DbLib, which this class uses but never closes. Queries filter by the site's
 * SiteID, and the bilingual tables are joined to the current language table. GetModulesHtml passes
 * the adapter itself to each module's Render, so module templates can call back into the same
 * methods.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using SiteBuilder.Modules;
using Velleto.Db;

namespace SiteBuilder.Web
{
    /// <summary>
    /// 页面与模块模板的数据来源
    /// </summary>
    public class SiteDataAdapter
    {
        /// <summary>
        /// A borrowed connection: its owner must keep it open while the adapter is in use and close
        /// it afterwards.
        /// </summary>
        private DbLib _DbFactory;
        private DataReaderEx _WebSiteInfo;

        public SiteDataAdapter(DbLib db)
        {
            _DbFactory = db;
            _WebSiteInfo = Common.GetSiteInfo();
        }

        public DbLib DbFactory
        {
            get { return _DbFactory; }
        }

        public DataReaderEx WebSiteInfo
        {
            get { return _WebSiteInfo; }
        }

        private string SiteFile(string file)
        {
            // Uploaded files sit under /comdata/<SiteID>/; for example, SiteID 7 and logo.gif give
            // /comdata/7/logo.gif.
            return "/comdata/" + _WebSiteInfo.GetInt("SiteID") + "/" + file;
        }

        /// <summary>
        /// 网站标志
        /// </summary>
        public string GetLogoHtml()
        {
            string logo = _WebSiteInfo.GetString("Logo");
            // An empty Logo column yields no markup at all, not an empty img tag.
            if (logo == "")
                return "";
            return "<img src='" + SiteFile(logo) + "' border='0' alt='" + _WebSiteInfo.GetString("SiteName") + "'/>";
        }

        /// <summary>
        /// 网站横幅图片，height 小于 1 时按图片原高
        /// </summary>
        public string GetBannerHtml(int height)
        {
            string banner = _WebSiteInfo.GetString("Banner");
            // An empty value gives empty markup. So does a Flash banner, matched on .swf in any
            // letter case, because an img tag cannot show it.
            if (banner == "" || banner.ToLower().EndsWith(".swf"))
                return "";
            // With a height of 0 or less, no height attribute is written, so the image shows at
            // its own height.
            return "<img src='" + SiteFile(banner) + "' border='0'" + (height > 0 ? " height='" + height + "'" : "") + "/>";
        }

        /// <summary>
        /// 下载分类 ParentID 之下的全部分类（按树的顺序，Depth 为层次，从 0 起）
        /// </summary>
        public List<DataRow> GetDownloadCls(int ParentID)
        {
            DataTable dt = _DbFactory.GetData("select * from tbl_DownClass" + Common.GetLeftByLang("tbl_DownClass", "ClassID", "ClassID_1")
                + " where SiteID = " + _WebSiteInfo.GetInt("SiteID"));
            // Depth is an extra in-memory column that AddSubClass fills; it is not written back to
            // the database.
            dt.Columns.Add("Depth", typeof(int));
            List<DataRow> list = new List<DataRow>();
            // Only the descendants of ParentID are listed, not ParentID itself.
            AddSubClass(dt, ParentID, 0, list);
            return list;
        }

        /// <summary>
        /// Walks the tree depth-first, adding each class before its children, with siblings sorted
        /// by ShowOrder and then ClassID. For example, top-level A with child A1, followed by
        /// top-level B, gives A at depth 0, A1 at 1 and B at 0.
        /// </summary>
        private void AddSubClass(DataTable dt, int ParentID, int depth, List<DataRow> list)
        {
            foreach (DataRow dr in dt.Select("ParentID = " + ParentID, "ShowOrder, ClassID"))
            {
                dr["Depth"] = depth;
                list.Add(dr);
                AddSubClass(dt, Convert.ToInt32(dr["ClassID"]), depth + 1, list);
            }
        }

        /// <summary>
        /// 分类 ClassID 及其子分类的查询条件
        /// </summary>
        public string GetClassSql(List<DataRow> SubClass, int ClassID)
        {
            // ClassID itself comes first, then each row's ClassID: 3 with sub-classes 5 and 8
            // gives "ClassID in (3,5,8)". An empty list still gives "ClassID in (3)".
            StringBuilder ids = new StringBuilder(ClassID.ToString());
            foreach (DataRow dr in SubClass)
            {
                ids.Append(",").Append(dr["ClassID"]);
            }
            return "ClassID in (" + ids + ")";
        }

        /// <summary>
        /// 友情链接：LinkType 小于 0 时为全部类型，ShowNum 为 0 时不限条数
        /// </summary>
        public List<DataRow> GetFriendLink(int LinkType, int FirstResult, int ShowNum, string Where)
        {
            string sql = "select * from tbl_Links where SiteID = " + _WebSiteInfo.GetInt("SiteID");
            // Where is appended as raw SQL text, so it must already be a complete condition.
            if (LinkType >= 0)
                sql += " and LinkType = " + LinkType;
            if (!string.IsNullOrEmpty(Where))
                sql += " and " + Where;
            // Any ShowNum of 0 or less, not only 0, becomes -1; links are ordered by ShowOrder and
            // then LinkID.
            DataTable dt = _DbFactory.GetData(sql + " order by ShowOrder, LinkID", FirstResult, ShowNum > 0 ? ShowNum : -1);
            return new List<DataRow>(dt.Select());
        }

        /// <summary>
        /// 某位置上可在当前页显示的已发布模块，按各自类型的模板 skin/模板/modules/类型.html 渲染
        /// </summary>
        public string GetModulesHtml(string Location, int MaxNum)
        {
            // Location has its single quotes replaced through ReplaceSingleQuotes before being put
            // in the string literal, and only rows with Publish = 1 are read.
            DataTable dt = _DbFactory.GetData("select * from tbl_Modules where SiteID = " + _WebSiteInfo.GetInt("SiteID")
                + " and Location = '" + _DbFactory.ReplaceSingleQuotes(Location) + "' and Publish = 1 order by ShowOrder, ModuleID");
            StringBuilder html = new StringBuilder();
            int count = 0;
            foreach (DataRow dr in dt.Rows)
            {
                ModuleAbstract module = ModuleFactory.CreateInstance(dr);
                // Rows the factory cannot turn into a module, and modules that CanShow rejects for
                // this page, are skipped and do not count toward MaxNum.
                if (module == null || !ModuleFactory.CanShow(module))
                    continue;
                // Each module renders with the template named by its own type, and GetTemplate
                // reads that file again for every module.
                html.Append(module.Render(Common.GetTemplate("modules/" + module.ModuleType + ".html"), this));
                // The count is checked after incrementing, so a MaxNum of 0 or less never matches
                // and sets no limit. MaxNum 2 stops after the second module shown.
                if (++count == MaxNum)
                    break;
            }
            return html.ToString();
        }
    }
}
