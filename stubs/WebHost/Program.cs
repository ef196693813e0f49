// Stand-in for xsp4 (Debian's mono-xsp4 4.2 cannot start on Mono 6.8: it needs TLS classes that Mono.Security
// no longer has). Serves one ASP.NET site folder over HTTP on a loopback port: HttpListener takes the requests
// and hands each to System.Web's HttpRuntime in the site's application domain, as xsp4 does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace WebHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string root = ".", address = "127.0.0.1";
            int port = 8080;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                switch (args[i].TrimStart('-'))
                {
                    case "root": root = args[++i]; break;
                    case "port": port = int.Parse(args[++i]); break;
                    case "address": address = args[++i]; break;
                }
            }
            root = Path.GetFullPath(root);
            // The application domain loads this host from the site's bin/, as it does the site's own assemblies.
            string bin = Path.Combine(root, "bin");
            Directory.CreateDirectory(bin);
            File.Copy(typeof(Program).Assembly.Location, Path.Combine(bin, Path.GetFileName(typeof(Program).Assembly.Location)), true);

            var host = (SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/", root);
            string prefix = string.Format("http://{0}:{1}/", address, port);
            host.Start(prefix);
            Console.WriteLine("Listening on {0}, root {1}", prefix, root);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }

    /// <summary>Lives in the site's application domain: listens and runs each request through HttpRuntime.</summary>
    public class SiteHost : MarshalByRefObject
    {
        private HttpListener listener;

        public override object InitializeLifetimeService() { return null; }

        public void Start(string prefix)
        {
            listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => Process(context));
                }
            }) { IsBackground = true }.Start();
        }

        private static void Process(HttpListenerContext context)
        {
            try
            {
                var request = new ListenerWorkerRequest(context);
                HttpRuntime.ProcessRequest(request);
                request.Done.WaitOne(TimeSpan.FromMinutes(10));
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                try { context.Response.StatusCode = 500; context.Response.Close(); } catch (Exception) { }
            }
        }
    }

    /// <summary>One HttpListener request as System.Web sees it.</summary>
    public class ListenerWorkerRequest : HttpWorkerRequest
    {
        private readonly HttpListenerContext context;
        private readonly HttpListenerRequest request;
        private readonly HttpListenerResponse response;
        private readonly MemoryStream body = new MemoryStream();
        private bool headersSent;
        public readonly ManualResetEvent Done = new ManualResetEvent(false);

        public ListenerWorkerRequest(HttpListenerContext context)
        {
            this.context = context;
            request = context.Request;
            response = context.Response;
        }

        public override string GetUriPath() { return Uri.UnescapeDataString(request.Url.AbsolutePath); }
        public override string GetQueryString() { return request.Url.Query.TrimStart('?'); }
        public override string GetRawUrl() { return request.RawUrl; }
        public override string GetHttpVerbName() { return request.HttpMethod; }
        public override string GetHttpVersion() { return "HTTP/" + request.ProtocolVersion; }
        public override string GetRemoteAddress() { return request.RemoteEndPoint.Address.ToString(); }
        public override int GetRemotePort() { return request.RemoteEndPoint.Port; }
        public override string GetLocalAddress() { return request.LocalEndPoint.Address.ToString(); }
        public override int GetLocalPort() { return request.LocalEndPoint.Port; }
        public override string GetServerName() { return request.Url.Host; }
        public override string GetAppPath() { return HttpRuntime.AppDomainAppVirtualPath; }
        public override string GetAppPathTranslated() { return HttpRuntime.AppDomainAppPath; }
        public override string GetFilePath() { return GetUriPath(); }
        public override string GetFilePathTranslated() { return MapPath(GetFilePath()); }
        public override string GetPathInfo() { return ""; }
        public override string GetProtocol() { return "HTTP"; }
        public override bool IsSecure() { return false; }

        public override string MapPath(string virtualPath)
        {
            return Path.Combine(HttpRuntime.AppDomainAppPath, virtualPath.TrimStart('/').Replace('/', Path.DirectorySeparatorChar));
        }

        public override string GetKnownRequestHeader(int index) { return request.Headers[GetKnownRequestHeaderName(index)]; }
        public override string GetUnknownRequestHeader(string name) { return request.Headers[name]; }

        public override string[][] GetUnknownRequestHeaders()
        {
            var headers = new List<string[]>();
            foreach (string name in request.Headers.AllKeys)
                if (GetKnownRequestHeaderIndex(name) < 0)
                    headers.Add(new[] { name, request.Headers[name] });
            return headers.ToArray();
        }

        public override string GetServerVariable(string name)
        {
            switch (name)
            {
                case "HTTPS": return "off";
                case "SERVER_PROTOCOL": return GetHttpVersion();
                case "HTTP_USER_AGENT": return request.UserAgent;
                default: return null;
            }
        }

        public override byte[] GetPreloadedEntityBody() { return null; }
        public override bool IsEntireEntityBodyIsPreloaded() { return false; }
        public override int GetTotalEntityBodyLength() { return (int)Math.Max(0, request.ContentLength64); }

        public override int ReadEntityBody(byte[] buffer, int size)
        {
            return request.InputStream.Read(buffer, 0, size);
        }

        public override void SendStatus(int statusCode, string statusDescription)
        {
            response.StatusCode = statusCode;
            response.StatusDescription = statusDescription;
        }

        public override void SendKnownResponseHeader(int index, string value) { SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value); }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            if (headersSent)
                return;
            if (string.Equals(name, "Content-Length", StringComparison.OrdinalIgnoreCase) || string.Equals(name, "Transfer-Encoding", StringComparison.OrdinalIgnoreCase))
                return; // the listener sets these from the body
            if (string.Equals(name, "Content-Type", StringComparison.OrdinalIgnoreCase))
                response.ContentType = value;
            else if (string.Equals(name, "Set-Cookie", StringComparison.OrdinalIgnoreCase) || string.Equals(name, "Location", StringComparison.OrdinalIgnoreCase))
                response.Headers.Add(name, value);
            else
                response.AppendHeader(name, value);
        }

        public override void SendResponseFromMemory(byte[] data, int length) { body.Write(data, 0, length); }

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (FileStream file = File.OpenRead(filename))
                SendResponseFromFile(file.SafeFileHandle.DangerousGetHandle(), offset, length < 0 ? file.Length - offset : length, file);
        }

        public override void SendResponseFromFile(IntPtr handle, long offset, long length)
        {
            throw new NotSupportedException();
        }

        private void SendResponseFromFile(IntPtr handle, long offset, long length, FileStream file)
        {
            file.Seek(offset, SeekOrigin.Begin);
            byte[] buffer = new byte[length];
            int read = file.Read(buffer, 0, buffer.Length);
            body.Write(buffer, 0, read);
        }

        public override void FlushResponse(bool finalFlush)
        {
            if (!finalFlush)
                return;
            headersSent = true;
            response.ContentLength64 = body.Length;
            body.WriteTo(response.OutputStream);
            body.SetLength(0);
        }

        public override void EndOfRequest()
        {
            try { response.Close(); } catch (Exception) { }
            Done.Set();
        }

        public override bool HeadersSent() { return headersSent; }
        public override bool IsClientConnected() { return true; }
        public override void CloseConnection() { }
    }
}
