/*
 * Checks that SiteBuilder.Web.AutoRestore.DoRestore puts the demo site 1000 back and logs the
 * outcome. The test first changes site 1000's row, modules and files, then calls DoRestore through
 * a page created inside the site. It checks the database (site 1 untouched), the copied files and
 * today's GB2312 restore log. It then hides AutowebDemo.config and checks that a second run logs
 * an error and adds no second success.
 */
using System;
using System.IO;
using System.Text;
using NUnit.Framework;

namespace Site.Tests
{
    [TestFixture]
    public class AutoRestoreTest
    {
        [Test]
        public void TheDemoSiteIsRestoredWithItsFilesAndLogged()
        {
            // The web root is taken as the parent of the folder that holds the site database named
            // by SITE_DB.
            string web = Path.Combine(Path.GetDirectoryName(Environment.GetEnvironmentVariable("SITE_DB")), "..");
            Velleto.Db.DbLib db = Browser.SiteDb();
            try
            {
                // These changes give the restore something to undo: a changed site row, an extra
                // module and a changed about.html in the site's files.
                db.ExecuteNonQuery("insert into tbl_Site (SiteID, DomainName, ICP) values (1000, 'changed.example', 'changed')");
                db.ExecuteNonQuery("insert into tbl_Modules (SiteID, ModuleType, Title, Location) values (1000, 'ModuleText', 'added by a visitor', 'Left')");
                Directory.CreateDirectory(Path.Combine(web, "comdata", "1000"));
                File.WriteAllText(Path.Combine(web, "comdata", "1000", "about.html"), "changed");

                // "done" is returned only if the page ran DoRestore and reached the text after it.
                Assert.AreEqual("done", new Browser().InSite("<% SiteBuilder.Web.AutoRestore.DoRestore(); %>done"));

                Velleto.Db.DataReaderEx site = new Velleto.Db.DataReaderEx(db.GetData("select * from tbl_Site where SiteID = 1000"));
                Assert.AreEqual(1, site.RowCount);
                Assert.AreEqual("demo.localhost", site.GetString("DomainName"));
                Assert.AreEqual(1, site.GetInt("DemoSite"));
                Assert.AreEqual(0, Convert.ToInt32(db.ExecuteScalar("select count(*) from tbl_Modules where SiteID = 1000")));
                Assert.AreEqual(1, Convert.ToInt32(db.ExecuteScalar("select count(*) from tbl_Site where SiteID = 1")), "other sites stay");
            }
            finally
            {
                db.Close();
            }
            // The restored about.html must match the one in comdata/999, and subfolders such as
            // product must be copied too.
            Assert.AreEqual(File.ReadAllText(Path.Combine(web, "comdata", "999", "about.html")), File.ReadAllText(Path.Combine(web, "comdata", "1000", "about.html")));
            Assert.IsTrue(File.Exists(Path.Combine(web, "comdata", "1000", "product", "readme.txt")));
            // The log file is named by today's date and is written in GB2312; the success line
            // starts with a tab.
            string log = File.ReadAllText(Path.Combine(web, "logs", "RestoreLogs", DateTime.Now.ToString("yyyy-MM-dd") + ".txt"), Encoding.GetEncoding("gb2312"));
            StringAssert.Contains("\t自动执行恢复数据成功", log);
            StringAssert.DoesNotContain("错误", log);

            string config = Path.Combine(web, "ReStoreDemoData", "AutowebDemo.config");
            // Moving the config away makes the next restore fail; the finally block moves it back
            // even if the call throws, so later runs still find it.
            File.Move(config, config + ".away");
            try
            {
                new Browser().InSite("<% SiteBuilder.Web.AutoRestore.DoRestore(); %>");
            }
            finally
            {
                File.Move(config + ".away", config);
            }
            log = File.ReadAllText(Path.Combine(web, "logs", "RestoreLogs", DateTime.Now.ToString("yyyy-MM-dd") + ".txt"), Encoding.GetEncoding("gb2312"));
            StringAssert.Contains("执行恢复数据时发生错误", log);
            Assert.AreEqual(log.IndexOf("成功", StringComparison.Ordinal), log.LastIndexOf("成功", StringComparison.Ordinal), "a failed restore is not logged as done");
        }
    }
}
