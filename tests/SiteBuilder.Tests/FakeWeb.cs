/*
 * Builds a request for the given URL and query, with a StringWriter response and a new in-process
 * session, and makes it HttpContext.Current so static code reading the request or Session sees it;
 * each call replaces the one before.
 */
using System.IO;
using System.Web;
using System.Web.SessionState;

namespace SiteBuilder.Tests
{
    /// <summary>A request of its own for code that reads HttpContext.Current.</summary>
    public static class FakeWeb
    {
        public static HttpContext Request(string url, string query)
        {
            HttpContext context = new HttpContext(new HttpRequest("", url, query), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test",
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 10, true,
                HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            return context;
        }
    }
}
