using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Api.Scheduler;
using Xunit;

namespace WebReports.Tests
{
    /// <summary>The UI site's scheduling screens against a scheduler service started here (on the synchronous host too).</summary>
    public sealed class UiScheduleTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "uisched" + Guid.NewGuid().ToString("N"));
        private readonly Process scheduler;
        private readonly string host;
        private readonly SiteHost site;
        private readonly CookieContainer cookies = new CookieContainer();
        private string sessionNum;
        private readonly Stubs.SmtpServer smtp;

        public UiScheduleTests()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            host = "127.0.0.1:" + port;
            Directory.CreateDirectory(dir);
            smtp = new Stubs.SmtpServer(0, Path.Combine(dir, "mail"));
            smtp.Start();
            File.WriteAllText(Path.Combine(dir, "eWebReportsScheduler.xml"), $"<eWebReportScheduler><host>127.0.0.1</host><port>{port}</port><poll_seconds>1</poll_seconds><smtp_server>127.0.0.1</smtp_server><smtp_port>{smtp.Port}</smtp_port></eWebReportScheduler>");
            scheduler = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(SiteHost.Repo, "001_eWebReportsScheduler/bin/Debug/eWebReportsScheduler.exe") + "\" -forcenotservice")
                { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true });
            scheduler.OutputDataReceived += (s, e) => { };
            scheduler.BeginOutputReadLine();
            for (int i = 0; ; i++, Thread.Sleep(200))
                try { new TcpClient("127.0.0.1", port).Close(); break; } catch (SocketException) when (i < 100) { }
            site = new SiteHost("sites/WebReportsUI", root =>
            {
                Directory.CreateDirectory(Path.Combine(root, "Reports/Sales"));
                File.WriteAllText(Path.Combine(root, "Reports/Sales/Customers.wr"), "<Report Name=\"Sales/Customers\" ReportType=\"Advanced\"><Rows><Row SectionType=\"Detail\"><Cell Type=\"Data\" Text=\"Customers.name\" /></Row></Rows></Report>");
                File.WriteAllText(Path.Combine(root, "Reports/Sales/Orders.wr"), "<Report Name=\"Sales/Orders\" ReportType=\"Advanced\"><Sorts><Sort SortText=\"Orders.id\" AscendingFlag=\"true\" /></Sorts>"
                    + "<Rows><Row SectionType=\"Detail\"><Cell Type=\"Data\" Text=\"Orders.id\" /><Cell Type=\"Data\" Text=\"Orders.amount\" /></Row></Rows></Report>");
                File.WriteAllText(Path.Combine(root, "Reports/Sales/ByRegion.wr"), "<Report Name=\"Sales/ByRegion\" ReportType=\"Advanced\"><Filters><Filter FilterText=\"Customers.region\" Operator=\"EqualTo\">"
                    + "<Value>@Region@</Value></Filter></Filters><Rows><Row SectionType=\"Detail\"><Cell Type=\"Data\" Text=\"Customers.name\" /></Row></Rows></Report>");
                string ws = File.ReadAllText(Path.Combine(SiteHost.Repo, "sites/WebServiceApi/Config/WebReports.xml"));
                string fn = Path.Combine(root, "Config/WebReports.xml");
                File.WriteAllText(fn, File.ReadAllText(fn).Replace("</WebReportsConfig>", ws.Substring(ws.IndexOf("<DataSources>")))
                    .Replace("</WebReportsConfig>", "<Parameters><Parameter Id=\"Region\"><PromptText>Region?</PromptText><Value>North</Value></Parameter></Parameters></WebReportsConfig>"));
                File.WriteAllText(fn, File.ReadAllText(fn).Replace("</General>", "<UseExecutionCache>true</UseExecutionCache><IsEnableScheduling>true</IsEnableScheduling><IsShowScheduleReportsManager>true</IsShowScheduleReportsManager>" +
                    "<IsShowScheduleReports>true</IsShowScheduleReports>" +
                    "<ScheduleManagerViewLevel>ControlPanel</ScheduleManagerViewLevel><SynchronousRemotingHost>" + host + "</SynchronousRemotingHost><ScheduleRemotingHost>" + host + "</ScheduleRemotingHost></General>"));
            });
            sessionNum = Regex.Match(Send("Admin.aspx", null), "data-sessionnum=\"([^\"]+)\"").Groups[1].Value;
        }

        public void Dispose()
        {
            site.Dispose();
            scheduler.Kill();
            scheduler.WaitForExit();
            smtp.Stop();
            Directory.Delete(dir, true);
        }

        private string Send(string path, string body)
        {
            var request = (HttpWebRequest)WebRequest.Create(site.BaseUrl + path);
            request.CookieContainer = cookies;
            request.UserAgent = "Mozilla/5.0";
            if (body != null)
            {
                request.Method = "POST";
                request.ContentType = "application/json";
                byte[] data = Encoding.UTF8.GetBytes(body);
                using (Stream s = request.GetRequestStream()) s.Write(data, 0, data.Length);
            }
            WebResponse response;
            try { response = request.GetResponse(); }
            catch (WebException e) when (e.Response != null) { response = e.Response; }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
                return reader.ReadToEnd();
        }

        /// <summary>An AJAX call as the client posts it, with the session's settings last.</summary>
        private JObject Call(string classAndMethod, params object[] args)
        {
            var list = new JArray(args.Select(a => a is JObject o && o["className"] != null ? o : new JObject { ["value"] = a == null ? JValue.CreateNull() : JToken.FromObject(a) }));
            list.Add(new JObject { ["className"] = "Settings", ["value"] = new JObject { ["SessionNum"] = sessionNum, ["Language"] = "en-us" }.ToString() });
            return JObject.Parse(Send((classAndMethod.StartsWith("Callbacks.") || classAndMethod.StartsWith("Client.") ? "" : "Controls.") + classAndMethod + ".ajax", new JObject { ["args"] = list }.ToString()));
        }

        /// <summary>A job as the web side's scheduler posts it to the synchronous host.</summary>
        private string AddJob(string name, bool immediate)
        {
            var pageInfo = new PageInfo { SetupData = new SetupData() };
            pageInfo.SetupData.General.SynchronousRemotingHost = host;
            pageInfo.ReportObjectFactory.Active = new Report(pageInfo) { Name = "Sales\\Customers", Rows = { new Row { Cells = { new Cell { Text = "Nowhere.col", Type = CellType.Data } } } } };
            var schedule = new ReportSchedule(pageInfo);
            var info = schedule.CreateScheduleInfo(immediate ? "once" : "daily", true);
            info.ScheduleName = name;
            info.IsImmediate = immediate;
            info.RangeStartDate = new NodaTime.LocalDate(2030, 1, 7);
            new ReportScheduler(pageInfo, true).AddReport(schedule, out string jobId, out int hostIdx);
            return jobId;
        }

        /// <summary>An object argument as the client posts it: its class and its JSON text.</summary>
        private static JObject Obj(string className, object value) => new JObject { ["className"] = className, ["value"] = JToken.FromObject(value).ToString() };

        /// <summary>The lines of the file attached to the one mail the SMTP stand-in received (waits for it).</summary>
        private string[] MailedLines()
        {
            string mail = Path.Combine(dir, "mail");
            for (int i = 0; i < 100 && (!Directory.Exists(mail) || Directory.GetFiles(mail).Length == 0); i++) Thread.Sleep(200);
            return AttachedLines(File.ReadAllText(Directory.GetFiles(mail).Single()));
        }

        private static string[] AttachedLines(string mail)
        {
            var attachment = Regex.Match(mail, "content-disposition: attachment[^\r\n]*\r?\n\r?\n([A-Za-z0-9+/=\r\n]+)", RegexOptions.IgnoreCase);
            return Encoding.UTF8.GetString(Convert.FromBase64String(attachment.Groups[1].Value)).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        }

        [Fact]
        public void ManagerListsDeletesAndFlushesJobs_EmailNowDialogLoads()
        {
            string daily = AddJob("Nightly sales", false), now = AddJob("Sales now", true);
            string html = (string)Call("ScheduleReportManagerCtrl.LoadCallback")["value"]["Html"];
            Assert.Contains("Nightly sales", html);
            Assert.Contains("data-jobid=\"" + daily + "\"", html);
            Assert.Contains("data-synchronous=\"1\"", html);
            Assert.Contains(host, html);

            // the immediate job runs (its report fails: status Error) and a flush removes it
            for (int i = 0; i < 50 && !Regex.IsMatch((string)Call("ScheduleReportManagerCtrl.ReloadCallback", false)["value"]["gridHtml"], "data-jobid=\"" + now + "\"[^>]*>(?:(?!</tr>).)*Error", RegexOptions.Singleline); i++)
                Thread.Sleep(200);
            string flushed = (string)Call("ScheduleReportManagerCtrl.ReloadCallback", true)["value"]["gridHtml"];
            Assert.DoesNotContain(now, flushed);
            Assert.Contains(daily, flushed);

            Assert.True((bool)Call("ScheduleReportManagerCtrl.DeleteCallback", Guid.NewGuid().ToString(), 0, true)["isError"]);
            Assert.DoesNotContain(daily, (string)Call("ScheduleReportManagerCtrl.DeleteCallback", daily, 0, true)["value"]["gridHtml"]);

            Assert.Contains("ScheduleEmailNowToInput", (string)Call("ScheduleEmailNowCtrl.LoadCallback")["value"]["Html"]);
        }
    
        [Fact]
        public void EmailNowSchedulesAnImmediateRunThatIsMailed()
        {
            Assert.NotEqual(true, (bool?)Call("Callbacks.Execute.ScheduleImmediate", "Sales/Customers", "csv", "", null, "boss@example.com", null)["isError"]);
            string mail = Path.Combine(dir, "mail");
            for (int i = 0; i < 100 && (!Directory.Exists(mail) || Directory.GetFiles(mail).Length == 0); i++) Thread.Sleep(200);
            Assert.Contains("boss@example.com", File.ReadAllText(Directory.GetFiles(mail).Single()));
            // a report that isn't stored is refused with a message
            Assert.True((bool)Call("Callbacks.Execute.ScheduleImmediate", "Sales/Missing", "csv", "", null, "boss@example.com", null)["isMessage"]);
        }

        [Fact]
        public void EmailNowWithoutFilterValuesMailsTheReportsRows()
        {
            Assert.NotEqual(true, (bool?)Call("Callbacks.Execute.ScheduleImmediateSimple", "Sales/Customers", "csv", null, null, "boss@example.com", null)["isError"]);
            Assert.Equal(new[] { "Alder", "Birch", "Cedar", "Damson" }, MailedLines().OrderBy(l => l));
        }

        [Fact]
        public void EmailNowWithParameterValuesMailsTheirRows()
        {
            var south = Obj("Client.ClientParameterValueList", new { Values = new[] { new { Name = "Region", Value = "South", DisplayValue = "South" } } });
            Assert.NotEqual(true, (bool?)Call("Callbacks.Execute.ScheduleImmediate", "Sales/ByRegion", "csv", "", south, "boss@example.com", null)["isError"]);
            Assert.Equal(new[] { "Birch" }, MailedLines());
        }

        /// <summary>An ExpressView of the North customers, saved as the designer saves it.</summary>
        private void SaveNorthView()
        {
            var view = new { Id = "", Name = "Sales\\North", Description = "", ExportType = "html", IncludeDetailRows = true, AllowOutputCsv = true, GroupByFields = new object[0],
                Columns = new[] { new { ColumnText = "Customers.name", Width = 80, AggType = 0 } }, Sorts = new[] { new { SortText = "Customers.name", IsAscending = true } },
                AllFilters = new[] { new { FilterText = "Customers.region", Operator = "EqualTo", Values = new[] { "North" } } }, AnyFilters = new object[0],
                TopNFilter = new { Direction = "Top", N = 0 }, Formatting = new { }, DataFormatting = new { }, ExportSettings = new { } };
            Call("ExpressViewDesignCtrl.SaveCallback", Obj("Client.ClientExpressView", view));
        }

        [Fact]
        public void EmailNowOfAnExpressViewMailsItsRows()
        {
            SaveNorthView();
            Assert.NotEqual(true, (bool?)Call("Callbacks.Execute.ScheduleImmediate", "Sales/North", "csv", "", null, "boss@example.com", null)["isError"]);
            Assert.Equal(new[] { "name", "Alder", "Cedar" }, MailedLines());
        }

        /// <summary>The schedule wizard on an ExpressView (no parameters step): scheduled now, the view's rows are mailed.</summary>
        [Fact]
        public void WizardOnAnExpressViewMailsItsRows()
        {
            SaveNorthView();
            var wizard = Call("ScheduleReportCtrl.LoadCallback", "Sales\\North", false)["value"];
            Assert.DoesNotContain("ScheduleParametersCtrl", (string)wizard["Html"]);
            var package = new { expressViewData = wizard["Data"]["expressViewData"], reportType = (int)wizard["Data"]["reportType"], reportName = "Sales\\North",
                scheduleName = "North now", exportType = "csv", cacheVisibility = "0", recurrencePattern = "once", isImmediate = true, scheduleTime = "2030-01-07T08:30:00",
                onceDate = "2030-01-07T00:00:00", rangeStartDate = "2030-01-07T00:00:00", isRangeNoEnd = true, isEmailOutput = true, isIncludeReportAttachment = true,
                emailTo = "boss@example.com", emailCc = "", emailBcc = "", emailReplyTo = "", emailSubject = "North", emailBody = "" };
            Assert.NotEqual(true, (bool?)Call("ScheduleReportCtrl.FinishCallback", Obj("Controls.ScheduleReportFinishPackage", package), null)["isError"]);
            Assert.Equal(new[] { "name", "Alder", "Cedar" }, MailedLines());
        }

        /// <summary>A batch report (its e-mail column from a SQL data object) scheduled now: each North or East address gets its own row, the summary address the list (a failed one too, also in LastError).</summary>
        [Fact]
        public void WizardBatchMailsEachAddressItsRowsAndASummary()
        {
            var mails = ScheduleMailBatch("Sales\\Mail", 0);
            Assert.Contains("RCPT TO:<alder@example.com>", mails[0]);
            Assert.Equal(new[] { "Alder" }, AttachedLines(mails[0]));
            Assert.Contains("RCPT TO:<cedar@example.com>", mails[1]);
            Assert.Equal(new[] { "Cedar" }, AttachedLines(mails[1]));
            Assert.Contains("RCPT TO:<lead@example.com>", mails[2]);
            Assert.Contains("cedar@example.com: sent, 1 rows", mails[2]);
            Assert.Contains("damson: failed", mails[2]); // an address that can't be mailed: in the summary and the job's LastError
            Assert.Contains("LastError=\"damson: ", File.ReadAllText(Directory.GetFiles(Path.Combine(dir, "jobs")).Single()));
        }

        /// <summary>A chained report as a batch: the addresses of its Mail part under the part's own filter (North), each mailed its rows of that part; the Orders part, which has no e-mail column, is left out.</summary>
        [Fact]
        public void WizardBatchOfAChainedReportMailsEachAddressItsPartsRows()
        {
            File.WriteAllText(Path.Combine(site.Root, "Reports/Sales/MailBoth.wr"), "<Report Name=\"Sales/MailBoth\" ReportType=\"Chained\"><Chained>{\"ReportItems\":["
                + "{\"Report\":\"Sales/Mail\",\"FilterValues\":[{\"DisplayName\":\"Mail.region\",\"Operator\":\"EqualTo\",\"AddFilterWhenMissing\":true,\"Values\":[{\"Value\":\"North\"}]}]},"
                + "{\"Report\":\"Sales/Orders\"}],\"Main\":{\"ReportNoDataAction\":0}}</Chained></Report>");
            var mails = ScheduleMailBatch("Sales\\MailBoth", 3);
            Assert.Equal(new[] { "Alder" }, AttachedLines(mails[0]));
            Assert.Equal(new[] { "Cedar" }, AttachedLines(mails[1]));
            Assert.DoesNotContain("damson", mails[2]);
        }

        /// <summary>
        /// Batch reports on, a SQL data object Mail with each customer's address (Damson's not one) and a report Sales/Mail on it; the report
        /// (North or East customers when not chained) scheduled now as a batch on Mail.email, with a summary to lead@; the mails once it ran.
        /// </summary>
        private string[] ScheduleMailBatch(string reportName, int reportType)
        {
            string fn = Path.Combine(site.Root, "Config/WebReports.xml");
            File.WriteAllText(fn, File.ReadAllText(fn).Replace("</General>", "<IsEmailScheduledReports>true</IsEmailScheduledReports><IsEnableBatchReports>true</IsEnableBatchReports></General>").Replace("</Entities>",
                "<Entity Id=\"mail\" Name=\"Mail\"><SqlStmt>SELECT name, region, CASE name WHEN 'Damson' THEN 'damson' ELSE lower(name) || '@example.com' END AS email FROM customers</SqlStmt><DataSourceId>1</DataSourceId><ObjectType>sql</ObjectType></Entity></Entities>"));
            File.WriteAllText(Path.Combine(site.Root, "Reports/Sales/Mail.wr"),
                "<Report Name=\"Sales/Mail\" ReportType=\"Advanced\"><Rows><Row SectionType=\"Detail\"><Cell Type=\"Data\" Text=\"Mail.name\" /></Row></Rows></Report>");
            sessionNum = Regex.Match(Send("Admin.aspx", null), "data-sessionnum=\"([^\"]+)\"").Groups[1].Value;
            var wizard = Call("ScheduleReportCtrl.LoadCallback", reportName, false)["value"];
            Assert.Contains("Run as Batch Report", (string)wizard["Html"]);
            var package = new { reportData = wizard["Data"]["reportData"], reportType, scheduleName = "Mail batch", exportType = "csv", cacheVisibility = "0",
                recurrencePattern = "once",
                isImmediate = true, scheduleTime = "2030-01-07T08:30:00", onceDate = "2030-01-07T00:00:00", rangeStartDate = "2030-01-07T00:00:00", isRangeNoEnd = true,
                filters = new { FilterGridInfo = "Mail.region|^|et|^|North|^|North|^|true|^|false|^|0|^|0|*{*}*|Mail.region|^|et|^|East|^|East|^|false|^|false|^|0|^|0" }, isEmailOutput = true, isIncludeReportAttachment = true,
                emailTo = "", emailCc = "", emailBcc = "", emailReplyTo = "", emailSubject = "Yours", emailBody = "",
                isBatchReport = true, batchEntity = "Mail", batchField = "email", batchEmailTo = "lead@example.com", batchEmailCc = "" };
            Assert.NotEqual(true, (bool?)Call("ScheduleReportCtrl.FinishCallback", Obj("Controls.ScheduleReportFinishPackage", package), null)["isError"]);
            Func<string> job = () => File.ReadAllText(Directory.GetFiles(Path.Combine(dir, "jobs")).Single());
            for (int i = 0; i < 100 && !job().Contains("Status=\"Completed\""); i++) Thread.Sleep(200);
            return Directory.GetFiles(Path.Combine(dir, "mail")).OrderBy(f => f).Select(File.ReadAllText).ToArray();
        }

        [Fact]
        public void EmailNowOfAChainedReportMailsBothReports()
        {
            Func<string, object[], object> item = (name, filters) => new { ReportName = name, FilterValues = new { Values = filters } };
            var south = new { Name = "Customers.region", Operator = "et", Values = new[] { "South" }, AddFilterWhenMissing = true };
            var chained = Obj("Client.ClientChainedReport", new { Id = "", Name = new { Name = "Sales\\Both" }, Description = new { Description = "" }, FilterPrompts = new { Values = new object[0] },
                ParameterPrompts = new { Values = new object[0] }, ReportItems = new[] { item("Sales\\Customers", new object[] { south }), item("Sales\\Orders", new object[0]) },
                Options = new { ExportType = "csv", AllowExportCsv = true, ReportNoDataRenderAction = "show" } });
            Assert.NotEqual(true, (bool?)Call("Callbacks.Execute.ScheduleChainedImmediate", chained, "csv", "", "boss@example.com")["isError"]);
            Assert.Equal(new[] { "Birch", "1,10.50", "2,20.00", "3,5.25", "4,40.00", "5,2.00", "6,99.99" }, MailedLines());
        }

        [Fact]
        public void ReportWithAValidCacheRunsFromIt()
        {
            // an advanced report made in the designer, saved with a cache job that runs now
            var column = new { Width = 150, HeaderCell = new { Text = "" }, BodyCell = new { Text = "customers.name" }, AggregateMethod = "none", GroupTotalCells = new object[0] };
            Call("SimpleDesignCtrl.SaveExpressCallback", Obj("Client.ClientExpressReport", new { Name = new { Name = "Sales\\Cached", OriginalName = "" },
                Description = new { Description = "" }, Categories = new { Categories = new[] { new { Name = "customers", Category = "customers" } } },
                Filters = new { FilterGridInfo = "<table></table>" }, Sorts = new { Sorts = new[] { new { SortText = "customers.name", SortAscending = true } } },
                Layout = new { Columns = new[] { column } }, Options = new { ExportType = "html", NoDataRenderType = "ShowReport", FilterExecutionWindow = "default", AllowExportHtml = true } }), true, true, null);
            var design = Call("Client.BaseDesignCtrl.LoadCallback", "Sales\\Cached", false, null, false)["value"];
            string grid = Regex.Replace(Regex.Match((string)design["Html"], "<table id=\"wrGridTbl\".*?</table>", RegexOptions.Singleline).Value, "<tr class=\"wrGridHeader\">.*?</tr>", "");
            var package = new { reportType = 0, scheduleName = "cache", exportType = "csv", cacheVisibility = "0", recurrencePattern = "once", isImmediate = true,
                isExecutionCache = true, scheduleTime = "2030-01-07T08:30:00", onceDate = "2020-01-07T00:00:00", rangeStartDate = "2020-01-07T00:00:00", isRangeNoEnd = true };
            Assert.NotEqual(true, (bool?)Call("Callbacks.Design.ScheduleCacheJobAndSave", grid, (string)design["Data"]["reportData"], new object[0],
                Obj("Controls.ScheduleReportFinishPackage", package))["isError"]);
            JToken info = null;
            for (int i = 0; i < 50 && !(bool)(info = Call("ReportsCtrl.GetReportInfo", "Sales\\Cached", "")["value"])["IsCacheValid"]; i++) Thread.Sleep(200);
            Assert.True((bool)info["UseCacheExecution"]);
            Assert.True((bool)info["IsCacheValid"]);

            // with the data source gone (a new page reads the setup again), the report runs from the cache; one without a cache fails
            string fn = Path.Combine(site.Root, "Config/WebReports.xml");
            File.WriteAllText(fn, File.ReadAllText(fn).Replace("Port=5432", "Port=1"));
            sessionNum = Regex.Match(Send("LanvalinHome.aspx", null), "data-sessionnum=\"([^\"]+)\"").Groups[1].Value;
            Func<string, JToken> run = name =>
            {
                var reportData = (string)Call("Client.BaseExecuteCtrl.LoadCallback", name, "html", false, true, "")["value"]["Data"]["ReportData"];
                string id = (string)Call("Callbacks.Execute.StartExecute", reportData, "", "", null, "html", true, null, null, null, null)["value"]["ExecutionId"];
                JToken status = null;
                for (int i = 0; i < 50 && (bool)(status = Call("Callbacks.Execute.GetStatus", SymmetricCryptography.EncryptData("", false), id, true)["value"])["isExecuting"]; i++) Thread.Sleep(200);
                return status["msg"] != null && status["msg"].Type != JTokenType.Null ? status["msg"] : Call("HtmlViewer.GetPage", id, 1)["value"]["Html"];
            };
            Assert.Equal("Alder Birch Cedar Damson", string.Join(" ", Regex.Matches((string)run("Sales\\Cached"), "<td>([^<]+)</td>").Cast<Match>().Select(m => m.Groups[1].Value)));
            Assert.DoesNotContain("<td>", (string)run("Sales\\Customers"));
        }
    }
}
