/*
 * Exercises the site's 91Biz link through the admin/seo pages with a signed-in Browser. Registered
 * posts the company form, which stores the gateway's LoginSign in tbl_Site for site 1 and sends
 * the company data to the gateway, whose received data the tests read from the file named by
 * BIZ91_DATA. The tests then publish, load, edit and delete an offer, and refuse a changed sign.
 * They send an unregistered host to register and sync news and products through calls run inside
 * the site.
 */
using System;
using System.IO;
using NUnit.Framework;
using Velleto.Db;

namespace Site.Tests
{
    [TestFixture]
    public class Biz91Test
    {
        /// <summary>
        /// Each call signs in as admin and posts the full company form, which must answer with the
        /// success alert; the returned Browser keeps that admin session.
        /// </summary>
        private static Browser Registered()
        {
            Browser b = new Browser().SignIn();
            StringAssert.Contains("alert(\"提交成功！\")", b.Post("admin/seo/CorpBase.aspx", "tbCompany", "示例科技&贸易", "slMetier", "1",
                "tbContact", "张三", "SmtpMail", "a@site.example", "tbTel", "010-1", "tbFax", "", "tbAddress", "北京",
                "About", "简介", "tbKeyword", "示例", "tbPostCode", "100000"));
            return b;
        }

        /// <summary>
        /// With a value it first overwrites site 1's LoginSign, placing the value inside single
        /// quotes in the SQL; in both cases it returns the stored sign, with a null column turned
        /// into "" by the + "".
        /// </summary>
        private static string SiteLoginSign(string value = null)
        {
            DbLib db = Browser.SiteDb();
            try
            {
                if (value != null)
                    db.ExecuteNonQuery("update tbl_Site set LoginSign = '" + value + "' where SiteID = 1");
                return db.ExecuteScalar("select LoginSign from tbl_Site where SiteID = 1") + "";
            }
            finally
            {
                db.Close();
            }
        }

        [Test]
        public void RegisterThenPublishLoadEditAndDeleteAnOffer()
        {
            Browser b = Registered();
            string sign = SiteLoginSign();
            // The sign that the gateway issued and the site stored has 32 characters.
            Assert.AreEqual(32, sign.Length, "the first registration stores the LoginSign the gateway issued");
            // The company name reaches the gateway XML-escaped: "&" arrives as &amp;.
            StringAssert.Contains("<Company>示例科技&amp;贸易</Company>", File.ReadAllText(Environment.GetEnvironmentVariable("BIZ91_DATA")));
            StringAssert.Contains("value='" + sign + "'", b.Get("admin/seo/Login.aspx"));

            // The posted title "钢材 供应!" is expected back as "钢材供应" when offer 1 is loaded, so the
            // space and "!" are dropped on the way.
            string page = b.Post("admin/seo/offer.aspx", "mType", "1", "mTimeOut", "30", "fClass", "10", "sClass", "11", "mTitle", "钢材 供应!", "mContent", "优质钢材");
            StringAssert.Contains("alert(\"提交成功！\");document.location = \"offerList.aspx\";", page);
            page = b.Get("admin/seo/offer.aspx?oid=1&mid=1");
            StringAssert.Contains("name=\"mTitle\" value=\"钢材供应\"", page);
            StringAssert.Contains("<textarea name=\"mContent\">优质钢材</textarea>", page);
            StringAssert.Contains("name=\"mTimeOut\" value=\"30\"", page);

            // Posting with oid 1 edits that offer rather than adding one; reloading then shows the
            // new title and marks type 2 as selected.
            b.Post("admin/seo/offer.aspx", "oid", "1", "mType", "2", "mTimeOut", "10", "fClass", "10", "sClass", "12", "mTitle", "求购钢材", "mContent", "急需");
            page = b.Get("admin/seo/offer.aspx?oid=1&mid=1");
            StringAssert.Contains("name=\"mTitle\" value=\"求购钢材\"", page);
            StringAssert.Contains("<option value=\"2\" selected>", page);

            // Posting oid and mid to offerList.aspx deletes the offer, so the form then loads with
            // an empty title, and a second delete of the same offer is refused with a server-side
            // failure.
            StringAssert.Contains("alert(\"提交成功！\");document.location = \"offerList.aspx\";", b.Post("admin/seo/offerList.aspx", "oid", "1", "mid", "1"));
            StringAssert.Contains("name=\"mTitle\" value=\"\"", b.Get("admin/seo/offer.aspx?oid=1&mid=1"));
            StringAssert.Contains("服务器端数据处理失败", b.Post("admin/seo/offerList.aspx", "oid", "1", "mid", "1"));
        }

        [Test]
        public void AWrongSignatureIsRefused()
        {
            Browser b = Registered();
            string sign = SiteLoginSign();
            // The finally block puts the issued sign back, so later tests on site 1 still pass the
            // signature check.
            SiteLoginSign("not-the-issued-sign");
            try
            {
                StringAssert.Contains("签名不正确",
                    b.Post("admin/seo/offer.aspx", "mType", "1", "mTimeOut", "30", "fClass", "1", "sClass", "2", "mTitle", "t", "mContent", "c"));
            }
            finally
            {
                SiteLoginSign(sign);
            }
        }

        [Test]
        public void AHostThatIsNotRegisteredIsSentToRegister()
        {
            Browser b = new Browser("http://127.0.0.1:8080/").SignIn();
            string page = b.Post("admin/seo/offerList.aspx", "oid", "1", "mid", "1");
            StringAssert.Contains("网站未在91Biz注册", page);
            StringAssert.Contains("document.location = \"CorpBase.aspx\";", page);
        }

        [Test]
        public void NewsAndProductsAreSynchronised()
        {
            Registered();
            // Both sync calls run in one page built inside the site and read the posted tb*
            // fields; their answers are joined by "|", and each ends in a literal backslash-n
            // followed by the success text.
            string answer = new Browser().InSite("<%= new SEOClass.Biz91().SynNews(7) %>|<%= new SEOClass.Biz91().SynProduct(3) %>",
                "tbTitle", "公司新闻", "tbAuthor", "编辑", "tbContent", "正文", "tbName", "钢管", "tbPrice", "12.5", "tbModel", "A-1",
                "Bigimgfile", "b.jpg", "Smallimgfile", "s.jpg", "fClass", "1", "sClass", "2");
            Assert.AreEqual("\\n同步至91Biz成功！|\\n同步至91Biz成功！", answer);
            string kept = File.ReadAllText(Environment.GetEnvironmentVariable("BIZ91_DATA"));
            StringAssert.Contains("<Title>公司新闻</Title>", kept);
            StringAssert.Contains("<Content>正文</Content>", kept);
            StringAssert.Contains("<Name>钢管</Name>", kept);
            StringAssert.Contains("<Price>12.5</Price>", kept);
        }
    }
}
