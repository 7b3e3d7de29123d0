// Stand-in for the XML host-admin API (iisadmin.host.example/host/) that Velleto.Util.XmlClient posts to.
// It checks each request's chksum, MD5(action + sid + stamp + password) as XmlRequestBuilder makes it,
// and answers its action: BindDomain binds DomainList to the FtpUser's site and answers the bound list.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace StandIns
{
    public class HostAdmin
    {
        private readonly string prefix;
        private readonly string password;
        private readonly Dictionary<string, List<string>> domains = new Dictionary<string, List<string>>();

        public HostAdmin(string prefix, string password)
        {
            this.prefix = prefix;
            this.password = password;
        }

        public void Run()
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Encoding gb = Encoding.GetEncoding("GB2312");
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                string body = new StreamReader(ctx.Request.InputStream, gb).ReadToEnd();
                byte[] answer = gb.GetBytes(Answer(body));
                ctx.Response.ContentType = "text/xml; charset=GB2312";
                ctx.Response.OutputStream.Write(answer, 0, answer.Length);
                ctx.Response.Close();
            }
        }

        private static string Response(int code, string message)
        {
            return "<response><code>" + code + "</code><message>" + message + "</message></response>";
        }

        private string Answer(string body)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(body);
            }
            catch (XmlException)
            {
                return Response(400, "bad request");
            }
            string action = doc.SelectSingleNode("/request/command/action")?.InnerText ?? "";
            string sid = doc.SelectSingleNode("/request/seccheck/sid")?.InnerText ?? "";
            string stamp = doc.SelectSingleNode("/request/seccheck/stamp")?.InnerText ?? "";
            string chksum = doc.SelectSingleNode("/request/seccheck/chksum")?.InnerText ?? "";
            if (Program.Md5(action + sid + stamp + password, "GB2312") != chksum)
                return Response(403, "chksum error");
            if (action != "BindDomain")
                return Response(404, "unknown action " + action);
            string ftpUser = doc.SelectSingleNode("/request/param/FtpUser")?.InnerText ?? "";
            string list = doc.SelectSingleNode("/request/param/DomainList")?.InnerText ?? "";
            if (ftpUser == "" || list == "")
                return Response(400, "FtpUser and DomainList are required");
            lock (domains)
            {
                if (!domains.ContainsKey(ftpUser))
                    domains[ftpUser] = new List<string>();
                foreach (string domain in list.Split(','))
                    if (!domains[ftpUser].Contains(domain.Trim()))
                        domains[ftpUser].Add(domain.Trim());
                return Response(200, string.Join(",", domains[ftpUser]));
            }
        }
    }
}
