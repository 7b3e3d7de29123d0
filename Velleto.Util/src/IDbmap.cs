/*
 * Lets an object be read and written by string key and list its keys.
 */
using System.Collections;

namespace Velleto.Util.Dbmap
{
	/// <summary>
	/// 映射对象接口
	/// </summary>
	public interface IDbmap
	{
		object this[string key] { get; set; }

		IList Keys { get; }
	}
}
