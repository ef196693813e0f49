using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using WebReports.Tests;

/// <summary>The UI site (a copy, see SiteHost) with the admin session the admin page opens; AJAX calls carry it.</summary>
public sealed class AdminSite : IDisposable
{
    public const string Pg = "Host=127.0.0.1;Database=wrtest;Username=wrtest;Password=wrtest";
    /// <summary>The seed's PostgreSQL source (id 1), its two tables as data objects, a role limited to one of them.</summary>
    public readonly SiteHost Host;
    readonly CookieContainer cookies = new CookieContainer();
    public readonly string SessionNum;
    /// <summary>The admin page as it opened (its session is the admin session the calls use).</summary>
    public readonly string AdminPage;

    public AdminSite() : this(null) { }

    /// <summary>setup: more done to the copy's root (reports, settings) before the site starts.</summary>
    internal AdminSite(Action<string> setup)
    {
        Host = new SiteHost("sites/WebReportsUI", root => { Setup(root); setup?.Invoke(root); });
        AdminPage = Send("GET", "Admin.aspx", null);
        SessionNum = Regex.Match(AdminPage, "data-sessionnum=\"([^\"]+)\"").Groups[1].Value;
    }

    static void Setup(string root)
    {
        string fn = Path.Combine(root, "Config/WebReports.xml");
        File.WriteAllText(fn, File.ReadAllText(fn).Replace("</WebReportsConfig>",
            "<DataSources><DataSource Id=\"1\" Name=\"Seed\" DbType=\"postgres\"><DataConnStr>" + Pg + "</DataConnStr></DataSource></DataSources><Entities>" +
            string.Concat(new[] { "customers", "orders" }.Select(t => "<Entity Id=\"" + t + "\" Name=\"" + t + "\"><DbName>" + t + "</DbName><DataSourceId>1</DataSourceId></Entity>")) +
            "</Entities><Roles><Role Id=\"Sales\"><Security><DataObjects><DataObject Name=\"orders\" /></DataObjects><DataObjectRows>" +
            "<DataObjectRow ObjectName=\"orders\"><FilterString>amount &gt; 5</FilterString></DataObjectRow></DataObjectRows></Security></Role></Roles></WebReportsConfig>"));
    }

    /// <summary>The setup config as the site stores it.</summary>
    public string Config { get { return File.ReadAllText(Path.Combine(Host.Root, "Config/WebReports.xml")); } }

    string Send(string method, string path, string body)
    {
        var request = (HttpWebRequest)WebRequest.Create(Host.BaseUrl + path);
        request.Method = method;
        request.CookieContainer = cookies;
        request.UserAgent = "Mozilla/5.0";
        if (body != null)
        {
            request.ContentType = "application/json";
            using (var writer = new StreamWriter(request.GetRequestStream()))
                writer.Write(body);
        }
        WebResponse response;
        try { response = request.GetResponse(); }
        catch (WebException e) when (e.Response != null) { response = e.Response; }
        using (response)
        using (var reader = new StreamReader(response.GetResponseStream()))
            return reader.ReadToEnd();
    }

    /// <summary>A page's answer as it came (a run's file), in the admin session.</summary>
    public byte[] Fetch(string path)
    {
        var request = (HttpWebRequest)WebRequest.Create(Host.BaseUrl + path);
        request.CookieContainer = cookies;
        request.UserAgent = "Mozilla/5.0";
        using (var response = request.GetResponse())
        using (var answer = new MemoryStream())
        {
            response.GetResponseStream().CopyTo(answer);
            return answer.ToArray();
        }
    }

    /// <summary>An AJAX call as the client posts it: plain values as they are, objects (Obj) as {"className", JSON text} (a list: className ending in []).</summary>
    public JObject Call(string classAndMethod, params object[] args)
    {
        var list = new JArray(args.Select(a => a is Tuple<string, object> o
            ? new JObject { ["className"] = o.Item1.TrimEnd('[', ']'), ["value"] = JToken.FromObject(o.Item2).ToString(), ["isArray"] = o.Item1.EndsWith("[]") }
            : new JObject { ["value"] = a == null ? null : JToken.FromObject(a) }));
        list.Add(new JObject { ["className"] = "Settings", ["value"] = new JObject { ["SessionNum"] = SessionNum, ["Language"] = "en-us" }.ToString() });
        string body = Send("POST", classAndMethod + ".ajax", new JObject { ["args"] = list }.ToString());
        try { return JObject.Parse(body); }
        catch (Newtonsoft.Json.JsonException) { throw new Exception(classAndMethod + ": " + Regex.Match(body, "<h2 class=\"exceptionMessage.*?</div>", RegexOptions.Singleline).Value); }
    }

    public static Tuple<string, object> Obj(string className, object value) { return Tuple.Create(className, value); }

    public void Dispose() { Host.Dispose(); }
}
