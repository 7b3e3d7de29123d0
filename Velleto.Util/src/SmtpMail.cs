/*
 * Sends one message through an SMTP server on port 25. Callers set the public fields, add
 * recipients, then call Send. Send builds a MailMessage that uses Charset for the sender name,
 * subject and body, and logs in only when a user name is given.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Mail;
using System.Text;

namespace Velleto.Util
{
	/// <summary>
	/// 发送邮件（SMTP，带身份验证）
	/// </summary>
	public class SmtpMail
	{
		private IList recipients = new ArrayList();

		public string From = "";
		public string FromName = "";
		public string Charset = "GB2312";
		public string Subject = "";
		public string Body = "";
		public bool Html = false;
		public string MailServer = "";
		public string MailServerUserName = "";
		public string MailServerPassword = "";

		public void AddRecipient(string address)
		{
			recipients.Add(address);
		}

		public bool Send()
		{
			Encoding encoding = Encoding.GetEncoding(Charset);
			MailMessage message = new MailMessage();
			message.From = new MailAddress(From, FromName, encoding);
			foreach (string address in recipients)
				message.To.Add(address);
			message.Subject = Subject;
			message.SubjectEncoding = encoding;
			message.Body = Body;
			message.BodyEncoding = encoding;
			message.IsBodyHtml = Html;

			// The port is fixed at 25, so MailServer names only the host.
			SmtpClient client = new SmtpClient(MailServer, 25);
			if (MailServerUserName != "")
				client.Credentials = new NetworkCredential(MailServerUserName, MailServerPassword);
			// Only an SmtpException becomes false. A malformed address or an unknown Charset
			// throws before this point, and other exceptions propagate.
			try
			{
				client.Send(message);
				return true;
			}
			catch (SmtpException)
			{
				return false;
			}
			finally
			{
				message.Dispose();
			}
		}
	}
}
