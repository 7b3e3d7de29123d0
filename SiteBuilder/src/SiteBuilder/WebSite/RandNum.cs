using System;
using Velleto.Common;
using System.IO;
using System.Text;
using System.Web;

namespace SiteBuilder.Web
{
	public class RandNum
	{
        /// <summary>
        /// 建站王产生SN密码
        /// </summary>
        /// <param name="sDomain">域名(格式: www.selrevia.net 或 selrevia.net 二者皆可)</param>
        /// <param name="sVersion">使用版本 1:标准版，2:企业版</param>
        /// <param name="sDate">所需正式版时间年月日(格式: 2006-01-01)</param>
        /// <returns></returns>
        public static string CreRan(string sDomain, string sVersion, string sDate)
        {
            string rand = "";

            //去掉www. 前缀
            string[] sDomainArr = sDomain.Split(',');
            for (int i = 0; i < sDomainArr.Length; i++)
            {
                if (sDomainArr[i].StartsWith("www."))
                {
                    sDomainArr[i] = sDomainArr[i].Substring(4);
                }
            }

            // The field order built here must match the indices GetSNInfo reads: domain at 0, date
            // at 1, version at 2. A domain or date containing '@' would shift those fields.
            sDomain = string.Join(",", sDomainArr);
            //产生密钥原串
            //格式:'DomainName@Date@Version'
            rand = sDomain + "@" + sDate + "@" + sVersion;

            rand = Cryptography.RC2Encrypt(rand);

            return rand;
        }

        /// <summary>
        /// 得到SN密钥后转换为SNInfo类的对象
        /// </summary>
        /// <param name="sn"></param>
        /// <returns></returns>
        public static SNInfo GetSNInfo(string sn)
        {
            string srcCode;
            string[] splitCode;

            // Null or empty input gives null rather than an exception, the same result as an
            // undecryptable key.
            if (string.IsNullOrEmpty(sn))
            {
                return null;
            }

            try
            {
                srcCode = Cryptography.RC2Decrypt(sn);
                splitCode = srcCode.Split('@');

                SNInfo sniNew = new SNInfo();

                // Full-width commas are turned into ASCII commas so that CheckDomain's Split(',')
                // sees each domain.
                sniNew.Domain = splitCode[0].Replace("，",",");
                // Appending 23:59:59 keeps the key valid through its last day: "2006-01-01" is
                // stored as 2006-01-01 23:59:59.
                sniNew.Date = Convert.ToDateTime(splitCode[1] + " 23:59:59");
                sniNew.Version = splitCode[2];

                return sniNew;
            }
            catch
            {
                // Any failure returns null, whether it is a decryption error, fewer than three '@'
                // fields (index out of range) or an unparsable date.
                return null;
            }
        }
		
		public static string ReadFileSN()
		{            
			string res = "";
			try
			{   
                string sFilePath = AppDomain.CurrentDomain.BaseDirectory + "sn.config";
				// A missing file leaves the result as the empty string. An existing but empty file
				// gives null from ReadLine.
				if (File.Exists(sFilePath))
				{
					// GB2312 is the default, but the last argument lets a byte-order mark in the
					// file override it.
					StreamReader sr = new StreamReader(sFilePath,Encoding.GetEncoding("gb2312"),true);
					res = sr.ReadLine();
					sr.Close();
				}
			}
			catch (Exception e)
			{
				// Only the original message text is kept, prefixed for display. The original
				// exception is not attached as an inner exception.
				throw new Exception("ERROR：读取文件出错<br />"+e.Message);
			}
			return res;
		}	
	}
}
