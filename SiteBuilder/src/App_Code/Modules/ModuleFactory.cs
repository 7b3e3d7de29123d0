/*
 * Builds module objects from rows of tbl_Modules and decides where and on which pages each one
 * appears. CreateInstance(int) reads one row and hands it to CreateInstance(DataRow), which uses
 * reflection to find a SiteBuilder type and calls that type's DataRow constructor. The static
 * modelRegex table is filled once and shared by two methods: GetModuleShowUrl turns a page URL
 * into a stored ShowUrl value, and CanShow tests the current request against that stored value.
 * Both sides clean URLs through the same steps, so a stored value and a live request can match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Data;
using Velleto.Db;
using Velleto.Common;
using static SiteBuilder.Core.Constants;
namespace SiteBuilder.Modules
{
    /// <summary>
    /// 动态模型工厂，用来创建和管理模型
    /// </summary>
    public class ModuleFactory
    {
        /// <summary>
        /// Maps each page-category key, which is also the stored ShowUrl form for category display,
        /// to a pattern tested against the start of a cleaned page name; enumeration order decides
        /// which key GetModuleShowUrl returns when several match.
        /// </summary>
        static Dictionary<string, Regex> modelRegex;
        static ModuleFactory()
        {
            modelRegex = new Dictionary<string, Regex>();
            modelRegex.Add("ALL_Product", new Regex("^(product)", RegexOptions.IgnoreCase));
            modelRegex.Add("ALL_News", new Regex("^(news)", RegexOptions.IgnoreCase));
            modelRegex.Add("ALL_Down", new Regex("^(down)", RegexOptions.IgnoreCase));
            modelRegex.Add("ALL_GuestBook", new Regex("^(guestbook)", RegexOptions.IgnoreCase));
            modelRegex.Add("ALL_Link", new Regex("^(link)", RegexOptions.IgnoreCase));
            modelRegex.Add("ALL_User", new Regex("^(user)", RegexOptions.IgnoreCase));
            // A name such as 'link.aspx' matches both ALL_Link and this pattern, because 'link' is
            // also listed here.
            modelRegex.Add("ALL_ComInfo", new Regex("^(singlepage\\.aspx\\?type=|intro|contact|histology|culture|cert|growth|jobs|qualification|certificate|link)", RegexOptions.IgnoreCase));
            modelRegex.Add("ALL_SinglePage", new Regex("^(singlepage\\?id=)", RegexOptions.IgnoreCase));
            modelRegex.Add("ALL_CommonPage", new Regex("^(common\\-|content\\-|commonpage)", RegexOptions.IgnoreCase));
        }
        /// <summary>
        /// 根据ModuleID创建模型对象
        /// </summary>
        /// <param name="ModuleID"></param>
        /// <returns></returns>
        public static ModuleAbstract CreateInstance(int ModuleID)
        {
            string sql = "select * from tbl_Modules where ModuleID = " + ModuleID;
            Velleto.Db.DbLib db = SiteBuilder.Web.Common.GetDbLib();
            DataTable dt;
            try
            {
                // The connection is closed in finally even when the query throws, and the
                // exception still reaches the caller.
                dt = db.GetData(sql);
            }
            finally
            {
                db.Close();
            }
            // Zero or several matching rows give null rather than picking one.
            if (dt.Rows.Count == 1)
            {
                return CreateInstance(dt.Rows[0]);
            }
            return null;
        }
        /// <summary>
        /// 根据模型数据创建模型对象
        /// </summary>
        /// <param name="moduleInfo"></param>
        /// <returns></returns>
        public static ModuleAbstract CreateInstance(DataRow moduleInfo)
        {
            // ModuleType is lower-cased and matched as a suffix of the type name, so 'image'
            // selects ModuleImage; a null value becomes an empty string, which every name ends
            // with, so the first qualifying type found is returned.
            string modle = (moduleInfo["ModuleType"] + "").ToLower();
            Assembly[] assemblys = AppDomain.CurrentDomain.GetAssemblies();
            for (int j = 0; j < assemblys.Length; j++)
            {
                // Every loaded assembly is scanned again on each call, and the first match in
                // assembly and type order wins.
                Type[] types = assemblys[j].GetTypes();
                for (int i = 0; i < types.Length; i++)
                {
                    if (types[i].FullName.StartsWith("SiteBuilder"))
                    {
                        // Only a type whose direct base type's name ends with ModuleAbstract
                        // qualifies, so a class derived from another module class is skipped.
                        if (types[i].BaseType != null
                        && types[i].BaseType.Name.EndsWith("ModuleAbstract")
                        && types[i].Name.ToLower().EndsWith(modle))
                        {
                            // The chosen type needs a public constructor taking a DataRow, as
                            // ModuleImage and ModuleLinkList have.
                            return (ModuleAbstract)Activator.CreateInstance(types[i], moduleInfo);
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// 根据不同固定值匹配模型展示位置
        /// </summary>
        /// <param name="strin"></param>
        /// <returns></returns>
        public static ModuleLocation GetModuleLocation(string strin)
        {
            // Tests are substring checks in a fixed order, so longer names come first: 'mainleft'
            // hits MainLeft before the plain 'left' test, and 'mainbottom' hits MainBottom before
            // 'main'; because 'left' is tested before 'maintop', 'maintopleft' yields Left.
            strin = strin.ToLower();

            if (strin.IndexOf("banner") > -1)
            {
                return ModuleLocation.Banner;
            }
            else if (strin.IndexOf("mainleft") > -1)
            {
                return ModuleLocation.MainLeft;
            }
            else if (strin.IndexOf("mainright") > -1)
            {
                return ModuleLocation.MainRight;
            }
            else if (strin.IndexOf("left") > -1)
            {
                return ModuleLocation.Left;
            }
            else if (strin.IndexOf("right") > -1)
            {
                return ModuleLocation.Right;
            }
            else if (strin.IndexOf("maintop") > -1)
            {
                return ModuleLocation.MainTop;
            }
            else if (strin.IndexOf("mainbottom") > -1)
            {
                return ModuleLocation.MainBottom;
            }
            else if (strin.IndexOf("main") > -1)
            {
                return ModuleLocation.Main;
            }
            else if (strin.IndexOf("bottom") > -1)
            {
                return ModuleLocation.Bottom;
            }
            else
            {
                return ModuleLocation.Unknow;
            }
        }
        /// <summary>
        /// Reduces a URL to its last path segment, query included, lower-cased and without ignored
        /// parameters; e.g. '/News.aspx?id=3&amp;skin=blue#' loses the '#', keeps
        /// 'news.aspx?id=3&amp;skin=blue', then becomes 'news.aspx?id=3&amp;' and finally
        /// 'news.aspx?id=3'.
        /// </summary>
        private static string GetPageName(string url) {
            if (url.EndsWith("#")) {
                url = url.Substring(0, url.Length - 1);
            }
            string page = "";
            if (url.EndsWith("/")) {
                // A URL ending in '/' is treated as that directory's index.aspx.
                page = "index.aspx";
            } else {
                page = (url.IndexOf("/") > -1) ? url.Substring(url.LastIndexOf("/") + 1) : url;
            }
            page = page.ToLower();
            page = RemoveIgnoredParams(page);
            return page;
        }
        private static string RemoveIgnoredParams(string url) {
            // Removes skin, moduledebug, lang and initsiteid parameters and a trailing fragment,
            // each with its following '&', so these parameters do not change which page a module
            // is tied to.
            url = Regex.Replace(url, "(skin=[0-9a-z]+&?)|(#[0-9a-z]*$)|(moduledebug=[0-9a-z]+&?)|(lang=[0-9a-z]+&?)|(initsiteid=[0-9a-z]+&?)", "", RegexOptions.IgnoreCase);
            // Each check trims one leftover '?', '&' or '&amp;' from the end, in that order; e.g.
            // 'page.aspx?lang=en' becomes 'page.aspx?' and then 'page.aspx'.
            if (url.EndsWith("?")) {
                url = url.Substring(0, url.Length - 1);
            }
            if (url.EndsWith("&")) {
                url = url.Substring(0, url.Length - 1);
            }
            if (url.EndsWith("&amp;")) {
                url = url.Substring(0, url.Length - 5);
            }
            return url;
        }
        /// <summary>
        /// 模块加载条件验证方法,验证当前模块是否应该显示到当前页
        /// </summary>
        /// <param name="module"></param>
        public static bool CanShow(ModuleAbstract module)
        {
            
            HttpRequest req = HttpContext.Current.Request;

            // The page name is taken three ways, from the raw URL, the absolute URL and the
            // loadpage request value, and a match on any one of them is enough.
            string uri = GetPageName(req.RawUrl);
            string uri2 = GetPageName(req.Url.AbsoluteUri);
            // With ModuleDebug=1 in the request, the page name from the absolute URL is written
            // into the response.
            if (req["ModuleDebug"] == "1") {
                HttpContext.Current.Response.Write("CanShow() " + HttpUtility.HtmlEncode(uri2) + "<br>");
            } 
            // A missing loadpage value becomes an empty string through the concatenation.
            string uri3 = GetPageName(req["loadpage"] + "");
            if (module.ShowUrl == "ALL")//模块显示到所有页
            {
                return true;
            }
            else if (module.ShowUrl.StartsWith("ALL_"))//模块显示到某类型的页面
            {
                // Only the entry whose key equals ShowUrl can return true; an ALL_ value that is
                // not in the table always gives false.
                foreach (string k in modelRegex.Keys)
                {
                    if (modelRegex[k].IsMatch(uri) && module.ShowUrl == k)
                    {
                        return true;
                    }
                    if (modelRegex[k].IsMatch(uri2) && module.ShowUrl == k)
                    {
                        return true;
                    }
                    if (modelRegex[k].IsMatch(uri3) && module.ShowUrl == k)
                    {
                        return true;
                    }
                }
                return false;
            }
            else//显示到特定页面
            {
                // ShowUrl is compared with the Cryptography.MD5 result of each of the three page
                // names.
                return Cryptography.MD5(uri) == module.ShowUrl
                    || Cryptography.MD5(uri2) == module.ShowUrl
                    || Cryptography.MD5(uri3) == module.ShowUrl;
            }
        }
        /// <summary>
        /// 根据指定显示URL类型生成正确的URL
        /// </summary>
        /// <param name="showtype"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string GetModuleShowUrl(string showtype, string url)
        {
            // Cleans url in the same steps as GetPageName, so returned values line up with what
            // CanShow computes.
            if (url.EndsWith("#"))
            {
                url = url.Substring(0, url.Length - 1);
            }
            string uri = "";
            if (url.EndsWith("/"))
            {
                uri = "index.aspx";
            }
            else
            {
                uri = (url.IndexOf("/") > -1) ? url.Substring(url.LastIndexOf("/") + 1) : url;
            }
            uri = uri.ToLower();
            uri = RemoveIgnoredParams(uri);
            if (showtype == "ALL")
            {
                return "ALL";
            }
            else if (showtype == "ALLType")
            {
                // For 'ALLType', the first matching category key is returned; e.g.
                // '/Down.aspx?id=2' becomes 'down.aspx?id=2', which matches ^(down) and yields
                // 'ALL_Down'.
                foreach (string k in modelRegex.Keys)
                {
                    if (modelRegex[k].IsMatch(uri))
                    {
                        return k;
                    }
                }
            }
            // When no category matches, or showtype is anything else, the page name is returned
            // without hashing.
            return uri;
        }
        /// <summary>
        /// 分析显示URL类型
        /// </summary>
        /// <param name="strin"></param>
        /// <returns></returns>
        public static string AnalyseModuleShowUrl(string strin)
        {
            // Maps a stored ShowUrl back to the showtype names that GetModuleShowUrl accepts; any
            // value other than 'ALL' or an 'ALL_' key, including a hash, is reported as 'Cur'.
            if (strin == "ALL")
            {
                return "ALL";
            }
            else if (strin.StartsWith("ALL_"))
            {
                return "ALLType";
            }
            else
            {
                return "Cur";
            }
        }
    }
}
