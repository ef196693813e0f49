// Stand-in for the outside SMTP server the scheduler service mails report output through: a minimal SMTP
// listener (EHLO/HELO, MAIL, RCPT, DATA, RSET, NOOP, QUIT) that accepts every message and writes it as an
// .eml file into a folder. No relaying, no authentication.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs
{
    public class SmtpServer
    {
        private readonly TcpListener listener;
        private readonly string folder;
        private int count;

        public SmtpServer(int port, string folder)
        {
            this.folder = folder;
            Directory.CreateDirectory(folder);
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                try { while (true) { var c = listener.AcceptTcpClient(); new Thread(() => Serve(c)) { IsBackground = true }.Start(); } }
                catch (SocketException) { }
            }) { IsBackground = true }.Start();
        }

        public void Stop() { listener.Stop(); }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            using (var reader = new StreamReader(stream, Encoding.ASCII))
            using (var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
            {
                writer.WriteLine("220 localhost SMTP stand-in");
                var envelope = new StringBuilder();
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string cmd = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line.ToUpperInvariant();
                    if (cmd == "EHLO" || cmd == "HELO") writer.WriteLine("250 localhost");
                    else if (cmd == "MAIL" || cmd == "RCPT") { envelope.AppendLine("X-Envelope: " + line); writer.WriteLine("250 OK"); }
                    else if (cmd == "DATA")
                    {
                        writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                        var data = new StringBuilder(envelope.ToString());
                        while ((line = reader.ReadLine()) != null && line != ".") data.AppendLine(line.StartsWith("..") ? line.Substring(1) : line);
                        File.WriteAllText(Path.Combine(folder, Interlocked.Increment(ref count) + "_" + Guid.NewGuid().ToString("N") + ".eml"), data.ToString());
                        envelope.Clear();
                        writer.WriteLine("250 OK queued");
                    }
                    else if (cmd == "QUIT") { writer.WriteLine("221 Bye"); return; }
                    else if (cmd == "RSET" || cmd == "NOOP") { envelope.Clear(); writer.WriteLine("250 OK"); }
                    else writer.WriteLine("502 Command not implemented");
                }
            }
        }

        public static void Main(string[] args)
        {
            var server = new SmtpServer(args.Length > 0 ? int.Parse(args[0]) : 2525, args.Length > 1 ? args[1] : "mail");
            server.Start();
            Console.WriteLine("SMTP stand-in on 127.0.0.1:{0}, writing to {1}", server.Port, Path.GetFullPath(args.Length > 1 ? args[1] : "mail"));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
