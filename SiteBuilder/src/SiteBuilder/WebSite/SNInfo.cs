/*
 * Holds a decoded serial number (allowed domains, expiry moment and version code) and checks it
 * against the clock and the host of the current HTTP request. The static version helpers combine a
 * null check, Validate and one version code each ("2", "1", "0"), so they, like Validate and
 * GetValidateInfo, need a live HttpContext.
 */
using System;
using System.Web;

namespace SiteBuilder.Web
{
	public class SNInfo
	{
		public string Domain;
		public DateTime Date;
		public string Version;

		/// <summary>
		/// The defaults are an empty domain, a date in 2000 and version "-1". A default instance
		/// therefore fails Validate and matches none of the version helpers.
		/// </summary>
		public SNInfo()
		{
			Domain = "";
			Date = System.Convert.ToDateTime("2000-01-01");
			Version = "-1";
		}

		public bool Validate()
		{
			// The comparison is strict: a key stored as 2006-01-01 23:59:59 passes until that
			// second.
			bool bVal = (this.Date > DateTime.Now);//时间检查

            bVal &= CheckDomain(HttpContext.Current.Request.Url.Host);//域名检查

            return bVal;
		}

        public bool CheckDomain(string domain)
        {
            bool passed = false;

            if (Domain == "")
            {
                passed = false;
            }
            else if (Domain == "SELREVIA.NET")
            {
                // A Domain exactly equal to this single uppercase value accepts any host.
                passed = true;
            }
            else
            {
                string[] arrDomain = Domain.Split(',');
                for (int i = 0; i < arrDomain.Length; i++)
                {
                    if (arrDomain[i].Trim() != "" && domain.EndsWith(arrDomain[i].Trim()))
                    {
                        passed = true;
                        break;
                    }
                }
            }

            return passed;
        }

		/// <summary>
		/// Builds a diagnostic line of expiry date, raw domain list, current host and version. It
		/// then adds each trimmed entry with its match result, e.g. "/ a.com:True".
		/// </summary>
		public string GetValidateInfo()
		{
			string domName = HttpContext.Current.Request.Url.Host;
			
			string info = Date + " / " + Domain + " / " + domName + " / " + Version;
			string[] aDomain = Domain.Split(',');
			for( int i = 0; i < aDomain.Length; i++)
			{
				bool bMatched  = ( aDomain[i].Trim() != "" && domName.EndsWith(aDomain[i].Trim()));
				info += "/ "+aDomain[i].Trim()+":"+bMatched;
			}
				
			return info;
		}

		public static bool IsBusinessVersion(SNInfo sninfo)
		{
			return (sninfo != null && sninfo.Validate() && sninfo.Version == "2");
		}
		public static bool IsStandardVersion(SNInfo sninfo)
		{
			return (sninfo != null && sninfo.Validate() && sninfo.Version == "1");
		}
		public static bool IsFreeVersion(SNInfo sninfo)
		{
			return (sninfo != null && sninfo.Validate() && sninfo.Version == "0");
		}
	}
}
