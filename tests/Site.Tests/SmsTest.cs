/*
 * Sends one text message through the site and checks three things: the reply, a balance that drops
 * by exactly one, and a tab-separated line in the record file named by SMS_RECORDS.
 */
using System;
using System.IO;
using NUnit.Framework;

namespace Site.Tests
{
    [TestFixture]
    public class SmsTest
    {
        [Test]
        public void AMessageIsSentAndTheBalanceGoesDownByOne()
        {
            string[] answer = new Browser().InSite("<%= SiteBuilder.Web.Sms.GetSumSms() %>|"
                + "<%= SiteBuilder.Web.Sms.SendMessage(\"13800138000\", \"您的订单已发货 #1\") %>|<%= SiteBuilder.Web.Sms.GetSumSms() %>").Split('|');
            StringAssert.StartsWith("1,发送成功 1 条", answer[1]);
            Assert.AreEqual(int.Parse(answer[0]) - 1, int.Parse(answer[2]));
            StringAssert.Contains("sitebuilder\t13800138000\t您的订单已发货 #1\n", File.ReadAllText(Environment.GetEnvironmentVariable("SMS_RECORDS")));
            // Asks the gateway directly with unknown credentials; the reply is gb2312 text and
            // must decode to the error message.
            byte[] ask = System.Text.Encoding.ASCII.GetBytes("UserID=nobody&PassWord=x&action=CheckSumSms");
            Assert.AreEqual("-1,用户名或密码错误", Velleto.Common.Util.WebRequest("http://127.0.0.1:8092/smsadmin/Sms_Api.aspx", "POST", "gb2312", ask, null, null),
                "Util.WebRequest reads the answer in the given encoding");
        }
    }
}
