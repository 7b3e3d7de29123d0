/*
 * Drives the running site's admin sign-in over HTTP through Browser, with a fresh session in each
 * test. It covers sign-in by password and its refusals, and sign-in by a HashKey that is the MD5
 * of a site id followed by ApiPass. It also covers sign-out, the escaping of the msg text, and the
 * export page, which is expected to stop on a database error.
 */
using System.Net;
using NUnit.Framework;

namespace Site.Tests
{
    [TestFixture]
    public class AdminTest
    {
        // the seeded site (SiteID 1) and the ApiPass of web/web.config
        private const string ApiPass = "sitebuilder-api";

        [Test]
        public void SignInLandsOnTheAdminHome()
        {
            Browser b = new Browser();
            b.Post("admin/login.aspx", "UserName", "admin", "Password", "sitebuilder");
            Assert.AreEqual(HttpStatusCode.Found, b.Status);
            Assert.AreEqual("/admin/index.aspx", b.Location);
            StringAssert.Contains("欢迎，管理员（admin）", b.Get("admin/index.aspx"));
        }

        [Test]
        public void WrongPasswordAndInactiveUserAreRefused()
        {
            Browser b = new Browser();
            StringAssert.Contains("用户名或密码错误", b.Post("admin/login.aspx", "UserName", "admin", "Password", "wrong"));
            // A user name carrying a quoted or-clause must get the same refusal as a wrong
            // password, not a session.
            StringAssert.Contains("用户名或密码错误", b.Post("admin/login.aspx", "UserName", "admin' or '1'='1", "Password", "x"));
            StringAssert.Contains("用户未生效，不能登录", b.Post("admin/login.aspx", "UserName", "editor", "Password", "editor"));
            // After only failed sign-ins the session holds no user, so the admin home answers with
            // a script that sends the top frame to the login page.
            StringAssert.Contains("top.location='/admin/login.aspx'", b.Get("admin/index.aspx"));
            // The database file under App_Data must answer 404 even though it sits inside the web
            // folder.
            b.Get("App_Data/sitebuilder.db");
            Assert.AreEqual(HttpStatusCode.NotFound, b.Status, "the site's database is not served");
        }

        [Test]
        public void SignatureSignInNeedsTheSiteSignature()
        {
            Browser b = new Browser();
            // The signature is checked against the seeded site 1: MD5 of "2" + ApiPass is refused,
            // while MD5 of "1" + ApiPass signs in with no password and redirects like a password
            // sign-in.
            StringAssert.Contains("数字签名校验失败", b.Post("admin/login.aspx", "UserName", "admin", "HashKey", Velleto.Common.Cryptography.MD5("2" + ApiPass)));
            b.Post("admin/login.aspx", "UserName", "admin", "HashKey", Velleto.Common.Cryptography.MD5("1" + ApiPass));
            Assert.AreEqual("/admin/index.aspx", b.Location);
            StringAssert.Contains("欢迎，管理员", b.Get("admin/index.aspx"));
        }

        [Test]
        public void SignOutReturnsToTheAdminFolder()
        {
            Browser b = new Browser().SignIn();
            b.Get("admin/login.aspx?Action=Logout");
            Assert.AreEqual("/admin/", b.Location);
            StringAssert.Contains("top.location='/admin/login.aspx'", b.Get("admin/"));
            // The msg value is URL-encoded in GB2312 to match what the site reads, and it must
            // come back HTML-encoded, with "<" shown as &lt;.
            StringAssert.Contains("没有权限 &lt; 管理员", b.Get("admin/login.aspx?msg=" + System.Web.HttpUtility.UrlEncode("没有权限 < 管理员", Browser.Gb)));
        }

        [Test]
        public void ExportRunsUntilTheDatabaseStopsIt()
        {
            StringAssert.Contains("top.location='/admin/login.aspx'", new Browser().Get("admin/site/export.aspx"));
            Browser b = new Browser().SignIn();
            // PostBack first loads the page to carry its hidden ASP.NET fields; the export then
            // runs into the database, and the page shows its error prefix followed by the
            // database's own message quoting "10".
            string page = b.PostBack("admin/site/export.aspx", "btnExport", "导出网站");
            StringAssert.Contains("导出网站出错：", page);
            StringAssert.Contains("near \"10\"", page);
        }
    }
}
