// Stand-in for the 72dns SMS gateway (www.72dns.com/smsadmin/Sms_Api.aspx) that SiteBuilder.Web.Sms posts to.
// The site reaches it as its HTTP proxy (Mono's http_proxy), so it reads absolute request URLs too.
// Accounts have a password, checked as the client sends it (MD5), and a balance of messages:
// action=SendSms records the message for each mobile in the records file and lowers the balance;
// action=CheckSumSms answers the balance.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web;

namespace StandIns
{
    public class SmsGateway
    {
        private readonly int port;
        private readonly string records;
        private readonly Dictionary<string, string> passwords = new Dictionary<string, string>();
        private readonly Dictionary<string, int> balances = new Dictionary<string, int>();
        private static readonly Encoding Gb = Encoding.GetEncoding("gb2312");

        /// <param name="accounts">user:password:balance, ...</param>
        public SmsGateway(int port, string records, string[] accounts)
        {
            this.port = port;
            this.records = records;
            foreach (string account in accounts)
            {
                string[] parts = account.Split(':');
                passwords[parts[0]] = Program.Md5(parts[1], "gb2312");
                balances[parts[0]] = int.Parse(parts[2]);
            }
        }

        public void Run()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    string head = ReadHead(stream);
                    if (head.IndexOf(' ') < 0)
                        continue; // a connection that sent no request
                    string[] lines = head.Split(new[] { "\r\n" }, StringSplitOptions.None);
                    int length = 0;
                    foreach (string line in lines)
                        if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                            length = int.Parse(line.Substring(15).Trim());
                    byte[] body = new byte[length];
                    for (int got = 0; got < length;)
                        got += stream.Read(body, got, length - got);
                    string target = lines[0].Split(' ')[1];
                    Uri uri = new Uri(new Uri("http://www.72dns.com/"), target);
                    string status = "200 OK", answer;
                    if (uri.AbsolutePath != "/smsadmin/Sms_Api.aspx")
                    {
                        status = "404 Not Found";
                        answer = "not found";
                    }
                    else
                    {
                        NameValueCollection form = HttpUtility.ParseQueryString(uri.Query, Gb);
                        form.Add(HttpUtility.ParseQueryString(Gb.GetString(body), Gb));
                        answer = Answer(form);
                    }
                    byte[] data = Gb.GetBytes(answer);
                    byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: text/plain; charset=gb2312\r\nContent-Length: "
                        + data.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(reply, 0, reply.Length);
                    stream.Write(data, 0, data.Length);
                }
            }
        }

        private static string ReadHead(Stream stream)
        {
            StringBuilder head = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0)
            {
                head.Append((char)b);
                if (head.Length >= 4 && head.ToString(head.Length - 4, 4) == "\r\n\r\n")
                    break;
            }
            return head.ToString();
        }

        private string Answer(NameValueCollection form)
        {
            // a parameter sent both in the URL and in the body is read once
            string user = (form.GetValues("UserID") ?? new[] { "" })[0];
            string password = (form.GetValues("PassWord") ?? new[] { "" })[0];
            string action = (form.GetValues("action") ?? new[] { "" })[0];
            string known;
            if (!passwords.TryGetValue(user, out known) || known != password)
                return "-1,用户名或密码错误";
            if (action == "CheckSumSms")
                return balances[user].ToString();
            if (action != "SendSms")
                return "-2,未知的操作";
            string[] mobiles = ((form.GetValues("mobile") ?? new[] { "" })[0]).Split(',');
            string message = (form.GetValues("message") ?? new[] { "" })[0];
            if (message == "" || mobiles[0] == "")
                return "-3,号码或内容为空";
            if (balances[user] < mobiles.Length)
                return "-4,余额不足";
            foreach (string mobile in mobiles)
                File.AppendAllText(records, user + "\t" + mobile + "\t" + message + "\n", Encoding.UTF8);
            balances[user] -= mobiles.Length;
            return "1,发送成功 " + mobiles.Length + " 条";
        }
    }
}
