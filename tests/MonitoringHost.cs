using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace WebReports.Tests
{
    /// <summary>A scratch folder, the built outputs, and tests/MonitoringSite (with 016's build in its bin/) served by SiteHost.</summary>
    public sealed class MonitoringHost : IDisposable
    {
        public static readonly string Configuration = Path.GetFileName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/'));
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "wrmon-" + Guid.NewGuid().ToString("N"));
        public SiteHost Site;

        public string StartSite()
        {
            Site = new SiteHost("tests/MonitoringSite", root => Copy(Path.Combine(SiteHost.Repo, "016_WebReportsHttpResource", "bin", Configuration), Path.Combine(root, "bin")));
            return Site.BaseUrl;
        }

        public static HttpWebResponse Get(string url)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.UserAgent = "Mozilla/5.0";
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

        public void Dispose()
        {
            Site?.Dispose();
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }
}
