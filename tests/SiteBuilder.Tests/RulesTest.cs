/*
 * Tests site rules that need no running server: which modules a page shows and where, licence
 * serials, input checks, and encryption, zip, string, file and paging helpers. Admin permissions
 * are tested as well. Tests that need a request first call FakeWeb.Request for a current context
 * and session. Only SocketRequestPostsWithoutData needs a live site, at SITE_URL or
 * localhost:8080.
 */
using System;
using System.IO;
using NUnit.Framework;
using SharpZipLib;
using SiteBuilder.Modules;
using SiteBuilder.Web;
using Velleto.Common;
using Velleto.Db;
using static SiteBuilder.Core.Constants;

namespace SiteBuilder.Tests
{
    [TestFixture]
    public class ModuleRulesTest
    {
        [Test]
        public void ShowUrlIsThePageNameWithoutSiteParameters()
        {
            Assert.AreEqual("ALL", ModuleFactory.GetModuleShowUrl("ALL", "/x.aspx"));
            Assert.AreEqual("ALL_Product", ModuleFactory.GetModuleShowUrl("ALLType", "http://a.example/Product.aspx?id=2"));
            // For Cur the value is the lower-cased page name without its folder; lang, skin and
            // the empty fragment are dropped while other parameters such as id stay.
            Assert.AreEqual("news-3.aspx?id=1", ModuleFactory.GetModuleShowUrl("Cur", "/a/News-3.aspx?lang=en&id=1&skin=s1#"));
            // A URL with no page name counts as index.aspx.
            Assert.AreEqual("index.aspx", ModuleFactory.GetModuleShowUrl("Cur", "http://a.example/"));
            Assert.AreEqual("ALL", ModuleFactory.AnalyseModuleShowUrl("ALL"));
            Assert.AreEqual("ALLType", ModuleFactory.AnalyseModuleShowUrl("ALL_News"));
            // A value that is neither ALL nor begins with ALL_ is read as a single page.
            Assert.AreEqual("Cur", ModuleFactory.AnalyseModuleShowUrl("0cc175b9c0f1b6a831c399e269772661"));
        }

        [Test]
        public void LocationIsFoundByItsMostSpecificName()
        {
            // Sub_MainLeft contains Left, Main and MainLeft, and the more specific MainLeft wins;
            // matching ignores case, and a name holding no location gives Unknow.
            Assert.AreEqual(ModuleLocation.MainLeft, ModuleFactory.GetModuleLocation("Sub_MainLeft"));
            Assert.AreEqual(ModuleLocation.Left, ModuleFactory.GetModuleLocation("left"));
            Assert.AreEqual(ModuleLocation.MainTop, ModuleFactory.GetModuleLocation("MainTop"));
            Assert.AreEqual(ModuleLocation.Main, ModuleFactory.GetModuleLocation("Main"));
            Assert.AreEqual(ModuleLocation.Banner, ModuleFactory.GetModuleLocation("topbanner"));
            Assert.AreEqual(ModuleLocation.Unknow, ModuleFactory.GetModuleLocation("Sub_1_1"));
        }

        [Test]
        public void CanShowOnAllPagesOnPagesOfATypeOrOnOnePage()
        {
            FakeWeb.Request("http://a.example/News-3.aspx", "lang=en");
            ModuleText module = new ModuleText();
            module.ShowUrl = "ALL";
            Assert.IsTrue(ModuleFactory.CanShow(module));
            module.ShowUrl = "ALL_News";
            Assert.IsTrue(ModuleFactory.CanShow(module));
            module.ShowUrl = "ALL_Product";
            Assert.IsFalse(ModuleFactory.CanShow(module));
            // A single-page module stores the MD5 of the lowered page name, so News-3.aspx matches
            // even with lang=en in its URL.
            module.ShowUrl = Cryptography.MD5("news-3.aspx");
            Assert.IsTrue(ModuleFactory.CanShow(module));
            module.ShowUrl = Cryptography.MD5("index.aspx");
            Assert.IsFalse(ModuleFactory.CanShow(module));
        }
    }

    [TestFixture]
    public class LicenceTest
    {
        [Test]
        public void SerialCarriesDomainDateAndVersion()
        {
            FakeWeb.Request("http://www.a.example/", "");
            string sn = RandNum.CreRan("www.a.example,b.example", "2", "2001-02-03");
            SNInfo info = RandNum.GetSNInfo(sn);
            Assert.AreEqual("a.example,b.example", info.Domain);
            // The date is taken as the end of that day.
            Assert.AreEqual(new DateTime(2001, 2, 3, 23, 59, 59), info.Date);
            Assert.AreEqual("2", info.Version);
            // A domain matches its own subdomains but not other domains, and an empty SNInfo
            // matches nothing.
            Assert.IsTrue(info.CheckDomain("shop.b.example"));
            Assert.IsFalse(info.CheckDomain("c.example"));
            Assert.IsFalse(info.Validate(), "an expired serial never validates");
            Assert.IsFalse(SNInfo.IsBusinessVersion(info));
            Assert.IsFalse(new SNInfo().CheckDomain("a.example"));
        }

        [Test]
        public void BrokenSerialsGiveNoInfo()
        {
            Assert.IsNull(RandNum.GetSNInfo(""));
            Assert.IsNull(RandNum.GetSNInfo("not a serial"));
            // Text that decrypts but holds only a domain gives null, as do empty and non-serial
            // input.
            Assert.IsNull(RandNum.GetSNInfo(Cryptography.RC2Encrypt("only-domain")));
        }

        [Test]
        public void SerialFileIsReadFromTheApplicationFolder()
        {
            // ReadFileSN returns the first line of sn.config in the application's BaseDirectory,
            // and an empty string once the file is gone.
            string path = AppDomain.CurrentDomain.BaseDirectory + "sn.config";
            File.WriteAllText(path, "first-line\r\nsecond");
            try
            {
                Assert.AreEqual("first-line", RandNum.ReadFileSN());
            }
            finally
            {
                File.Delete(path);
            }
            Assert.AreEqual("", RandNum.ReadFileSN());
        }
    }

    [TestFixture]
    public class ValidateTest
    {
        [Test]
        public void PatternsOfValues()
        {
            Assert.IsTrue(Validate.IsNumeric("-12.5"));
            // A sign and a decimal point pass; exponent notation does not.
            Assert.IsFalse(Validate.IsNumeric("1e3"));
            Assert.IsTrue(Validate.IsLetter("abcXYZ"));
            Assert.IsFalse(Validate.IsLetter("ab1"));
            Assert.IsTrue(Validate.IsEmail("a.b@c.example"));
            Assert.IsFalse(Validate.IsEmail("a.b@"));
            // The whole string must be one address.
            Assert.IsFalse(Validate.IsEmail("mail a.b@c.example now"));
            Assert.IsTrue(Validate.IsMobile("13800138000"));
            // A mobile number needs 11 digits; 10 fail.
            Assert.IsFalse(Validate.IsMobile("1380013800"));
            Assert.IsTrue(Validate.IsMatch("ab", "^a"));
            Assert.IsTrue(Validate.IsSafeSql("select Title from t"));
            Assert.IsFalse(Validate.IsSafeSql("x;DROP table t"));
            // The check ignores case and sees keywords across a line break.
            Assert.IsFalse(Validate.IsSafeSql("delete\r\nfrom t"));
        }

        [Test]
        public void SafeRequestChecksNumbersAndQuotes()
        {
            FakeWeb.Request("http://a.example/x.aspx", "id=12&bad=1or1&name=it's&empty=");
            // With true the value must be a number: 12 passes, 1or1 throws and an empty value
            // gives an empty string; with false single quotes are doubled.
            Assert.AreEqual("12", Validate.SafeRequest("id", true));
            Assert.Throws<Exception>(() => Validate.SafeRequest("bad", true));
            Assert.AreEqual("it''s", Validate.SafeRequest("name", false));
            Assert.AreEqual("", Validate.SafeRequest("empty", true));
        }

        [Test]
        public void SafeRequestTurnsBig5InputIntoSimplified()
        {
            FakeWeb.Request("http://a.example/x.aspx", "lang=big5&q=" + Uri.EscapeDataString("網頁設計"));
            // With lang=big5, SafeRequest turns traditional characters into simplified ones.
            Assert.AreEqual("网页设计", Validate.SafeRequest("q", false));
        }
    }

    [TestFixture]
    public class CommonPartsTest
    {
        [Test]
        public void Rc2RoundTripAndMd5()
        {
            string secret = Cryptography.RC2Encrypt("密码 pass");
            Assert.AreNotEqual("密码 pass", secret);
            Assert.AreEqual("密码 pass", Cryptography.RC2Decrypt(secret));
            Assert.AreEqual("bcce109775e8e1972e9f5fcda3e12895", Cryptography.MD5("中文"));
        }

        [Test]
        public void ZipThenUnzipGivesTheFolderBack()
        {
            string root = Path.Combine(Path.GetTempPath(), "zip" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "site", "sub"));
            File.WriteAllText(Path.Combine(root, "site", "a.txt"), "A");
            File.WriteAllText(Path.Combine(root, "site", "sub", "b.txt"), "B");
            // Arguments are folder, archive, level 6 and an empty password; the archive keeps the
            // folder's own name, so unzipping into out gives out/site. A missing folder gives
            // false.
            Assert.IsTrue(ZipClass.Zip(Path.Combine(root, "site"), Path.Combine(root, "site.zip"), 6, ""));
            UnZipClass.UnZip(Path.Combine(root, "site.zip"), Path.Combine(root, "out"), "");
            Assert.AreEqual("A", File.ReadAllText(Path.Combine(root, "out", "site", "a.txt")));
            Assert.AreEqual("B", File.ReadAllText(Path.Combine(root, "out", "site", "sub", "b.txt")));
            Assert.IsFalse(ZipClass.Zip(Path.Combine(root, "none"), Path.Combine(root, "none.zip"), 6, ""));
            // An archive with only the entry sub/c.txt and none for sub, so UnZip must create the
            // folder from the file's path.
            using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(File.Create(Path.Combine(root, "files.zip"))))
            {
                zip.PutNextEntry(new ICSharpCode.SharpZipLib.Zip.ZipEntry("sub/c.txt"));
                zip.WriteByte((byte)'C');
            }
            UnZipClass.UnZip(Path.Combine(root, "files.zip"), Path.Combine(root, "files"), "");
            Assert.AreEqual("C", File.ReadAllText(Path.Combine(root, "files", "sub", "c.txt")), "a file without its folder's own entry");
            // The bytes start with the zip local file signature but hold no valid entry; UnZip
            // throws and must still close the stream.
            MemoryStream broken = new MemoryStream(System.Text.Encoding.ASCII.GetBytes("PK\x03\x04 not a zip"));
            Assert.Catch(() => UnZipClass.UnZip(broken, Path.Combine(root, "broken"), ""));
            Assert.IsFalse(broken.CanRead, "a broken archive's stream is closed");
            Directory.Delete(root, true);
        }

        [Test]
        public void StringHelpers()
        {
            Assert.AreEqual("b", Util.Mid("<a>b</a>", "<a>", "</a>"));
            // With true the last pair of markers is used, giving 2 not 1; a missing start marker
            // gives an empty string.
            Assert.AreEqual("2", Util.Mid("[1] [2]", "[", "]", true));
            Assert.AreEqual("", Util.Mid("abc", "x", "c"));
            CollectionAssert.AreEqual(new[] { "abc", "de" }, Util.SplitWithCharCount("abcde", 3));
            // Splitting by bytes never cuts a character: 文 would push the first part past 4 bytes,
            // so it starts the next one.
            CollectionAssert.AreEqual(new[] { "a中", "文" }, Util.SplitWithBytesCount("a中文", 4));
            // Full-width digits and letters become half-width and lower case.
            Assert.AreEqual("12ab", Util.ReplaceSpecialChars("１２ＡＢ"));
            Assert.AreEqual("bold", Util.StripTags("<b class='x'>bold</b>"));
            // Angle brackets are escaped and a space becomes &nbsp;.
            Assert.AreEqual("a&lt;b&gt;c&nbsp;d", Util.TransHtml("a<b>c d"));
            Assert.AreEqual(5, Util.GetRandomString(5).Length);
            Assert.AreEqual("中文", Util.TransEncoding("gb2312", "utf-8", "中文"));
            // NoHTML drops tags and spaces and turns &copy; into the © character.
            Assert.AreEqual("moderntowns\xa9", Util.NoHTML("<p>modern towns</p>&copy;"));
        }

        [Test]
        public void SocketRequestPostsWithoutData()
        {
            Uri site = new Uri(Environment.GetEnvironmentVariable("SITE_URL") ?? "http://localhost:8080/");
            // The POST carries no body, yet the server must answer with status 200.
            StringAssert.StartsWith("HTTP/1.1 200", Util.SocketHttpRequest(site.Host, site.Port, "/admin/login.aspx", "POST", null));
        }

        [Test]
        public void FolderHelpersCopyTheTreeExceptTheExcluded()
        {
            FakeWeb.Request("http://a.example/", "");
            string root = Path.Combine(Path.GetTempPath(), "copy" + Guid.NewGuid().ToString("N"));
            Util.CreateDirs(root + "\\src\\skin\\s1");
            Util.WriteFile(root + "\\src\\web.config", "配置");
            Util.WriteFile(root + "\\src\\skin\\s1\\top.html", "top");
            Util.WriteFile(root + "\\src\\note.bak", "old");
            // True copies subfolders too; files ending in .bak are left out.
            Util.CopyFolder(root + "\\src", root + "\\all", true, ".bak");
            // The text comes back with a line end; removing \r keeps the check independent of its
            // style.
            Assert.AreEqual("配置\n", Util.ReadFile(Path.Combine(root, "all", "web.config")).Replace("\r", ""));
            Assert.IsTrue(File.Exists(Path.Combine(root, "all", "skin", "s1", "top.html")));
            Assert.IsFalse(File.Exists(Path.Combine(root, "all", "note.bak")));
            // The pattern applies in subfolders too, so the nested top.html goes.
            Util.DeleteDirFiles(root + "\\all", "*.html");
            Assert.IsFalse(File.Exists(Path.Combine(root, "all", "skin", "s1", "top.html")));
            Util.DeleteFolder(root);
            Assert.IsFalse(Directory.Exists(root));
        }

        [Test]
        public void WapPagerShowsTheWindowOfTheCurrentPage()
        {
            Pager pager = new Pager();
            // With 10 links to a block and 25 pages, page 12 lies in block 11 to 20: a back link
            // to 10, 12 in bold, and a forward link to 21.
            string list = pager.GetWapPageList("l.aspx", "page", 10, 25, 12, "")[0];
            StringAssert.StartsWith("<a href='l.aspx?page=10'>&lt;-</a>", list);
            StringAssert.Contains("<b>12</b>", list);
            StringAssert.Contains("page=20'>20<", list);
            StringAssert.DoesNotContain("page=21'>21<", list);
            StringAssert.Contains("page=21'>-&gt;", list);
            list = pager.GetWapPageList("l.aspx", "page", 10, 25, 10, "a=1")[0];
            // Page 10 lies in the first block, so there is no back link; the extra query a=1 is
            // joined with &amp;.
            StringAssert.StartsWith("<a href='l.aspx?page=1&amp;a=1'>1</a>", list);
            StringAssert.Contains("<b>10</b>", list);
            list = pager.GetWapPageList("l.aspx", "page", 10, 25, 25, "")[0];
            // The last block runs 21 to 25 and has no forward link.
            StringAssert.Contains("page=21'>21<", list);
            StringAssert.DoesNotContain("-&gt;", list);
        }
    }

    [TestFixture]
    public class PermissionTest
    {
        [Test]
        public void SiteAdminPermsAreAListAndSysAdmHasAll()
        {
            var context = FakeWeb.Request("http://a.example/admin/", "");
            context.Session["SitePerms"] = "EditorAdm, SiteAdm";
            // SitePerms is a comma-separated list matched without regard to case or the space
            // after the comma; SysAdm grants every permission and a null list grants none.
            Assert.IsTrue(Web.SiteAdmin.Security.HasPerm("siteadm"));
            Assert.IsFalse(Web.SiteAdmin.Security.HasPerm("TableAdm"));
            context.Session["SitePerms"] = "SysAdm";
            Assert.IsTrue(Web.SiteAdmin.Security.HasPerm("TableAdm"));
            context.Session["SitePerms"] = null;
            Assert.IsFalse(Web.SiteAdmin.Security.HasPerm("SiteAdm"));
        }

        [Test]
        public void SystemAdminPermsComeFromTheirOwnSession()
        {
            var context = FakeWeb.Request("http://a.example/72ad/", "");
            // SitePerms gives nothing here; only SysPerms counts, where sysadm in any case grants
            // every permission.
            context.Session["SitePerms"] = "SysAdm";
            context.Session["SysPerms"] = "SiteMng";
            Assert.IsTrue(Web.SysAdmin.Security.HasPerm("SiteMng"));
            Assert.IsFalse(Web.SysAdmin.Security.HasPerm("UserMng"));
            context.Session["SysPerms"] = "sysadm";
            Assert.IsTrue(Web.SysAdmin.Security.HasPerm("UserMng"));
        }
    }
}
