/*
 * Holds a host-interface reply as a code, a message and a reason. The parameterless constructor
 * defaults to code 500 with empty texts.
 */
namespace Velleto.Util
{
	/// <summary>
	/// 主机管理接口的应答
	/// </summary>
	public class XmlResponse
	{
		public readonly int Code;
		public readonly string Message;
		public readonly string Why;

		public XmlResponse() : this(500, "", "")
		{
		}

		public XmlResponse(int code, string message, string why)
		{
			Code = code;
			Message = message;
			Why = why;
		}
	}
}
