/*
 * Builds the XML request for the host management interface. Data items collect in order inside the
 * param element. Each read of XmlString takes the current Unix time in seconds and signs it again,
 * so reads a second apart give different XML.
 */
using System;
using System.Text;

namespace Velleto.Util
{
	/// <summary>
	/// 构造主机管理接口的 XML 请求
	/// &lt;request&gt;&lt;command&gt;&lt;action/&gt;&lt;/command&gt;&lt;param/&gt;&lt;seccheck&gt;&lt;sid/&gt;&lt;stamp/&gt;&lt;chksum/&gt;&lt;/seccheck&gt;&lt;/request&gt;
	/// chksum = MD5(action + sid + stamp + 密码)
	/// </summary>
	public class XmlRequestBuilder
	{
		private string sid;
		private string password;
		private string action;
		private StringBuilder param = new StringBuilder();

		public XmlRequestBuilder(string sid, string password, string action)
		{
			this.sid = sid;
			this.password = password;
			this.action = action;
		}

		public void AddDataItem(string key, string value)
		{
			// The value is XML-escaped but the key is written as given, so the key must already be
			// a valid element name.
			param.Append("<" + key + ">" + System.Security.SecurityElement.Escape(value) + "</" + key + ">");
		}

		public string XmlString
		{
			get
			{
				// Whole seconds of UTC Unix time; any fraction is cut off by the cast to long.
				string stamp = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString();
				string chksum = Md5Ency.Md5(action + sid + stamp + password, "GB2312");
				return "<request><command><action>" + action + "</action></command><param>" + param
					+ "</param><seccheck><sid>" + sid + "</sid><stamp>" + stamp + "</stamp><chksum>" + chksum
					+ "</chksum></seccheck></request>";
			}
		}
	}
}
