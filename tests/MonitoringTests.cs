using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using WebReports.Api.Common;
using WebReports.Api.SqlUtils;
using Xunit;

namespace WebReports.Tests
{
    public class MonitoringTests
    {
        private static DataTable Rows(string dbFile, string sql, string host = null)
        {
            var handler = new DbSqlHandler(DbObjectFactory.DataSourceType.SQLite, "Data Source=" + dbFile + ";Version=3;");
            handler.Stmt = sql;
            handler.SqlParams.Add(DbObjectFactory.GetParameter(DbObjectFactory.DataSourceType.SQLite, "@host", host));
            return handler.ExecuteReadCmd().Tables[0];
        }

        /// <summary>Starts Monitoring.exe under mono-service from a copy of its build with the given settings; returns its folder.</summary>
        private static string StartService(MonitoringHost host, string extraction, string webAppUri, string appPath = "")
        {
            string dir = Path.Combine(host.Dir, "service");
            MonitoringHost.Copy(Path.Combine(SiteHost.Repo, "009_Monitoring", "bin", MonitoringHost.Configuration), dir);
            string config = Path.Combine(dir, "Monitoring.exe.config");
            File.WriteAllText(config, File.ReadAllText(config).Replace("\"60\"", "\"" + extraction + "\"").Replace("\"15\"", "\"1\"").Replace("http://127.0.0.1:8080/", webAppUri).Replace("../../../sites/WebReportsUI", appPath));
            Process.Start(new ProcessStartInfo("mono-service", "-l:lock Monitoring.exe") { WorkingDirectory = dir, UseShellExecute = false }).WaitForExit();
            return dir;
        }

        private static void StopService(string dir)
        {
            string lockFile = Path.Combine(dir, "lock");
            if (File.Exists(lockFile)) Process.GetProcessById(int.Parse(File.ReadAllText(lockFile).Trim())).Kill();
        }

        private static bool WaitFor(Func<bool> done, int seconds)
        {
            for (int i = 0; i < seconds * 2 && !done(); i++) Thread.Sleep(500);
            return done();
        }

        [Fact]
        public void Service_PullsTheSchedulersAndTheWebAppsAuditAndStatistics_PastAnUnreachableApp()
        {
            using (var host = new MonitoringHost())
            {
                // A scheduler, named by the engine config that lanvalinAppPath points at.
                int schedulerPort = MonitoringHost.FreePort();
                string schedulerDir = Path.Combine(host.Dir, "scheduler"), engine = Path.Combine(host.Dir, "engine");
                Directory.CreateDirectory(schedulerDir);
                Directory.CreateDirectory(Path.Combine(engine, "Config"));
                File.WriteAllText(Path.Combine(schedulerDir, "eWebReportsScheduler.xml"), "<eWebReportScheduler><host>127.0.0.1</host><port>" + schedulerPort + "</port></eWebReportScheduler>");
                File.WriteAllText(Path.Combine(engine, "Config", "WebReports.xml"), "<WebReportsConfig><General><ScheduleRemotingHost>127.0.0.1:" + schedulerPort + "</ScheduleRemotingHost><SynchronousRemotingHost /></General></WebReportsConfig>");
                var scheduler = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(SiteHost.Repo, "001_eWebReportsScheduler", "bin", MonitoringHost.Configuration, "eWebReportsScheduler.exe") + "\" -forcenotservice") { WorkingDirectory = schedulerDir, UseShellExecute = false, RedirectStandardOutput = true });
                scheduler.BeginOutputReadLine();

                string url = host.StartSite(), siteDb = Path.Combine(host.Site.Root, "Monitoring", "Monitoring.sqlite");
                var audit = new SystemAudit(siteDb);
                audit.Write("DesignReport", "u1", "c1", "r1", 2);
                audit.Write("ChartCtrl", "u2", "c1", null, -1);
                string dir = StartService(host, "1", "http://127.0.0.1:" + MonitoringHost.FreePort() + "/," + url, engine);
                try
                {
                    string db = Path.Combine(dir, "Monitoring.sqlite"), web = url.TrimEnd('/'), ofWeb = " WHERE auditId IN (SELECT auditId FROM Audit WHERE hostId = @host)";
                    Assert.True(WaitFor(() => Rows(db, "SELECT * FROM ReportDetail" + ofWeb, web).Rows.Count > 0, 100), File.ReadAllText(Path.Combine(dir, "Monitoring.log")));
                    DataTable rows = Rows(db, "SELECT auditId, transactionType, userId FROM Audit WHERE hostId = @host ORDER BY userId", web);
                    Assert.Equal(new[] { "u1", "u2" }, rows.Rows.Cast<DataRow>().Select(r => (string)r["userId"]));
                    Assert.Equal(new[] { "DesignReport", "ChartCtrl" }, rows.Rows.Cast<DataRow>().Select(r => (string)r["transactionType"]));
                    Assert.Equal(2, Rows(db, "SELECT DISTINCT auditId FROM ExecutionDetail" + ofWeb, web).Rows.Count);
                    Assert.Equal("r1", Rows(db, "SELECT reportId FROM ReportDetail" + ofWeb, web).Rows[0][0]);
                    Assert.Contains("WorkingSetMB", Rows(db, "SELECT type FROM SystemStatistics WHERE hostId = @host", web).Rows.Cast<DataRow>().Select(r => r[0]));
                    // The extract moved the rows out of the web app's store.
                    Assert.Equal(0, Rows(siteDb, "SELECT * FROM Audit").Rows.Count);
                    Assert.Contains("ConnectFailure", File.ReadAllText(Path.Combine(dir, "Monitoring.log")));
                    Assert.Contains("JobCount", Rows(db, "SELECT type FROM SystemStatistics WHERE hostId = @host", "127.0.0.1:" + schedulerPort).Rows.Cast<DataRow>().Select(r => r[0]));
                    string workingSet = "SELECT value FROM SystemStatistics WHERE hostId = @host AND type = 'WorkingSet'";
                    Assert.True(long.Parse(Rows(db, workingSet, "127.0.0.1:" + schedulerPort).Rows[0][0].ToString()) > 0);
                }
                finally { StopService(dir); scheduler.Kill(); }
            }
        }

        [Fact]
        public void Service_WithABadInterval_LogsAndStopsItself()
        {
            using (var host = new MonitoringHost())
            {
                string dir = StartService(host, "hourly", "http://127.0.0.1:1/");
                try
                {
                    string log = Path.Combine(dir, "Monitoring.log");
                    Assert.True(WaitFor(() => File.Exists(log) && File.ReadAllText(log).Contains("Monitoring Service stopped."), 30));
                    Assert.Contains("Monitoring Service Error on: Input string was not in a correct format.", File.ReadAllText(log));
                }
                finally { StopService(dir); }
            }
        }

        [Fact]
        public void Service_WithNoWebApp_LogsTheRunsErrorAndKeepsRunning()
        {
            using (var host = new MonitoringHost())
            {
                string dir = StartService(host, "1", "");
                try
                {
                    string log = Path.Combine(dir, "Monitoring.log");
                    Assert.True(WaitFor(() => File.Exists(log) && File.ReadAllText(log).Contains("Monitoring Service Error on: Invalid URI"), 100));
                    Assert.False(Process.GetProcessById(int.Parse(File.ReadAllText(Path.Combine(dir, "lock")).Trim())).HasExited);
                }
                finally { StopService(dir); }
            }
        }

        [Fact]
        public void Resources_ServeCssScriptsAndImages_AndTheirErrorBodies()
        {
            using (var host = new MonitoringHost())
            {
                string url = host.StartSite();
                using (var css = MonitoringHost.Get(url + "WrCssResource.axd?type=WebAdmin&themeFolder=Themes/Blue"))
                {
                    Assert.Equal("text/css", css.ContentType.Split(';')[0]);
                    Assert.Equal(".wr-common{color:red;background:url(Themes/Blue/bg.png);}.wr-custom{margin:0;}", MonitoringHost.Text(css));
                }
                Assert.Equal("Error loading CSS; unable to continue properly", MonitoringHost.Text(MonitoringHost.Get(url + "WrCssResource.axd?type=Other")));

                Assert.Equal("var wrSample = 1;", MonitoringHost.Text(MonitoringHost.Get(url + "WrScriptResource.axd?s=Sample")).Trim());
                Assert.Equal("alert('Error loading script; unable to continue properly');", MonitoringHost.Text(MonitoringHost.Get(url + "WrScriptResource.axd?s=Sample,Missing")));

                string images = Path.Combine(host.Dir, "temp");
                Directory.CreateDirectory(images);
                File.WriteAllBytes(Path.Combine(images, "chart.png"), new byte[] { 137, 80, 78, 71, 1, 2, 3 });
                string t = Uri.EscapeDataString(SymmetricCryptography.EncryptData(images + "/"));
                using (var image = MonitoringHost.Get(url + "WrImageResource.axd?t=" + t + "&f=" + Uri.EscapeDataString(SymmetricCryptography.EncryptData("chart.png"))))
                using (var body = new MemoryStream())
                {
                    Assert.Equal("image/png", image.ContentType);
                    image.GetResponseStream().CopyTo(body);
                    Assert.Equal(new byte[] { 137, 80, 78, 71, 1, 2, 3 }, body.ToArray());
                }
                Assert.Equal("Error loading image; unable to continue properly", MonitoringHost.Text(MonitoringHost.Get(url + "WrImageResource.axd?t=" + t + "&f=" + Uri.EscapeDataString(SymmetricCryptography.EncryptData("chart")))));
            }
        }
    }
}
