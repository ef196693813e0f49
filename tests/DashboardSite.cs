using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;
using WebReports.Tests;

/// <summary>
/// The UI site (a copy) with the geocoding stand-in (stubs/Geocoder) running in this process and the site's config
/// pointing Google map geocoding at it; AJAX calls carry the session the home page opens.
/// </summary>
public sealed class DashboardSite : IDisposable
{
    public readonly SiteHost Host;
    readonly CookieContainer cookies = new CookieContainer();
    readonly string sessionNum;

    public DashboardSite()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        new Thread(() => Stubs.Geocoder.Main(new[] { port.ToString(), System.IO.Path.Combine(WebReports.Tests.SiteHost.Repo, "tests/geocoder-places.tsv") })) { IsBackground = true }.Start();
        Host = new SiteHost("sites/WebReportsUI", root =>
        {
            string file = Path.Combine(root, "Config/WebReports.xml");
            File.WriteAllText(file, File.ReadAllText(file).Replace("<General>", "<General><GoogleMapGeocodeUrl>http://127.0.0.1:" + port
                + "/maps/api/geocode/json</GoogleMapGeocodeUrl><GoogleMapGeocodeAPIKey>test-key</GoogleMapGeocodeAPIKey>"));
        });
        sessionNum = Regex.Match(Send("LanvalinHome.aspx", null), "data-sessionnum=\"([^\"]+)\"").Groups[1].Value;
    }

    string Send(string path, string body)
    {
        var request = (HttpWebRequest)WebRequest.Create(Host.BaseUrl + path);
        request.Method = body == null ? "GET" : "POST";
        request.CookieContainer = cookies;
        if (body != null)
        {
            request.ContentType = "application/json";
            using (var writer = new StreamWriter(request.GetRequestStream())) writer.Write(body);
        }
        WebResponse response;
        try { response = request.GetResponse(); }
        catch (WebException e) when (e.Response != null) { response = e.Response; }
        using (response)
        using (var reader = new StreamReader(response.GetResponseStream())) return reader.ReadToEnd();
    }

    /// <summary>An AJAX call as the client posts it: objects as {"className", JSON text}, plain values as they are.</summary>
    public JObject Call(string classAndMethod, params object[] args)
    {
        var list = new JArray(args.Select(a => a is JObject o
            ? new JObject { ["className"] = (string)o["className"], ["value"] = o["value"].ToString() }
            : new JObject { ["value"] = JToken.FromObject(a) }));
        list.Add(new JObject { ["className"] = "Settings", ["value"] = new JObject { ["SessionNum"] = sessionNum, ["Language"] = "en-us" }.ToString() });
        string body = Send(classAndMethod + ".ajax", new JObject { ["args"] = list }.ToString());
        try { return JObject.Parse(body); }
        catch (Newtonsoft.Json.JsonException) { throw new Exception(classAndMethod + ": " + body); }
    }

    public void Dispose() { Host.Dispose(); }
}
