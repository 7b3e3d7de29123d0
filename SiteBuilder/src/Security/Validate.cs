/*
 * Provides static input checks. Most of them convert an object with ToString and test it against a
 * regular expression. SafeRequest reads a request value, converts it when the current language is
 * "big5", and then either requires it to be numeric or doubles its single quotes. IsSafeSql
 * lowercases a SQL string and rejects it if it contains any of a fixed list of keywords.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;

namespace SiteBuilder.Web
{
	/// <summary>
	/// 实现验证功能 
	/// </summary>
	public class Validate
	{
		
		/// <summary>
		/// 判断对象是否是数字
		/// </summary>
		/// <param name="o">需要验证的对象</param>
		/// <returns>bool 只有0-9，并且可能以负号开头，返回true，否则返回false</returns>
		public static bool IsNumeric(object o)
		{
			string s=o.ToString();
			// The pattern allows an optional leading minus sign and an optional fraction. "-12.5"
			// passes, while "12.", ".5" and "+3" fail.
			Regex reg = new Regex("^(\\-)?[0-9]+(\\.\\d+)?$");
			return reg.IsMatch(s);
		}
		

		/// <summary>
		/// 判断字符串是否匹配特定的正则表达式
		/// </summary>
		public static bool IsMatch(object input,string patten)
		{
			string s=input.ToString();
			Regex reg = new Regex(patten);
			return reg.IsMatch(s);
		}

		/// <summary>
		/// 判断对象是否是英文字母
		/// </summary>
		/// <param name="o">需要验证的对象</param>
		/// <returns>bool 只有a-z或者A-Z的字母组成的字符串，返回true，否则返回false</returns>
		public static bool IsLetter(object o)
		{
			string s=o.ToString();
			Regex reg = new Regex("^[a-zA-Z]+$");
			return reg.IsMatch(s);
		}

		
		/// <summary>
		/// 判断是否是是email
		/// </summary>
		/// <param name="o">需要验证的对象</param>
		/// <returns>bool 正确的email格式返回true，否则返回false</returns>
		public static bool IsEmail(object o)
		{
			string s=o.ToString();
			Regex reg = new Regex("^\\w+([-+.]\\w+)*@\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*$");
			return reg.IsMatch(s);
		}
		
		/// <summary>
		/// 判断是否是是手机号码
		/// </summary>
		/// <param name="o">需要验证的对象</param>
		/// <returns>bool 正确的手机格式返回true，否则返回false</returns>
		public static bool IsMobile(object o)
		{
			string s=o.ToString();
			// Only 11 or 12 plain digits pass, with no "+", spaces or dashes.
			Regex reg = new Regex("^[0-9]{11,12}$");
			return reg.IsMatch(s);
		}

		
		public static string SafeRequest(string key,bool IsNumer)
		{
            HttpRequest Request = HttpContext.Current.Request;
			// Appending "" turns a missing key into an empty string before trimming.
			string str=(Request[key]+"").Trim();
			if(Common.GetCurrentLang()=="big5")
			{
				// For the "big5" language, the value is passed through Iconv.Trans with mode 1
				// before any check.
				str=Velleto.Common.Iconv.Trans(str,1);
			}

			// Empty input returns early, so a missing numeric parameter yields "" instead of
			// throwing.
			if(str=="")
				return "";

			if(IsNumer)
			{
				if(IsNumeric(str))
				{
					return str;
				}
				else
				{
					throw new Exception("参数 " + key + " 的值非法，它只能是数字");
				}
			}
			else
			{
				// Single quotes are doubled, and the entity "&#39;" is also replaced by two
				// quotes. For example, "O'Neil" becomes "O''Neil".
				return str.Replace("'","''").Replace("&#39;","''");
			}
		}


		public static bool IsSafeSql(string sql)
		{
			// Each whitespace character becomes a space, so "DROP\tTABLE" becomes "drop table" and
			// matches "drop ".
			sql=Regex.Replace(sql.ToLower(), @"\s", " ");

			// Most keywords carry a trailing space, so "updated" does not match "update ". "sp_"
			// and "xp_" match anywhere in the string.
			string sN="delete ,truncate ,update ,exec ,drop ,sp_,xp_,insert ,create ";
           
			string[] n=sN.Split(',');

			for (int i=0;i<n.Length;i++)
			{
				if (sql.ToLower().IndexOf(n[i].ToLower())>-1) 
				{
					return false;
				}
			}

			return true;
            
		}

	}
}
