/*
 * Acts as an HTTP client for tests against the running site. Each instance keeps its own cookies,
 * so each new Browser is a separate session. Redirects are not followed, so Status and Location
 * show them. Forms are URL-encoded in GB2312 and pages are read as GB2312. Helpers open the site's
 * SQLite database, run code in a page that exists only during one request, and sign in as admin.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace Site.Tests
{
    /// <summary>A browser of its own: keeps the session cookie, posts forms in GB2312, reads pages in GB2312.</summary>
    public class Browser
    {
        public static readonly string Site = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://localhost:8080/";
        public static readonly Encoding Gb = Encoding.GetEncoding("gb2312");
        /// <summary>
        /// Shared by every request of this instance, so a sign-in holds for later calls on the same
        /// Browser only.
        /// </summary>
        private readonly CookieContainer cookies = new CookieContainer();
        private readonly string site;

        public Browser(string site = null)
        {
            this.site = site ?? Site;
        }

        /// <summary>
        /// Both hold the result of the most recent request and are overwritten by every Get or
        /// Post.
        /// </summary>
        public HttpStatusCode Status;
        public string Location;

        public string Get(string path)
        {
            return Send(path, null);
        }

        public string Post(string path, params string[] fields)
        {
            StringBuilder body = new StringBuilder();
            // Fields come as name, value pairs: ("a", "1", "b", "2") gives "a=1&b=2". An odd count
            // throws at fields[i + 1].
            for (int i = 0; i < fields.Length; i += 2)
                body.Append(i == 0 ? "" : "&").Append(HttpUtility.UrlEncode(fields[i], Gb)).Append('=').Append(HttpUtility.UrlEncode(fields[i + 1], Gb));
            return Send(path, body.ToString());
        }

        /// <summary>Posts the page's ASP.NET form back with its hidden fields and the given ones.</summary>
        public string PostBack(string path, params string[] fields)
        {
            string page = Get(path);
            List<string> all = new List<string>();
            // The pattern matches only hidden inputs written with type, name, id and value in this
            // order; values are HTML-decoded because the page holds them encoded.
            foreach (Match m in Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]+\" value=\"([^\"]*)\""))
            {
                all.Add(m.Groups[1].Value);
                all.Add(HttpUtility.HtmlDecode(m.Groups[2].Value));
            }
            all.AddRange(fields);
            return Post(path, all.ToArray());
        }

        private string Send(string path, string body)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(new Uri(site), path));
            request.CookieContainer = cookies;
            // Without this the client would follow a 302 itself, and tests could not check the
            // redirect and its Location.
            request.AllowAutoRedirect = false;
            request.Proxy = null;
            if (body != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                // ASCII is enough here because UrlEncode has already turned every GB2312 byte
                // outside ASCII into %xx.
                byte[] data = Encoding.ASCII.GetBytes(body);
                using (Stream s = request.GetRequestStream())
                    s.Write(data, 0, data.Length);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                // Error statuses such as 404 or 500 still give a response, whose status and body
                // are returned; a failure with no response at all, such as a refused connection,
                // is thrown to the test.
                response = (HttpWebResponse)e.Response;
            }
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Gb))
            {
                Status = response.StatusCode;
                Location = response.Headers["Location"];
                return reader.ReadToEnd();
            }
        }

        /// <summary>The running site's database, opened.</summary>
        public static Velleto.Db.DbLib SiteDb()
        {
            // Opens the SQLite file named by SITE_DB through the ODBC driver; callers close it, as
            // the tests do in finally blocks.
            Velleto.Db.DbLib db = new Velleto.Db.DbLib("Driver=SQLite3;Database=" + Environment.GetEnvironmentVariable("SITE_DB"), "OdbcDriver");
            db.Open();
            return db;
        }

        /// <summary>Runs a public call inside the running site, in a page that lives only for this call.</summary>
        public string InSite(string pageBody, params string[] fields)
        {
            // A fresh name for each call, so that pages from separate calls never share a file;
            // the page is placed in the web root, the parent of the database folder, so the name
            // alone is its URL.
            string name = "intest" + Guid.NewGuid().ToString("N") + ".aspx";
            string page = Path.Combine(Path.GetDirectoryName(Environment.GetEnvironmentVariable("SITE_DB")), "..", name);
            // The page directive comes before the body, so the body may hold <% %> and <%= %>
            // blocks in C#.
            File.WriteAllText(page, "<%@ Page Language=\"C#\" %>" + pageBody);
            try
            {
                // With no fields the page is still requested by POST, with an empty body.
                return Post(name, fields);
            }
            finally
            {
                // The page is deleted even when the request throws.
                File.Delete(page);
            }
        }

        public Browser SignIn()
        {
            // Uses the seeded admin account; the session cookie stays in this instance, and
            // returning this allows new Browser().SignIn().
            Post("admin/login.aspx", "UserName", "admin", "Password", "sitebuilder");
            return this;
        }
    }
}
