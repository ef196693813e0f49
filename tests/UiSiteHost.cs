using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>The built UI site (sites/WebReportsUI) served on a free loopback port by the xsp4 stand-in (stubs/WebHost).</summary>
public sealed class UiSiteHost : IDisposable
{
    readonly Process process;
    public readonly string BaseUrl;
    public readonly string SiteRoot;
    public readonly HttpClient Client;

    public UiSiteHost()
    {
        string root = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "WebReports.slnx")))
            root = Path.GetDirectoryName(root);
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        SiteRoot = Path.Combine(root, "sites/WebReportsUI");
        var start = new ProcessStartInfo("mono", string.Format("\"{0}\" -root \"{1}\" -port {2} -address 127.0.0.1",
            Path.Combine(root, "stubs/WebHost/bin/Debug/WebHost.exe"), SiteRoot, port))
        { UseShellExecute = false, RedirectStandardOutput = true };
        process = Process.Start(start);
        process.StandardOutput.ReadLine(); // "Listening on ..."
        BaseUrl = "http://127.0.0.1:" + port + "/";
        Client = new HttpClient(new HttpClientHandler { UseCookies = true, CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(BaseUrl), Timeout = TimeSpan.FromMinutes(2) };
    }

    public string Get(string path, HttpStatusCode expected = HttpStatusCode.OK)
    {
        HttpResponseMessage response = Client.GetAsync(path).Result;
        string body = response.Content.ReadAsStringAsync().Result;
        if (response.StatusCode != expected)
            throw new Exception(string.Format("GET {0}: {1}\n{2}", path, response.StatusCode, body));
        return body;
    }

    /// <summary>An AJAX call as the client sends it: POST /&lt;Class&gt;.&lt;Method&gt;.ajax with {"args":[...]}.</summary>
    public string Ajax(string classAndMethod, string argsJson)
    {
        var content = new StringContent("{\"args\":" + argsJson + "}", Encoding.UTF8, "application/json");
        return Client.PostAsync(classAndMethod + ".ajax", content).Result.Content.ReadAsStringAsync().Result;
    }

    public void Dispose()
    {
        Client.Dispose();
        if (!process.HasExited)
            process.Kill();
        process.Dispose();
    }
}
