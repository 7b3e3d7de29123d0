/*
 * Gates system-admin pages on session state. CheckLogin ends the response with a script that sends
 * the top frame to the login page when the session has no "SysUserName". CheckPerm runs that check
 * first, then asks HasPerm about the comma-separated "SysPerms" session value, and on failure
 * redirects to the login page with a message naming the permission.
 */
using System;
using System.Web;
using System.Web.SessionState;

namespace SiteBuilder.Web.SysAdmin
{

    public class Security
    {
        public static void CheckLogin()
        {
            HttpSessionState session = HttpContext.Current.Session;
            HttpResponse response = HttpContext.Current.Response;

            if (session["SysUserName"] == null)
            {
                // Caching is turned off so the browser does not store the redirect script.
                response.Cache.SetNoStore();
                response.CacheControl = "no-cache";
                response.Write("<script>top.location='/72ad/login.aspx';</script>");

                // Ending the response stops the page, so the code after this check never runs for
                // a user who is not logged in.
                response.End();
            }
        }

        public static void CheckPerm(string perm)
        {
            HttpResponse response = HttpContext.Current.Response;

            // The login check runs first, so HasPerm only reads "SysPerms" when a login exists.
            CheckLogin();

            if (!HasPerm(perm))
            {
                response.Cache.SetNoStore();
                response.CacheControl = "no-cache";
                response.Write("<script>top.location='/72ad/login.aspx?msg=没有 " + perm + " 的权限';</script>");

                response.End();
            }
        }


        public static bool HasPerm(string perm)
        {
            HttpSessionState session = HttpContext.Current.Session;
            string _perms = session["SysPerms"].ToString();
            string[] p = _perms.Split(',');
            bool bHave = false;

            for (int i = 0; i < p.Length; i++)
            {
                // Each entry is lowercased and trimmed, and "sysadm" grants every permission. For
                // example, "News, SysAdm" with perm "upload" matches on the second entry. perm is
                // lowercased but not trimmed.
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
