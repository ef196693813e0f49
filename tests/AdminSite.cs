using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

/// <summary>
/// The built UI site served from a temporary folder (links to the site's files, its own copy of Config/) by the
/// xsp4 stand-in, with a UI session opened as the home page opens it; AJAX calls carry its session number.
/// </summary>
public sealed class AdminSite : IDisposable
{
    readonly Process process;
    readonly HttpClient client;
    public readonly string Root;
    public readonly string SessionNum;

    public AdminSite()
    {
        string repo = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(repo, "WebReports.slnx")))
            repo = Path.GetDirectoryName(repo);
        string site = Path.Combine(repo, "sites/WebReportsUI");
        Root = Path.Combine(Path.GetTempPath(), "wradmin" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Root);
        foreach (string entry in Directory.GetFileSystemEntries(site).Where(e => Path.GetFileName(e) != "Config"))
            Process.Start("ln", string.Format("-s \"{0}\" \"{1}\"", entry, Path.Combine(Root, Path.GetFileName(entry)))).WaitForExit();
        Process.Start("cp", string.Format("-r \"{0}\" \"{1}\"", Path.Combine(site, "Config"), Root)).WaitForExit();
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        process = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" -root \"{1}\" -port {2} -address 127.0.0.1",
            Path.Combine(repo, "stubs/WebHost/bin/Debug/WebHost.exe"), Root, port)) { UseShellExecute = false, RedirectStandardOutput = true });
        process.StandardOutput.ReadLine();
        client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri("http://127.0.0.1:" + port + "/"), Timeout = TimeSpan.FromMinutes(2) };
        string home = client.GetStringAsync("LanvalinHome.aspx").Result;
        SessionNum = Regex.Match(home, "data-sessionnum=\"([^\"]+)\"").Groups[1].Value;
    }

    /// <summary>The setup config as the site stores it.</summary>
    public string Config { get { return File.ReadAllText(Path.Combine(Root, "Config/WebReports.xml")); } }

    /// <summary>An AJAX call as the client posts it: plain values as they are, objects as {"className", JSON value}.</summary>
    public JObject Call(string classAndMethod, params object[] args)
    {
        var list = new JArray(args.Select(a => a is Tuple<string, object> o
            ? new JObject { ["className"] = o.Item1, ["value"] = JToken.FromObject(o.Item2).ToString() }
            : new JObject { ["value"] = a == null ? null : JToken.FromObject(a) }));
        list.Add(new JObject { ["className"] = "Settings", ["value"] = new JObject { ["SessionNum"] = SessionNum, ["Language"] = "en-us" }.ToString() });
        var content = new StringContent(new JObject { ["args"] = list }.ToString(), Encoding.UTF8, "application/json");
        return JObject.Parse(client.PostAsync(classAndMethod + ".ajax", content).Result.Content.ReadAsStringAsync().Result);
    }

    public static Tuple<string, object> Obj(string className, object value) { return Tuple.Create(className, value); }

    public void Dispose()
    {
        client.Dispose();
        if (!process.HasExited)
            process.Kill();
        process.Dispose();
        Directory.Delete(Root, true);
    }
}
