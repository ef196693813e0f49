using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace WebReports.Tests
{
    /// <summary>Runs made on the synchronous scheduler host (General.IsExecuteRemotely), against a scheduler service the test starts.</summary>
    [Collection("WebService")]
    public sealed class RemoteExecutionTests : IDisposable
    {
        private readonly WebServiceSite site;
        private readonly Process scheduler;
        private readonly string dir = Path.Combine(Path.GetTempPath(), "remote" + Guid.NewGuid().ToString("N"));
        private readonly int port;

        public RemoteExecutionTests(WebServiceSite site)
        {
            this.site = site;
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "eWebReportsScheduler.xml"), $"<eWebReportScheduler><host>127.0.0.1</host><port>{port}</port><poll_seconds>1</poll_seconds></eWebReportScheduler>");
            string exe = Path.Combine(SiteHost.Repo, "001_eWebReportsScheduler/bin/Debug/eWebReportsScheduler.exe");
            scheduler = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" -forcenotservice") { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true });
            scheduler.OutputDataReceived += (s, e) => { };
            scheduler.BeginOutputReadLine();
            for (int i = 0; ; i++, Thread.Sleep(200))
                try { new TcpClient("127.0.0.1", port).Close(); break; } catch (SocketException) when (i < 100) { }
        }

        public void Dispose()
        {
            if (!scheduler.HasExited) scheduler.Kill();
            scheduler.WaitForExit();
            Directory.Delete(dir, true);
        }

        [Fact]
        public void RestRunIsMadeOnSynchronousHost()
        {
            string q = "?sid=" + site.NewSession();
            site.Rest("PATCH", "Settings/General/IsExecuteRemotely" + q, new { Value = "true" }, HttpStatusCode.NoContent);
            site.Rest("PATCH", "Settings/General/SynchronousRemotingHost" + q, new { Value = "127.0.0.1:" + port }, HttpStatusCode.NoContent);
            var body = new { ReportPath = "Sales/Customers", DataType = "Data" };
            string csv = (string)site.Rest("POST", "Reports/Execute/Csv" + q, body, HttpStatusCode.OK)["ExecuteData"];
            Assert.Contains("Alder", csv);
            // The host ran it: the output is the file it wrote, and its job (synchronous, done) waits for a flush.
            Assert.Equal(csv, File.ReadAllText(Directory.GetFiles(Path.Combine(dir, "output"), "*.csv").Single()));
            string job = File.ReadAllText(Directory.GetFiles(Path.Combine(dir, "jobs"), "*.xml").Single());
            Assert.Contains("Completed", job);

            scheduler.Kill();
            scheduler.WaitForExit();
            Assert.Equal("Connection refused", (string)site.Rest("POST", "Reports/Execute/Csv" + q, body, HttpStatusCode.InternalServerError)["reason"]);
        }
    }
}
