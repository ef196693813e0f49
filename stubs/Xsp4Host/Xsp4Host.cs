// Stand-in for xsp4. Debian's mono-xsp4 4.2 does not start on Mono 6.8 (it needs TLS types that
// Mono.Security no longer has). This serves one ASP.NET application folder over plain HTTP through
// System.Web's own hosting (ApplicationHost) and HttpListener, with xsp4's options --root, --port,
// --address and --nonstop. It copies itself into the site's bin/ so the application domain can load it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace Xsp4Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var options = new Dictionary<string, string> { { "--root", "." }, { "--port", "8080" }, { "--address", "127.0.0.1" } };
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] != "--nonstop" && i + 1 < args.Length) options[args[i]] = args[++i];
            }
            string root = Path.GetFullPath(options["--root"]);
            string self = typeof(Program).Assembly.Location;
            Directory.CreateDirectory(Path.Combine(root, "bin"));
            File.Copy(self, Path.Combine(root, "bin", Path.GetFileName(self)), true);
            var host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", root);
            host.Listen(string.Format("http://{0}:{1}/", options["--address"], options["--port"]));
            Console.WriteLine("Listening on port: {0}, root directory: {1}", options["--port"], root);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    /// <summary>Lives in the application's domain: takes requests and hands them to HttpRuntime.</summary>
    public class Host : MarshalByRefObject
    {
        private HttpListener listener;

        public override object InitializeLifetimeService() { return null; }

        public void Listen(string prefix)
        {
            listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(c => HttpRuntime.ProcessRequest(new ListenerWorkerRequest((HttpListenerContext)c)), context);
                }
            }) { IsBackground = true }.Start();
        }
    }

    /// <summary>One request: the request line, headers and body from HttpListener, the response back to it.</summary>
    public class ListenerWorkerRequest : SimpleWorkerRequest
    {
        private readonly HttpListenerContext context;
        private readonly Stream output;

        public ListenerWorkerRequest(HttpListenerContext context)
            : base(context.Request.Url.AbsolutePath.TrimStart('/'), context.Request.Url.Query.TrimStart('?'), TextWriter.Null)
        {
            this.context = context;
            output = context.Response.OutputStream;
        }

        // As xsp4: the path up to its first segment with an extension names the file, the rest is path info
        // (SimpleWorkerRequest would take only the first segment, so a handler in a subfolder was not found).
        public override string GetFilePath() { return SplitPath().Groups[1].Value; }
        public override string GetPathInfo() { return SplitPath().Groups[2].Value; }
        public override string GetFilePathTranslated() { return MapPath(GetFilePath()); }

        private System.Text.RegularExpressions.Match SplitPath()
        {
            return System.Text.RegularExpressions.Regex.Match(context.Request.Url.AbsolutePath, @"^((?:.*?/[^/]*\.[^/]*(?=/|$))|.*)(.*)$");
        }

        public override string GetHttpVerbName() { return context.Request.HttpMethod; }
        // HttpListener frames the body itself, so System.Web is told HTTP/1.0 and does not chunk it.
        public override string GetHttpVersion() { return "HTTP/1.0"; }
        public override string GetRawUrl() { return context.Request.RawUrl; }
        public override string GetRemoteAddress() { return context.Request.RemoteEndPoint.Address.ToString(); }
        public override int GetRemotePort() { return context.Request.RemoteEndPoint.Port; }
        public override string GetLocalAddress() { return context.Request.LocalEndPoint.Address.ToString(); }
        public override int GetLocalPort() { return context.Request.LocalEndPoint.Port; }
        public override string GetServerName() { return context.Request.Url.Host; }

        public override string GetKnownRequestHeader(int index)
        {
            return context.Request.Headers[GetKnownRequestHeaderName(index)];
        }

        public override string GetUnknownRequestHeader(string name) { return context.Request.Headers[name]; }

        public override string[][] GetUnknownRequestHeaders()
        {
            var headers = new List<string[]>();
            foreach (string name in context.Request.Headers.AllKeys)
            {
                if (GetKnownRequestHeaderIndex(name) < 0) headers.Add(new[] { name, context.Request.Headers[name] });
            }
            return headers.ToArray();
        }

        public override bool IsEntireEntityBodyIsPreloaded() { return false; }
        public override byte[] GetPreloadedEntityBody() { return new byte[0]; }

        public override int ReadEntityBody(byte[] buffer, int size)
        {
            return context.Request.HasEntityBody ? context.Request.InputStream.Read(buffer, 0, size) : 0;
        }

        public override void SendStatus(int statusCode, string statusDescription)
        {
            context.Response.StatusCode = statusCode;
            context.Response.StatusDescription = statusDescription;
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            if (index == HeaderContentLength) context.Response.ContentLength64 = long.Parse(value);
            else if (index != HeaderTransferEncoding && index != HeaderConnection) SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            context.Response.Headers.Add(name, value);
        }

        public override void SendResponseFromMemory(byte[] data, int length) { output.Write(data, 0, length); }

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (FileStream f = File.OpenRead(filename))
            {
                f.Seek(offset, SeekOrigin.Begin);
                byte[] data = new byte[length < 0 ? f.Length - offset : length];
                int n = f.Read(data, 0, data.Length);
                output.Write(data, 0, n);
            }
        }

        public override void SendResponseFromFile(IntPtr handle, long offset, long length) { throw new NotSupportedException(); }
        public override void FlushResponse(bool finalFlush) { output.Flush(); }
        public override void EndOfRequest() { context.Response.Close(); }
    }
}
