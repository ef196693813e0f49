using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace WebReports.Tests
{
    /// <summary>The built outputs, a scratch folder, and the small site of tests/MonitoringSite served on a loopback port.</summary>
    public sealed class MonitoringHost : IDisposable
    {
        public static readonly string Repo = FindRepo();
        public static readonly string Configuration = Path.GetFileName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/'));
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "wrmon-" + Guid.NewGuid().ToString("N"));
        public readonly string Site;
        public int Port;
        private Process server;

        public MonitoringHost()
        {
            Site = Path.Combine(Dir, "site");
            Copy(Path.Combine(Repo, "tests", "MonitoringSite"), Site);
            Copy(Path.Combine(Repo, "016_WebReportsHttpResource", "bin", Configuration), Path.Combine(Site, "bin"));
        }

        public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }

        public void StartSite()
        {
            Port = FreePort();
            server = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" --root \"{1}\" --port {2} --nonstop", Path.Combine(Repo, "stubs", "Xsp4Host", "bin", Configuration, "Xsp4Host.exe"), Site, Port)) { UseShellExecute = false, RedirectStandardOutput = true });
            for (int i = 0; i < 100; i++)
            {
                try { using (var c = new TcpClient("127.0.0.1", Port)) return; }
                catch (SocketException) { Thread.Sleep(200); }
            }
        }

        public static HttpWebResponse Get(string url, string userAgent = "Mozilla/5.0")
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.UserAgent = userAgent;
            try { return (HttpWebResponse)request.GetResponse(); }
            catch (WebException e) when (e.Response != null) { return (HttpWebResponse)e.Response; }
        }

        public static string Text(HttpWebResponse response)
        {
            using (response) using (var reader = new StreamReader(response.GetResponseStream())) return reader.ReadToEnd();
        }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public static void Copy(string from, string to)
        {
            foreach (string f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(to, f.Substring(from.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(f, target, true);
            }
        }

        private static string FindRepo()
        {
            string d = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(d, "WebReports.slnx"))) d = Path.GetDirectoryName(d.TrimEnd('/'));
            return d;
        }

        public void Dispose()
        {
            if (server != null && !server.HasExited) server.Kill();
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }
}
