/*
 * Hashes a string with MD5 after encoding it in the named code page, and returns the 32-character
 * lowercase hex digest. Each byte is padded to two digits, so 0x0a becomes 0a.
 */
using System.Security.Cryptography;
using System.Text;

namespace Velleto.Util
{
	public class Md5Ency
	{
		public Md5Ency()
		{
		}

		public static string Md5(string strin, string EncodeType)
		{          
			Encoding codetype = Encoding.GetEncoding(EncodeType);
			byte[] Original = codetype.GetBytes(strin);
			MD5 md5 = new MD5CryptoServiceProvider();

			byte[] result = md5.ComputeHash(Original);
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < result.Length; i++)
				sb.Append(result[i].ToString("x").PadLeft(2, '0'));

			return sb.ToString();
		}
	}
}
