/*
 * Checks the rendered home page of the seeded site 1, piece by piece: the top, the foot, the
 * contact links and the page variables the response filter fills. It also checks each module
 * type's output, where modules are placed and when they show, and the English and Big5 versions.
 * Between cuts out one part of a page, and InSite runs single components inside the site to reach
 * cases that the seeded data does not cover. The last test saves a module through ModuleText and
 * reads it back from the page.
 */
using System;
using NUnit.Framework;
using SiteBuilder.Modules;
using Velleto.Db;

namespace Site.Tests
{
    [TestFixture]
    public class FrontPageTest
    {
        /// <summary>
        /// The query is appended as it stands, so it must begin with "?".
        /// </summary>
        private static string Home(string query = "")
        {
            return new Browser().Get("index.aspx" + query);
        }

        /// <summary>
        /// Returns the text from start up to the first end after it, with start included and end
        /// left out: Between("x&lt;b&gt;y&lt;/b&gt;", "&lt;b&gt;", "&lt;/b&gt;") gives
        /// "&lt;b&gt;y". A missing start fails the assertion, and a missing end gives a negative
        /// length, so Substring throws.
        /// </summary>
        private static string Between(string page, string start, string end)
        {
            int from = page.IndexOf(start, StringComparison.Ordinal);
            Assert.That(from, Is.GreaterThanOrEqualTo(0), start);
            return page.Substring(from, page.IndexOf(end, from, StringComparison.Ordinal) - from);
        }

        [Test]
        public void TopShowsLogoBannerAndTheChargeTipsOfAPaidSkinWithoutLicence()
        {
            // The top is taken from <body> up to the main table, so that the checks do not match
            // text further down.
            string top = Between(Home(), "<body>", "<table class=\"main\"");
            StringAssert.Contains("<img src='/comdata/1/logo.gif'", top);
            StringAssert.Contains("<img src='/comdata/1/banner.jpg' border='0'/>", top);
            // The seeded skin is a paid one and the site has no licence, so the charge tips show,
            // while the free-skin warning link does not.
            StringAssert.Contains("需要付费的模板", top);
            StringAssert.DoesNotContain("freewarn.aspx", top);
        }

        [Test]
        public void FootShowsCopyrightCounterAndScripts()
        {
            string page = Home();
            // The foot runs from its div to the end of the page, which includes the counter and
            // script comments below it.
            string foot = page.Substring(page.IndexOf("<div class=\"foot\">", StringComparison.Ordinal));
            StringAssert.Contains("示例科技有限公司 | localhost | <a class='copyright' href='http://www.miibeian.gov.cn' Target='_blank'>ICP-000000</a>", foot);
            StringAssert.Contains("Powered by", foot);
            StringAssert.Contains("<!-- Single Web = true -->", foot);
            StringAssert.Contains("<!-- counter of site 1 -->", foot);
            StringAssert.DoesNotContain("modules.js", foot);

            DbLib db = Browser.SiteDb();
            try
            {
                // A WebCallID other than 0 makes the foot include the call script; the finally
                // block sets it back to 0 so that the other tests see the seeded foot.
                db.ExecuteNonQuery("update tbl_Site set WebCallID = 9 where SiteID = 1");
                // The cookie is added to Request.Cookies inside the page, so PageFoot reads a
                // WebUserID with a quote in it, and the quote must appear in the script URL as
                // %27.
                foot = new Browser().InSite("<% Request.Cookies.Add(new HttpCookie(\"WebUserID\", \"O'Neil\")); %><%= new SiteBuilder.Web.PageFoot().GetHtml() %>");
                StringAssert.Contains("&UserID=O%27Neil'></script>", foot);
            }
            finally
            {
                db.ExecuteNonQuery("update tbl_Site set WebCallID = 0 where SiteID = 1");
                db.Close();
            }
        }

        [Test]
        public void ContactLeftLinksOnlyPagesWithContent()
        {
            // With the seeded content, Histology, Culture and Qualification are linked, while
            // Jobs, Growth and Certificate are not.
            string left = Between(Home(), "<div class=\"contact-left\">", "</div>");
            StringAssert.Contains("/Histology.aspx", left);
            StringAssert.Contains("/Culture.aspx", left);
            StringAssert.Contains("/Qualification.aspx", left);
            StringAssert.DoesNotContain("/Jobs.aspx", left);
            StringAssert.DoesNotContain("/Growth.aspx", left);
            StringAssert.DoesNotContain("/Certificate.aspx", left);
        }

        [Test]
        public void FilterFillsThePageVariables()
        {
            string page = Home();
            StringAssert.Contains("<title>示例企业网站</title>", page);
            StringAssert.Contains("content=\"text/html; charset=gb2312\"", page);
            StringAssert.Contains("<meta name=\"keywords\" content=\"示例,企业\" />", page);
            StringAssert.Contains("href=\"/skin/default/skinsrc/style.css\"", page);
            StringAssert.Contains("电话: 010-12345678", page);
            // No "{#" may remain, so every page variable must have been replaced.
            StringAssert.DoesNotContain("{#", page);
            // Writing 5000 copies gives a page that reaches the filter in several parts; all 5000
            // copies must come out with {#Company#} replaced by the site's name, even though the
            // filter is given an empty Hashtable.
            page = new Browser().InSite("<% Response.Filter = new SiteBuilder.Web.ResponseFilter(Response.Filter, new System.Collections.Hashtable());"
                + " for (int i = 0; i < 5000; i++) Response.Write(\"<p>中文{#Company#}</p>\"); %>");
            Assert.AreEqual(5000, System.Text.RegularExpressions.Regex.Matches(page, "<p>中文示例科技有限公司</p>").Count, "a page written in several parts");
        }

        [Test]
        public void EveryModuleTypeShowsItsData()
        {
            string page = Home();
            StringAssert.Contains("width='760' height='120'", page);
            StringAssert.Contains("<p>网站公告：新品上市</p>", page);
            StringAssert.Contains("<input type=\"password\" name=\"Password\" />", page);
            StringAssert.Contains("<option value=\"0\">所有分类</option>", page);
            StringAssert.Contains("<img src=\"/comdata/1/qrcode.png\"/><p>扫码访问</p>", page);
            StringAssert.Contains("购物车中有<b>0</b> 件商品", page);
            StringAssert.Contains("/SinglePage.aspx?id=3", page);
            StringAssert.Contains("<li class=\"depth-1\"><a href=\"/DownList-2.aspx\" target=\"_blank\">驱动程序</a>", page);
            string downs = Between(page, "<div class=\"module downlist\">", "</div>");
            StringAssert.Contains("网卡驱动", downs);
            StringAssert.Contains("安装程序", downs);
            StringAssert.DoesNotContain("旧版程序", downs);
            StringAssert.DoesNotContain("使用手册", downs);
            StringAssert.Contains("<b>2</b> 条/<b>1</b> 页", downs);
            // A PageNo that is not a number falls back to page one, so the first download still
            // shows.
            StringAssert.Contains("网卡驱动", Between(Home("?PageNo=abc"), "<div class=\"module downlist\">", "</div>"), "a page number that is no number gives page one");
            // A page far past the last must still render the list and its count of 2 items on 1
            // page, not fail.
            StringAssert.Contains("<b>2</b> 条/<b>1</b> 页", Home("?PageNo=300000000"), "a page far past the last");
            // The link to page 2 keeps the request's other parameter, with the name it's
            // URL-encoded as it%27s.
            StringAssert.Contains(".aspx?page=2&it%27s=1'>2</a>", new Browser().InSite("<%= new Velleto.Db.Pager(10, 10, 1, 25, \"page\").GetPageList()[0] %>", "it's", "1"),
                "the pager carries the request's parameters");
            StringAssert.Contains("http://partner-b.example/", page);
            StringAssert.Contains("暂未设置地图标注", page);
            StringAssert.Contains("alt=\"新品二\"", page);
            StringAssert.Contains("file=/comdata/1/intro.flv", page);
            // An .rm file gives an embed player, and a Flash source whose extension is in capitals
            // must still give the Flash object.
            page = new Browser().InSite("<%= new SiteBuilder.Modules.ModuleVideo { Param_Src = \"/comdata/1/intro.rm\" }.GetPlayerHtml() %>"
                + "<%= new SiteBuilder.Modules.ModuleImage { Param_Src = \"comdata/1/banner.SWF\" }.Render(\"$[ImageStr]\", new SiteBuilder.Web.SiteDataAdapter(null)) %>");
            StringAssert.Contains("<embed SRC='/comdata/1/intro.rm'", page);
            StringAssert.Contains("<object classid='clsid:D27CDB6E-AE6D-11cf-96B8-444553540000' width='760' height='120'>", page, "a Flash file whose name is in capitals");
        }

        [Test]
        public void ModulesGoToTheirLocationsAndFollowTheirShowRules()
        {
            string page = Home();
            // The notice module sits in the left cell, and the container with id loader_14_1 shows
            // its own left column.
            StringAssert.Contains("网站公告", Between(page, "<td class=\"left\"", "</td>"));
            StringAssert.Contains("<h3>容器左栏</h3>", Between(page, "id=\"loader_14_1\"", "</td>"));
            StringAssert.Contains("只在首页显示", page);
            // The bare site address counts as the home page for modules limited to it.
            StringAssert.Contains("只在首页显示", new Browser().Get(""));
            StringAssert.DoesNotContain("只在新闻页显示", page);
            StringAssert.DoesNotContain("新闻类页面显示", page);
            StringAssert.DoesNotContain("草稿模块", page);
            // loadpage makes the home page render with News.aspx as its page, so modules for news
            // pages show up.
            page = Home("?loadpage=News.aspx");
            StringAssert.Contains("只在新闻页显示", page);
            StringAssert.Contains("新闻类页面显示", page);
        }

        [Test]
        public void EnglishAndTraditionalChinese()
        {
            Browser b = new Browser();
            string page = b.Get("index.aspx?lang=en");
            StringAssert.Contains("<title>Sample Company Site</title>", page);
            StringAssert.Contains("<p>Notice: new products</p>", page);
            StringAssert.Contains("Software", page);
            StringAssert.Contains("<h3>Left column</h3>", page);
            // The same Browser keeps its session, so a later page without lang stays in English.
            StringAssert.Contains("Sample Company Site", b.Get("index.aspx"), "the language stays for the session");
            // WebClient fetches the raw bytes, because Browser always decodes as GB2312, and the
            // Big5 page would come out garbled.
            byte[] raw = new System.Net.WebClient().DownloadData(Browser.Site + "index.aspx?lang=big5");
            page = System.Text.Encoding.GetEncoding("big5").GetString(raw);
            StringAssert.Contains("charset=big5", page);
            StringAssert.Contains("網站首頁", page);
            StringAssert.Contains("關於我們", page);
        }

        [Test]
        public void ASavedModuleShowsOnThePage()
        {
            DbLib db = Browser.SiteDb();
            try
            {
                ModuleText module = new ModuleText();
                module.SiteID = 1;
                module.Title = "保存的模块";
                module.Location = "Main";
                // "Cur" with /index.aspx limits the module to the home page; the second save
                // widens it to every page with "ALL", which the news page then shows.
                module.ShowUrl = ModuleFactory.GetModuleShowUrl("Cur", "/index.aspx");
                module.ShowOrder = 20;
                module.ShowTitle = 1;
                module.Publish = 1;
                module.Param_Text = "第一版";
                module.Save(db);
                StringAssert.Contains("<h3>保存的模块</h3>第一版", Home());

                // The highest ModuleID is taken as the row just saved, and the module is reloaded
                // from it before its second save.
                int id = Convert.ToInt32(db.ExecuteScalar("select max(ModuleID) from tbl_Modules"));
                module = new ModuleText(db, id);
                module.Param_Text = "第二版";
                module.ShowUrl = "ALL";
                module.Save(db);
                StringAssert.Contains("<h3>保存的模块</h3>第二版", Home("?loadpage=news.aspx"));
            }
            finally
            {
                db.Close();
            }
        }
    }
}
