// Stand-in for the SMTP server that Velleto.Util.SmtpMail sends through (mail.sender.example).
// Takes a message only after AUTH LOGIN or AUTH PLAIN with the one account it is given,
// and stores each message it takes as a .eml file in the mail folder.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandIns
{
    public class SmtpServer
    {
        private readonly int port;
        private readonly string user;
        private readonly string password;
        private readonly string maildir;

        public SmtpServer(int port, string user, string password, string maildir)
        {
            this.port = port;
            this.user = user;
            this.password = password;
            this.maildir = maildir;
        }

        public void Run()
        {
            Directory.CreateDirectory(maildir);
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)).Start();
            }
        }

        private static string Decode(string base64)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64.Trim()));
        }

        private void Serve(TcpClient client)
        {
            using (client)
            try
            {
                NetworkStream stream = client.GetStream();
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                StreamWriter writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                writer.WriteLine("220 stand-in ESMTP");
                bool authed = false;
                StringBuilder envelope = new StringBuilder();
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string verb = line.Split(' ')[0].ToUpperInvariant();
                    if (verb == "EHLO")
                    {
                        writer.WriteLine("250-stand-in");
                        writer.WriteLine("250 AUTH LOGIN PLAIN");
                    }
                    else if (verb == "HELO" || verb == "NOOP")
                        writer.WriteLine("250 OK");
                    else if (verb == "AUTH")
                    {
                        string[] parts = line.Split(' ');
                        string u, p;
                        if (parts[1].ToUpperInvariant() == "PLAIN")
                        {
                            if (parts.Length < 3)
                            {
                                writer.WriteLine("334 ");
                                parts = new[] { "", "", reader.ReadLine() };
                            }
                            string[] plain = Decode(parts[2]).Split('\0');
                            u = plain[1];
                            p = plain[2];
                        }
                        else
                        {
                            writer.WriteLine("334 VXNlcm5hbWU6");
                            u = Decode(parts.Length > 2 ? parts[2] : reader.ReadLine());
                            writer.WriteLine("334 UGFzc3dvcmQ6");
                            p = Decode(reader.ReadLine());
                        }
                        authed = u == user && p == password;
                        writer.WriteLine(authed ? "235 Authentication successful" : "535 Authentication failed");
                    }
                    else if (verb == "MAIL" || verb == "RCPT")
                    {
                        // RCPT is accepted even with no MAIL before it, and each accepted MAIL or
                        // RCPT line is kept word for word as an X-Envelope header at the top of
                        // the stored file; a server that follows RFC 5321 answers RCPT without a
                        // prior MAIL with 503.
                        if (!authed)
                        {
                            writer.WriteLine("530 Authentication required");
                            continue;
                        }
                        envelope.Append("X-Envelope: " + line + "\r\n");
                        writer.WriteLine("250 OK");
                    }
                    else if (verb == "DATA")
                    {
                        if (!authed || envelope.Length == 0)
                        {
                            writer.WriteLine("503 Bad sequence of commands");
                            continue;
                        }
                        writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                        StringBuilder data = new StringBuilder(envelope.ToString());
                        while ((line = reader.ReadLine()) != null && line != ".")
                            data.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
                        // The message goes to no recipient here: writing it under maildir, named
                        // by the current tick count, is the only delivery the stub does.
                        string file = Path.Combine(maildir, DateTime.Now.Ticks + ".eml");
                        File.WriteAllText(file, data.ToString(), Encoding.ASCII);
                        envelope.Clear();
                        writer.WriteLine("250 OK queued");
                    }
                    else if (verb == "RSET")
                    {
                        envelope.Clear();
                        writer.WriteLine("250 OK");
                    }
                    else if (verb == "QUIT")
                    {
                        writer.WriteLine("221 Bye");
                        return;
                    }
                    else
                        writer.WriteLine("502 Command not implemented");
                }
            }
            catch (IOException)
            {
                // the client reset the connection: it ends this connection only, Run serves the next
            }
        }
    }
}
