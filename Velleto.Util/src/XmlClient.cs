/*
 * Posts an XML string as bytes in the named encoding, labels it with that charset, and decodes the
 * reply with the same encoding whatever the server declares.
 */
using System.Net;
using System.Text;

namespace Velleto.Util
{
	/// <summary>
	/// 以指定编码 POST XML 数据并返回应答
	/// </summary>
	public class XmlClient
	{
		public static string SendXmlData(string url, string xml, string encoding)
		{
			Encoding enc = Encoding.GetEncoding(encoding);
			using (WebClient wc = new WebClient())
			{
				wc.Headers.Add("Content-Type", "text/xml; charset=" + encoding);
				return enc.GetString(wc.UploadData(url, "POST", enc.GetBytes(xml)));
			}
		}
	}
}
