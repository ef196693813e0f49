using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace WebReports.Tests
{
    /// <summary>
    /// Serves a built site folder on a free loopback port: a copy of the folder (so runs leave the repository
    /// alone) under xsp4, or under the stubs/Xsp4Host stand-in where that is built (xsp4 4.2 does not start on
    /// Mono 6.8). The constructor returns once the site answers; Dispose stops it and removes the copy.
    /// </summary>
    public sealed class SiteHost : IDisposable
    {
        public static readonly string Repo = FindRepo();
        private readonly Process process;

        public string Root { get; private set; }
        public string BaseUrl { get; private set; }

        /// <param name="site">the site folder, relative to the repository</param>
        /// <param name="prepare">changes to the copy before the site starts</param>
        public SiteHost(string site, Action<string> prepare = null)
        {
            Root = Path.Combine(Path.GetTempPath(), "wrsite-" + Guid.NewGuid().ToString("N"));
            Copy(Path.Combine(Repo, site), Root);
            prepare?.Invoke(Root);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            string standIn = new[] { "Debug", "Release" }.Select(c => Path.Combine(Repo, "stubs", "Xsp4Host", "bin", c, "Xsp4Host.exe")).FirstOrDefault(File.Exists);
            string args = string.Format("--root \"{0}\" --port {1} --address 127.0.0.1 --nonstop", Root, port);
            var info = standIn != null ? new ProcessStartInfo("mono", "\"" + standIn + "\" " + args) : new ProcessStartInfo("xsp4", args);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = info.RedirectStandardError = true;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            // ASP.NET's compiled and shadow-copied files (some 30 MB a site) go in the copy, which Dispose removes
            info.EnvironmentVariables["TMPDIR"] = Directory.CreateDirectory(Path.Combine(Root, "tmp")).FullName;
            process = Process.Start(info);
            process.OutputDataReceived += (s, e) => { };
            var errors = new StringBuilder();
            process.ErrorDataReceived += (s, e) => { lock (errors) errors.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            for (DateTime end = DateTime.Now.AddSeconds(90); ; Thread.Sleep(500))
            {
                if (process.HasExited)
                    throw new InvalidOperationException("The site host stopped with code " + process.ExitCode + ": " + errors);
                try { Send("GET", "", null, out HttpStatusCode status); return; }
                catch (WebException) when (DateTime.Now < end) { }
            }
        }

        /// <summary>Sends a request and returns the response body; an error status is returned, not thrown.</summary>
        public string Send(string method, string path, string body, out HttpStatusCode status, string contentType = "application/json", params string[] headers)
        {
            var request = (HttpWebRequest)WebRequest.Create(BaseUrl + path);
            request.Method = method;
            request.Timeout = 120000;
            request.AllowAutoRedirect = false;
            request.ContentType = contentType;
            foreach (string h in headers)
            {
                string name = h.Substring(0, h.IndexOf(':')), value = h.Substring(name.Length + 1).Trim();
                if (name == "Accept") request.Accept = value; else request.Headers[name] = value;
            }
            if (body != null || method == "POST" || method == "PUT" || method == "PATCH")
            {
                byte[] data = Encoding.UTF8.GetBytes(body ?? "");
                request.ContentLength = data.Length;
                using (Stream s = request.GetRequestStream())
                    s.Write(data, 0, data.Length);
            }
            HttpWebResponse response;
            try { response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException e) when (e.Response != null) { response = (HttpWebResponse)e.Response; }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                status = response.StatusCode;
                return reader.ReadToEnd();
            }
        }

        public void Dispose()
        {
            try { if (!process.HasExited) process.Kill(); process.WaitForExit(10000); } catch (InvalidOperationException) { }
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from))
                File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (string d in Directory.GetDirectories(from))
                Copy(d, Path.Combine(to, Path.GetFileName(d)));
        }

        private static string FindRepo()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "WebReports.slnx")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }
    }
}
