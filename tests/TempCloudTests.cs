using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using WebReports.Tests;
using Xunit;

/// <summary>
/// The UI site (DashSite's source and reports) whose temp files go to a cloud store: General.TempCloudService and the
/// Web.config's ConfigPath name an Azure storage account whose blob service is stubs/BlobService, run in this process.
/// </summary>
public sealed class CloudSite : DashSite
{
    public static readonly string Blobs = Path.Combine(Path.GetTempPath(), "wrblobs-" + Guid.NewGuid().ToString("N"));
    public static readonly string Service = StartService();

    public CloudSite() : base(root =>
    {
        string fn = Path.Combine(root, "Config/WebReports.xml");
        File.WriteAllText(fn, File.ReadAllText(fn).Replace("<General>", "<General><TempCloudService>" + Service + "</TempCloudService>"));
        fn = Path.Combine(root, "Web.config");
        File.WriteAllText(fn, File.ReadAllText(fn).Replace("<appSettings>", "<appSettings><add key=\"ConfigPath\" value=\"" + Service + "\" />"));
    }) { }

    static string StartService()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        Directory.CreateDirectory(Path.Combine(Blobs, "dev", "config"));
        File.WriteAllText(Path.Combine(Blobs, "dev", "config", "Other.xml"), "<WebReportsConfig />");
        new Thread(() => Stubs.BlobService.Main(new[] { port.ToString(), Blobs })) { IsBackground = true }.Start();
        Thread.Sleep(300);
        return "DefaultEndpointsProtocol=http;AccountName=dev;AccountKey=" + Convert.ToBase64String(Encoding.UTF8.GetBytes("stand-in key"))
            + ";BlobEndpoint=http://127.0.0.1:" + port + "/dev";
    }

    /// <summary>Removes the site's own copy of a temp file, as on a server that did not write it; gives its blob's bytes.</summary>
    public byte[] DropLocalCopy(string name)
    {
        foreach (string f in Directory.GetFiles(Path.Combine(Host.Root, "Temp"), name))
            File.Delete(f);
        return File.ReadAllBytes(Path.Combine(Blobs, "dev", "temp", name));
    }
}

/// <summary>Temp files through the cloud store: the admin's Test button, a run's export, a report download, an uploaded image.</summary>
public class TempCloudTests : IClassFixture<CloudSite>
{
    readonly CloudSite site;
    public TempCloudTests(CloudSite site) { this.site = site; }

    [Fact]
    public void TestButtonAnswersForTheStore()
    {
        // the button leaves the value tested in the session's settings: the store's own last
        var s3 = site.Call("Controls.AdminGeneralMainCtrl.TestTempCloudService", "AccessKey=a;SecretKey=b;Bucket=c");
        Assert.Contains("No Amazon S3 client", (string)s3["messageText"]);
        var ok = site.Call("Controls.AdminGeneralMainCtrl.TestTempCloudService", CloudSite.Service);
        Assert.False((bool)ok["isError"] || ok["isMessage"] != null, ok.ToString());
        Assert.Contains(">Other.xml<", Encoding.UTF8.GetString(Get("Admin.aspx"))); // the config files the store keeps
    }

    [Fact]
    public void ExportDownloadAndImageComeBackFromTheStore()
    {
        string reportData = (string)site.Value("Client.BaseExecuteCtrl.LoadCallback", "Sales\\Customers", "html", false, true, "")["Data"]["ReportData"];
        string id = (string)site.Value("Callbacks.Execute.StartExecute", reportData, "", "", null, "csv", true, null, null, null, null)["ExecutionId"];
        string tempPath = WebReports.Api.Common.SymmetricCryptography.EncryptData("", false);
        for (int i = 0; i < 60 && (bool)site.Value("Callbacks.Execute.GetStatus", tempPath, id, true)["isExecuting"]; i++) Thread.Sleep(300);
        Assert.StartsWith("Alder,North", Encoding.UTF8.GetString(site.DropLocalCopy(id + ".csv")));
        var args = new JArray(new JObject { ["value"] = id }, new JObject { ["className"] = "Settings", ["value"] = new JObject { ["SessionNum"] = site.SessionNum, ["Language"] = "en-us" }.ToString() });
        Assert.StartsWith("Alder,North", site.Send("Callbacks.Execute.TransmitExecution.ajax", "application/json", Encoding.UTF8.GetBytes(new JObject { ["args"] = args }.ToString()), out _));

        string package = (string)site.Value("Callbacks.DownloadReportFile.Prepare", "Sales/Orders");
        string wr = Directory.GetFiles(Path.Combine(CloudSite.Blobs, "dev", "temp"), "Orders_*.wr").Single();
        site.DropLocalCopy(Path.GetFileName(wr));
        Assert.StartsWith("<Report Name=\"Sales/Orders\"", site.Send("DownloadReportFile.aspx?p=" + Uri.EscapeDataString(package) + "&l=en-us&bt=Chrome", null, null, out _));

        byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");
        string b = "----wr" + Guid.NewGuid().ToString("N");
        var body = new MemoryStream();
        Action<string> w = t => { var x = Encoding.UTF8.GetBytes(t); body.Write(x, 0, x.Length); };
        w("--" + b + "\r\nContent-Disposition: form-data; name=\"Settings\"\r\n\r\n{\"SessionNum\":\"" + site.SessionNum + "\",\"Language\":\"en-us\"}\r\n");
        w("--" + b + "\r\nContent-Disposition: form-data; name=\"Type\"\r\n\r\nimage\r\n");
        w("--" + b + "\r\nContent-Disposition: form-data; name=\"file\"; filename=\"dot.png\"\r\nContent-Type: image/png\r\n\r\n");
        body.Write(png, 0, png.Length);
        w("\r\n--" + b + "--\r\n");
        string src = site.Send("FileUploadHandler.aspx", "multipart/form-data; boundary=" + b, body.ToArray(), out var uploaded).Split('\r', '\n')[0];
        Assert.Equal(HttpStatusCode.Created, uploaded.StatusCode);
        string image = Directory.GetFiles(Path.Combine(CloudSite.Blobs, "dev", "temp"), "img_*.png").Single();
        Assert.Equal(png, site.DropLocalCopy(Path.GetFileName(image)));
        Assert.Equal(png, Get(src));
    }

    /// <summary>A page as a browser asks for it (the admin page reads the User-Agent).</summary>
    byte[] Get(string path)
    {
        var request = (HttpWebRequest)WebRequest.Create(site.Host.BaseUrl + path);
        request.UserAgent = "Mozilla/5.0";
        using (var response = request.GetResponse())
        using (var got = new MemoryStream())
        {
            response.GetResponseStream().CopyTo(got);
            return got.ToArray();
        }
    }
}
