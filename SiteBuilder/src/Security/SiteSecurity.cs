/*
 * Gates site-admin pages in the same way as the system-admin gate, using the "SiteUserName" and
 * "SitePerms" session keys and the /admin login page. When a permission check fails, it does not
 * show a message. Instead it redirects back to the referring page, or to /admin/index.aspx when
 * there is none.
 */
using System;
using System.Web;
using System.Web.SessionState;

namespace SiteBuilder.Web.SiteAdmin
{
	public class Security
	{
		public static void CheckLogin()
		{
            HttpSessionState session = HttpContext.Current.Session;
            HttpResponse response = HttpContext.Current.Response;

			if(session["SiteUserName"]==null)
			{
                response.Cache.SetNoStore();
                response.CacheControl = "no-cache";
				response.Write("<script>top.location='/admin/login.aspx';</script>");

				response.End();
			}

		}

        public static void CheckPerm(string perm)
        {
            HttpResponse response = HttpContext.Current.Response;

            CheckLogin();

            if (!HasPerm(perm))
            {
                response.Cache.SetNoStore();
                response.CacheControl = "no-cache";

                // This is the fallback target used when the request has no Referer header.
                string url = "/admin/index.aspx";
                if (HttpContext.Current.Request.UrlReferrer != null)
                    url = HttpContext.Current.Request.UrlReferrer.AbsoluteUri;

                response.Redirect(url);
                response.End();
            }
        }
		
		
        public static bool HasPerm(string perm)
        {
            HttpSessionState session = HttpContext.Current.Session;
            // Concatenating with "" turns a missing "SitePerms" value into an empty string. The
            // split then yields one empty entry, and the method returns false for any perm other
            // than "".
            string _perms = "" + session["SitePerms"];
            string[] p = _perms.Split(',');
            bool bHave = false;

            for (int i = 0; i < p.Length; i++)
            {
                // The "sysadm" entry also grants every permission here. For example, perms
                // "a,SysAdm" with perm "edit" returns true.
                if (p[i].ToLower().Trim() == "sysadm" || p[i].ToLower().Trim() == perm.ToLower())
                {
                    bHave = true;
                    break;
                }
            }
            return bHave;
        }

	}
}
