/*
 * Static helpers shared by the web pages: reading appSettings, opening database connections,
 * finding the current site, choosing the language and its word list, and finding the template
 * folder. GetSiteInfo caches the site row in HttpContext.Items for the rest of the request. Word
 * lists are cached for the whole process in a locked dictionary. GetCurrentLang feeds both lg and
 * GetLeftByLang, which picks the _en or _cn table to join. GetSkin falls back to the row from
 * GetSiteInfo.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using Activa.LazyParser;
using Velleto.Common;
using Velleto.Db;

namespace SiteBuilder.Web
{
    /// <summary>
    /// 网站公共方法：配置、数据库、当前站点、语言、模板
    /// </summary>
    public class Common
    {
        /// <summary>
        /// 未获商业授权的单机网站在页尾显示的版权信息
        /// </summary>
        public const string CopyRight = "<div class='copyright' align='center'>Powered by <a href='http://www.selrevia.net/' target='_blank'>建站王 SiteBuilder</a></div>";

        /// <summary>
        /// 免费版网站在页头显示的提示
        /// </summary>
        public const string Notice = "本网站为免费版网站";

        /// <summary>
        /// Holds one word list per language code, loaded on first use. Lists are never reloaded, so
        /// changes to a lang file take effect only in a new process.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> _Langs = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// 单机网站：没有主机控制面板（导出的网站清空 CtlPanelHost）
        /// </summary>
        public static bool SingleWeb
        {
            get { return string.IsNullOrEmpty(ConfigurationManager.AppSettings["CtlPanelHost"]); }
        }

        /// <summary>
        /// 打开的数据库连接，调用者负责关闭
        /// </summary>
        public static DbLib GetDbLib()
        {
            // Uses the app domain's DataDirectory when it is set, else App_Data under the site
            // root, and puts it in place of the |DataDirectory| token in DbConnString. A missing
            // DbConnString setting throws NullReferenceException.
            string dataDir = AppDomain.CurrentDomain.GetData("DataDirectory") as string
                ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data");
            string conn = ConfigurationManager.AppSettings["DbConnString"].Replace("|DataDirectory|", dataDir);
            DbLib db = new DbLib(conn, ConfigurationManager.AppSettings["DbDriver"]);
            // The connection is returned already open; DeleteSite and GetSiteInfo close it in
            // finally blocks.
            db.Open();
            return db;
        }

        /// <summary>
        /// 当前站点（按请求的 InitSiteID 或域名；单机网站取唯一的站点）
        /// </summary>
        public static DataReaderEx GetSiteInfo()
        {
            HttpContext context = HttpContext.Current;
            // The site is looked up at most once per successful request; later calls return the
            // cached row.
            DataReaderEx site = context.Items["SiteInfo"] as DataReaderEx;
            if (site != null)
                return site;
            // The join follows the current language, so the cached row carries that language's
            // columns for the rest of the request.
            string sql = "select * from tbl_Site" + GetLeftByLang("tbl_Site", "SiteID", "SiteID_1");
            string initSiteID = context.Request["InitSiteID"];
            DbLib db = GetDbLib();
            try
            {
                DataTable dt;
                // A numeric InitSiteID wins over the host name; the regex lets only digits into
                // the SQL.
                if (initSiteID != null && Regex.IsMatch(initSiteID, "^[0-9]+$"))
                {
                    dt = db.GetData(sql + " where SiteID = " + initSiteID);
                }
                else
                {
                    string host = context.Request.Url.Host.Replace("'", "''").ToLower();
                    dt = db.GetData(sql + " where ',' || lower(DomainName) || ',' || lower(DomainName2) || ',' like '%," + host + ",%'");
                    // Only a single-site install falls back to the site with the lowest SiteID
                    // when no domain matches.
                    if (dt.Rows.Count == 0 && SingleWeb)
                        dt = db.GetData(sql + " order by SiteID", 0, 1);
                }
                // Nothing is cached when no site is found, so each later call in the same request
                // queries again.
                if (dt.Rows.Count == 0)
                    throw new Exception("没有找到网站：" + context.Request.Url.Host);
                site = new DataReaderEx(dt.Rows[0]);
            }
            finally
            {
                db.Close();
            }
            context.Items["SiteInfo"] = site;
            return site;
        }

        /// <summary>
        /// 当前语言：cn、en、big5，来自 lang 参数并保存在 Session["Lang"]
        /// </summary>
        public static string GetCurrentLang()
        {
            HttpContext context = HttpContext.Current;
            string lang = context.Request["lang"];
            // A valid lang parameter is stored in the session, so later requests keep that
            // language without the parameter. Any other value is ignored.
            if (lang == "cn" || lang == "en" || lang == "big5")
            {
                if (context.Session != null)
                    context.Session["Lang"] = lang;
                return lang;
            }
            // With no session or no stored choice, the language is cn.
            lang = context.Session == null ? null : context.Session["Lang"] as string;
            return lang ?? "cn";
        }

        /// <summary>
        /// 语言文字，来自 lang/当前语言.txt（key=文字，UTF-8）
        /// </summary>
        public static string lg(string key)
        {
            string lang = GetCurrentLang();
            Dictionary<string, string> words;
            // The lock covers both the lookup and the file load, so each language file is read
            // once even when requests arrive together. Reading a finished list outside the lock
            // works because a list is never changed after it is stored.
            lock (_Langs)
            {
                if (!_Langs.TryGetValue(lang, out words))
                {
                    words = new Dictionary<string, string>();
                    string file = AppDomain.CurrentDomain.BaseDirectory + "lang/" + lang + ".txt";
                    foreach (string line in Util.ReadFile(file, "utf-8").Split('\n'))
                    {
                        // pos > 0 skips lines with no '=' and lines that start with one. The value
                        // keeps any further '=' signs, and Trim drops the '\r' of Windows line
                        // ends, so "home=Start\r" gives key home and value Start. A later
                        // duplicate key overwrites the earlier one.
                        int pos = line.IndexOf('=');
                        if (pos > 0)
                            words[line.Substring(0, pos).Trim()] = line.Substring(pos + 1).Trim();
                    }
                    _Langs[lang] = words;
                }
            }
            string word;
            // An unknown key comes back unchanged, so a missing translation shows the key itself.
            return words.TryGetValue(key, out word) ? word : key;
        }

        /// <summary>
        /// 左连接当前语言的双语表（tbl_X_cn 或 tbl_X_en），以空格开头
        /// </summary>
        public static string GetLeftByLang(string table, string id, string id_1)
        {
            // Only en maps to _en; cn and big5 both use the _cn table. For example,
            // GetLeftByLang("tbl_Site", "SiteID", "SiteID_1") in English gives " left join
            // tbl_Site_en on tbl_Site.SiteID = tbl_Site_en.SiteID_1 ".
            string langTable = table + (GetCurrentLang() == "en" ? "_en" : "_cn");
            return " left join " + langTable + " on " + table + "." + id + " = " + langTable + "." + id_1 + " ";
        }

        /// <summary>
        /// 当前模板：skin 参数，否则站点的模板
        /// </summary>
        public static string GetSkin()
        {
            string skin = HttpContext.Current.Request["skin"];
            // The skin parameter is used only when it holds just letters, digits and underscores,
            // so no slashes or dots reach the path that GetTemplate builds. Any other value falls
            // back to the site's Skin column.
            if (skin != null && Regex.IsMatch(skin, "^[0-9A-Za-z_]+$"))
                return skin;
            return GetSiteInfo().GetString("Skin");
        }

        /// <summary>
        /// 读取当前模板目录 skin/模板/ 下的文件
        /// </summary>
        public static string GetTemplate(string file)
        {
            return Util.ReadFile(AppDomain.CurrentDomain.BaseDirectory + "skin/" + GetSkin() + "/" + file);
        }

        /// <summary>
        /// 设置各模板共用的变量
        /// </summary>
        public static ParserContext ParseCommonTemplate(ParserContext context)
        {
            // Registers this class's static members for templates under the name Common.
            context.AddType("Common", typeof(Common));
            return context;
        }
    }
}
