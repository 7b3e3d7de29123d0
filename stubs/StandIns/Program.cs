// Stand-ins for outside servers, one process per server:
//   StandIns.exe smtp <port> <user> <password> <maildir>   - the SMTP server of SmtpMail
//   StandIns.exe hostadmin <url-prefix> <password>          - the XML host-admin API of XmlClient
//   StandIns.exe biz91 <url-prefix> <data-file>             - the 91Biz gateway of SEOClass
//   StandIns.exe sms <port> <records-file> <user:password:balance>... - the 72dns SMS gateway of Sms
using System;
using System.Linq;

namespace StandIns
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            switch (args.Length > 0 ? args[0] : "")
            {
                case "smtp":
                    new SmtpServer(int.Parse(args[1]), args[2], args[3], args[4]).Run();
                    return 0;
                case "hostadmin":
                    new HostAdmin(args[1], args[2]).Run();
                    return 0;
                case "biz91":
                    new Biz91Gateway(args[1], args[2]).Run();
                    return 0;
                case "sms":
                    new SmsGateway(int.Parse(args[1]), args[2], args.Skip(3).ToArray()).Run();
                    return 0;
            }
            Console.Error.WriteLine("usage: StandIns.exe smtp|hostadmin|biz91|sms ...");
            return 2;
        }

        public static string Md5(string text, string encoding)
        {
            byte[] hash = System.Security.Cryptography.MD5.Create()
                .ComputeHash(System.Text.Encoding.GetEncoding(encoding).GetBytes(text));
            return BitConverter.ToString(hash).Replace("-", "").ToLower();
        }
    }
}
