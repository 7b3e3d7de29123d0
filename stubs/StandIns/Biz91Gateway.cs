// Stand-in for the 91Biz gateway (appSetting GateWay) that SEOClass.Biz91, admin_seo_offer and
// admin_seo_Login talk to. It does the gateway's side for real: registers hosts and issues each a
// LoginSign, checks every post's Sign (MD5 of the signed parameters and the host's LoginSign), keeps
// offers, news and products, answers getOffer with DataTable/TBody XML and takes the sign-in form.
// Answers: 0 incomplete, 1 done, 2 bad signature, 3 failed on the server, 99 host not registered.
// Its state is kept in an XML file between runs.
using System;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

namespace StandIns
{
    public class Biz91Gateway
    {
        private readonly string prefix;
        private readonly string dataFile;
        private readonly DataSet data = new DataSet("Biz91");

        public Biz91Gateway(string prefix, string dataFile)
        {
            this.prefix = prefix;
            this.dataFile = dataFile;
            Table("Hosts", "Host", "LoginSign", "Mid", "Company", "Contact", "Tel", "Email");
            Table("Offers", "Oid", "Mid", "Host", "OType", "OTitle", "OContent", "Cid", "ParentId", "CDate", "OTimeOut");
            Table("News", "Nid", "Host", "Title", "Author", "Content");
            Table("Products", "ProductID", "Host", "Name", "Price", "Content");
            if (File.Exists(dataFile))
                data.ReadXml(dataFile);
        }

        private void Table(string name, params string[] columns)
        {
            DataTable table = data.Tables.Add(name);
            foreach (string column in columns)
                table.Columns.Add(column);
        }

        public void Run()
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                string answer;
                string type = "text/plain; charset=utf-8";
                lock (data)
                {
                    if (ctx.Request.HttpMethod == "GET" && ctx.Request.QueryString["getOffer"] == "1")
                    {
                        answer = GetOffer(ctx.Request.QueryString);
                        type = "text/xml; charset=utf-8";
                    }
                    else
                    {
                        string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                        answer = Post(body, ref type);
                        data.WriteXml(dataFile);
                    }
                }
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                ctx.Response.ContentType = type;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        private static NameValueCollection Parse(string body)
        {
            NameValueCollection form = new NameValueCollection();
            foreach (string pair in body.Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0)
                    form[pair.Substring(0, eq)] = HttpUtility.UrlDecode(pair.Substring(eq + 1), Encoding.UTF8);
            }
            return form;
        }

        private static string Md5(string text)
        {
            return Program.Md5(text, "utf-8").ToUpper();
        }

        private DataRow Host(string host)
        {
            return data.Tables["Hosts"].Select().FirstOrDefault(r => (string)r["Host"] == host);
        }

        private static bool Has(NameValueCollection form, params string[] keys)
        {
            return keys.All(k => !string.IsNullOrEmpty(form[k]));
        }

        private static string FromBase64(string value)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(value));
        }

        private static int NextId(DataTable table, string column)
        {
            return table.Rows.Count == 0 ? 1 : table.Select().Max(r => int.Parse((string)r[column])) + 1;
        }

        private string Post(string body, ref string type)
        {
            NameValueCollection form = Parse(body);
            DataRow host = Host(form["host"] ?? "");
            if (form["target"] == "Login")
            {
                type = "text/html; charset=utf-8";
                bool ok = host != null && (string)host["LoginSign"] == form["LoginSign"] && Has(form, "U", "P");
                return "<html><body>" + (ok ? "91Biz 会员中心：欢迎 " + HttpUtility.HtmlEncode(form["U"]) : "91Biz 登录失败") + "</body></html>";
            }
            int signAt = body.LastIndexOf("&Sign=", StringComparison.Ordinal);
            if (signAt < 0 || form["host"] == null)
                return "0";
            string signed = body.Substring(0, signAt);
            string sign = form["Sign"];
            if (form["tbCompany"] != null)
                return Register(form, host, signed, sign);
            if (host == null)
                return "99";
            if (Md5(signed + host["LoginSign"]) != sign)
                return "2";
            string mid = (string)host["Mid"];
            DataTable offers = data.Tables["Offers"];
            if (form["del"] == "1")
            {
                if (!Has(form, "oid", "mid"))
                    return "0";
                DataRow offer = offers.Select().FirstOrDefault(r => (string)r["Oid"] == form["oid"] && (string)r["Mid"] == form["mid"] && (string)r["Mid"] == mid);
                if (offer == null)
                    return "3";
                offer.Delete();
                data.AcceptChanges();
                return "1";
            }
            if (form["mType"] != null)
            {
                if (!Has(form, "mType", "mTimeOut", "fClass", "sClass", "mTitle", "mContent"))
                    return "0";
                DataRow offer;
                if (form["Oid"] != null)
                {
                    offer = offers.Select().FirstOrDefault(r => (string)r["Oid"] == form["Oid"] && (string)r["Mid"] == mid);
                    if (offer == null)
                        return "3";
                }
                else
                {
                    offer = offers.NewRow();
                    offer["Oid"] = NextId(offers, "Oid").ToString();
                    offer["Mid"] = mid;
                    offer["Host"] = form["host"];
                    offer["CDate"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    offers.Rows.Add(offer);
                }
                offer["OType"] = form["mType"];
                offer["OTitle"] = form["mTitle"];
                offer["OContent"] = FromBase64(form["mContent"]);
                offer["ParentId"] = form["fClass"];
                offer["Cid"] = form["sClass"];
                offer["OTimeOut"] = DateTime.Parse((string)offer["CDate"]).AddDays(int.Parse(form["mTimeOut"])).ToString("yyyy-MM-dd HH:mm:ss");
                return "1";
            }
            if (form["nid"] != null)
            {
                if (!Has(form, "title", "content", "nid"))
                    return "0";
                DataRow news = Keep(data.Tables["News"], "Nid", form["nid"], form["host"]);
                news["Title"] = form["title"];
                news["Author"] = form["author"];
                news["Content"] = FromBase64(form["content"]);
                return "1";
            }
            if (form["ProductID"] != null)
            {
                if (!Has(form, "pname", "content", "ProductID"))
                    return "0";
                DataRow product = Keep(data.Tables["Products"], "ProductID", form["ProductID"], form["host"]);
                product["Name"] = form["pname"];
                product["Price"] = form["price"];
                product["Content"] = FromBase64(form["content"]);
                return "1";
            }
            return "0";
        }

        /// <summary>The host's row of that id, added when it is new.</summary>
        private static DataRow Keep(DataTable table, string idColumn, string id, string host)
        {
            DataRow row = table.Select().FirstOrDefault(r => (string)r[idColumn] == id && (string)r["Host"] == host);
            if (row == null)
            {
                row = table.NewRow();
                row[idColumn] = id;
                row["Host"] = host;
                table.Rows.Add(row);
            }
            return row;
        }

        private string Register(NameValueCollection form, DataRow host, string signed, string sign)
        {
            if (!Has(form, "tbCompany", "tbContact", "host"))
                return "0";
            string loginSign = host == null ? "" : (string)host["LoginSign"];
            if (Md5(signed + loginSign) != sign)
                return "2";
            bool first = host == null;
            if (first)
            {
                DataTable hosts = data.Tables["Hosts"];
                host = hosts.NewRow();
                host["Host"] = form["host"];
                host["LoginSign"] = Guid.NewGuid().ToString("N");
                host["Mid"] = NextId(hosts, "Mid").ToString();
                hosts.Rows.Add(host);
            }
            host["Company"] = form["tbCompany"];
            host["Contact"] = form["tbContact"];
            host["Tel"] = form["tbTel"];
            host["Email"] = form["SmtpMail"];
            return first ? "1," + host["LoginSign"] : "1";
        }

        private string GetOffer(NameValueCollection query)
        {
            DataRow host = Host(query["host"] ?? "");
            StringBuilder xml = new StringBuilder("<DataTable><TBody>");
            if (host != null)
            {
                foreach (DataRow offer in data.Tables["Offers"].Select())
                {
                    if ((string)offer["Oid"] != query["oid"] || (string)offer["Mid"] != query["mid"] || (string)offer["Mid"] != (string)host["Mid"])
                        continue;
                    xml.Append("<Row>");
                    foreach (string column in new[] { "Oid", "Mid", "OType", "OTitle", "OContent", "Cid", "ParentId", "CDate", "OTimeOut" })
                        xml.Append("<" + column + ">" + System.Security.SecurityElement.Escape(offer[column] + "") + "</" + column + ">");
                    xml.Append("</Row>");
                }
            }
            return xml.Append("</TBody></DataTable>").ToString();
        }
    }
}
