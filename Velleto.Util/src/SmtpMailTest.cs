/*
 * NUnit tests that exercise mail sending, XML request building and posting, XmlResponse codes and
 * a directory listing, using the configured hosts and local paths. TestMail passes only if Send
 * reports success. TestResponse checks that both XmlResponse constructors give code 500.
 * TestXmlBuilder, TestURL and DirectoryTest only print their results and assert nothing.
 */
using System;
using System.Security.Cryptography;

using NUnit.Framework;

namespace Velleto.Util.Test
{
	[TestFixture]
	public class XmlTest
	{
		public XmlTest()
		{
		}
		[Test]
		public void TestMail()
		{

			SmtpMail helper = new SmtpMail();
			helper.From = "sys@sender.example";
			helper.Charset = "Gb2312";
			helper.Subject = "这是一个测试";
			helper.MailServer = "mail.sender.example";
			helper.MailServerUserName = "sys@sender.example";
			helper.MailServerPassword = "<smtp-password>";

			helper.FromName = "Sample Sender";
			helper.AddRecipient("admin@recipient.example");
			helper.Html = true;
			helper.Body = "<p>测试阿测试</P>";
			// The assertion depends on Send returning true after contacting the mail server set
			// above.
			Assert.IsTrue(helper.Send());
		}

		[Test]
		public void TestXmlBuilder()
		{
			XmlRequestBuilder xrb = new XmlRequestBuilder("123","pass","action command");
			xrb.AddDataItem("akey", "tpass");
			Console.WriteLine(xrb.XmlString);

		}

		[Test]
		public void TestURL()
		{
			string url="http://iisadmin.host.example/host/";
			string sendstr = "<request><command><action>BindDomain</action></command><param><FtpUser>sampleftp</FtpUser><DomainList>customer.example</DomainList></param><seccheck><sid>nullvalue</sid><stamp>15446343</stamp><chksum>84db14387c68aeca60b296fee7abf1f2</chksum></seccheck></request>";
			Console.WriteLine(XmlClient.SendXmlData(url, sendstr,"GB2312"));
		}

		[Test]
		public void TestResponse()
		{
			XmlResponse badrep = new XmlResponse(500,"error","why");
			Assert.AreEqual(badrep.Code,500);
			badrep = new XmlResponse();
			// The parameterless constructor is expected to give code 500 as well, the same as the
			// explicit error response.
			Assert.AreEqual(badrep.Code,500);

			Console.WriteLine(System.DateTime.Now.Millisecond + System.DateTime.Now.Second);
		}

		/// <summary>
		/// Platform("Win") limits this test to Windows, where the drive-letter path applies.
		/// </summary>
		[Test, Platform("Win")]
		public void DirectoryTest()
		{
			string[] dirs = System.IO.Directory.GetFileSystemEntries(@"E:\webhost", "sampleftp_*");

			Console.WriteLine("The number of files starting with c is {0}.", dirs.Length);
			foreach (string dir in dirs)
			{
				Console.WriteLine(dir);
			}
		}
	}
}
