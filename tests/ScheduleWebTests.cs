using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WebReports.Tests
{
    /// <summary>Schedules of the site's Sales/Customers report over REST (V1 and V2) and SOAP, against a scheduler service each test starts.</summary>
    [Collection("WebService")]
    public sealed class ScheduleWebTests : IDisposable
    {
        private readonly WebServiceSite site;
        private readonly SchedulerProcess scheduler = new SchedulerProcess();
        private readonly string host;

        public ScheduleWebTests(WebServiceSite site)
        {
            this.site = site;
            host = "127.0.0.1:" + scheduler.Port;
        }

        public void Dispose()
        {
            scheduler.Dispose();
        }

        /// <summary>A REST session whose scheduler is the one started here.</summary>
        private string Session()
        {
            string sid = site.NewSession();
            site.Rest("PATCH", "Settings/General/ScheduleRemotingHost?sid=" + sid, new { Value = host }, HttpStatusCode.NoContent);
            return sid;
        }

        private static JToken WaitFor(Func<JToken> get, Func<JToken, bool> done)
        {
            var v = get();
            for (int i = 0; i < 100 && !done(v); i++, Thread.Sleep(200)) v = get();
            return v;
        }

        private string Output() { return File.ReadAllText(Directory.GetFiles(Path.Combine(scheduler.Dir, "output"), "*.csv").Single()); }

        private static object Weekly(string days) => new
        {
            IsImmediate = false, RecurrenceType = "Weekly", RecurrenceRange = "NoEndDate", ScheduleTime = "06:30", RepeatEvery = false, RangeStartDate = "2030-01-07",
            RecurrencePattern = new { Weekly = new { WeeklyNumberOfWeeksInterval = 1, WeeklyDaysOfWeek = days.Select(c => c == '1').ToArray() } }
        };

        [Fact]
        public void RestV2_CreateRunListGetPatchDeleteFlush()
        {
            string q = "?sid=" + Session();
            var now = site.Rest("POST", "SchedulesV2" + q, new { ScheduleName = "Now", ReportName = "Sales/Customers", ExportType = "Csv", Recurrence = new { IsImmediate = true } }, HttpStatusCode.Created);
            string nowId = (string)now["JobId"];
            Assert.Equal("Completed", (string)WaitFor(() => site.Rest("GET", "SchedulesV2/" + nowId + q, null, HttpStatusCode.OK), j => (string)j["Status"] == "Completed")["Status"]);
            Assert.Contains("Alder", Output());

            // a batch job whose Cc addresses are left out (500 before)
            var batch = new { ToAddresses = new[] { "lead@example.com" }, BatchEmailEntity = "customers", BatchEmailField = "name" };
            var weekly = site.Rest("POST", "SchedulesV2" + q, new { ScheduleName = "Weekly", ReportName = "Sales/Customers", ExportType = "Csv", Recurrence = Weekly("0100000"), Batch = batch },
                HttpStatusCode.Created);
            string id = (string)weekly["JobId"];
            Assert.Equal("Scheduled", (string)weekly["Status"]);
            Assert.Equal("Csv", (string)weekly["ExportType"]);
            site.Rest("PATCH", "SchedulesV2/" + id + q, new { ScheduleName = "Every 2 days", Recurrence = new { RecurrenceType = "Daily", RecurrencePattern = new { Daily = new { IsEveryWeekday = false, DailyNumberOfDaysInterval = 2 } } } }, HttpStatusCode.NoContent);
            var got = site.Rest("GET", "SchedulesV2/" + id + q, null, HttpStatusCode.OK);
            Assert.Equal("Every 2 days", (string)got["ScheduleName"]);
            Assert.Equal(2, (int)got["Recurrence"]["RecurrencePattern"]["Daily"]["DailyNumberOfDaysInterval"]);
            Assert.Equal("lead@example.com", (string)got["Batch"]["ToAddresses"].Single());
            Assert.Equal(new[] { "Daily", "Once" }, site.Rest("GET", "SchedulesV2" + q, null, HttpStatusCode.OK).Select(j => (string)j["Type"]).OrderBy(t => t));

            Assert.Contains("Invalid recurrence", site.Rest("POST", "SchedulesV2" + q, new { ScheduleName = "Never", ReportName = "Sales/Customers", ExportType = "Csv", Recurrence = Weekly("0000000") }, HttpStatusCode.InternalServerError).ToString());
            site.Rest("GET", "SchedulesV2/" + Guid.NewGuid() + q, null, HttpStatusCode.NotFound);
            site.Rest("POST", "SchedulesV2/Flush" + q, new { }, HttpStatusCode.OK);
            Assert.Equal(id, (string)site.Rest("GET", "SchedulesV2" + q, null, HttpStatusCode.OK).Single()["Id"]);
            site.Rest("DELETE", "SchedulesV2/" + id + q, null, HttpStatusCode.NoContent);
            site.Rest("DELETE", "SchedulesV2/" + id + q, null, HttpStatusCode.NotFound);
        }

        [Fact]
        public void RestV2_TemplatedReportsRunMergedNow()
        {
            string q = "?sid=" + Session();
            foreach (var job in new[] { "Book|Excel", "Letter|Rtf", "Word|Rtf" }.Select(j => j.Split('|')))
            {
                var body = new { ScheduleName = job[0], ReportName = "Templated/" + job[0], ExportType = job[1], Recurrence = new { IsImmediate = true } };
                string id = (string)site.Rest("POST", "SchedulesV2" + q, body, HttpStatusCode.Created)["JobId"];
                Func<JToken, bool> ran = j => (string)j["Status"] == "Completed" || (string)j["Status"] == "Error";
                Assert.Equal("Completed", (string)WaitFor(() => site.Rest("GET", "SchedulesV2/" + id + q, null, HttpStatusCode.OK), ran)["Status"]);
            }
            ReportRunsTests.AssertTemplatedOutput(Path.Combine(scheduler.Dir, "output"), "Birch");
            Assert.False(Directory.Exists(Path.Combine(scheduler.Dir, "Reports"))); // the site's store was read, not one in the service's folder
        }

        [Fact]
        public void RestV1_CreateRunListGetPatchFlushDelete()
        {
            string q = "?sid=" + Session();
            // A report whose data object is named in its design takes the schedule's filters (names starting with "B").
            Directory.CreateDirectory(Path.Combine(site.Host.Root, "Reports", "Sched"));
            File.WriteAllText(Path.Combine(site.Host.Root, "Reports", "Sched", "Names.wr"), "<Report Name=\"Sched/Names\" ReportType=\"Advanced\" ExportType=\"Csv\"><Rows><Row SectionType=\"Detail\">" +
                "<Cell Text=\"Customers.name\" Type=\"Data\" /></Row></Rows><Design><Entity Name=\"Customers\" /></Design></Report>");
            string nowId = (string)site.Rest("POST", "Schedules" + q, new { ScheduleName = "V1 now", ReportName = "Sched/Names", ExportType = "csv", Recurrence = new { IsImmediate = true },
                Filters = new[] { new { FilterText = "Customers.name", Operator = "sw", AndFlag = true, Values = new[] { "B" } } } }, HttpStatusCode.Created)["Id"];
            Assert.Equal("Completed", (string)WaitFor(() => site.Rest("GET", "Schedules/" + nowId + q, null, HttpStatusCode.OK), j => (string)j["Status"] == "Completed")["Status"]);
            Assert.Equal("Birch", Output().Trim());

            var weekly = site.Rest("POST", "Schedules" + q, new
            {
                ScheduleName = "V1 weekly", ReportName = "Sched/Names", ExportType = "csv",
                Filters = new[] { new { FilterText = "Customers.region", Operator = "OneOf", AndFlag = true, Values = new[] { "North", "East" } } },
                Recurrence = new { IsImmediate = false, RecurrenceType = "weekly", RecurrenceRange = "NoEndDate", ScheduleTime = "06:30", RepeatEvery = false, RangeStartDate = "2030-01-07",
                    RecurrencePattern = new { Weekly = new { WeeklyNumberOfWeeksBetween = 1, WeeklyDaysOfWeek = new[] { false, true, false, false, false, false, false } } } }
            }, HttpStatusCode.Created);
            string id = (string)weekly["Id"];
            Assert.Equal("report", (string)weekly["JobType"]);
            Assert.Equal("Weekly", (string)weekly["Recurrence"]["RecurrenceType"]);
            site.Rest("PATCH", "Schedules/" + id + q, new { ScheduleName = "V1 Mondays" }, HttpStatusCode.NoContent);
            var mondays = site.Rest("GET", "Schedules/" + id + q, null, HttpStatusCode.OK);
            Assert.Equal("V1 Mondays", (string)mondays["ScheduleName"]);
            // the name-only PATCH kept the filter's operator (as the engine prints it, InList) and both its values
            Assert.Equal(WebReports.Api.wrFilterOperator.OneOf, Enum.Parse(typeof(WebReports.Api.wrFilterOperator), (string)mondays["Filters"][0]["Operator"]));
            Assert.Equal(new[] { "North", "East" }, mondays["Filters"][0]["Values"].Select(v => (string)v));
            // a PATCH of the filters saves them
            var south = new[] { new { FilterText = "Customers.region", Operator = "OneOf", AndFlag = true, Values = new[] { "South" } } };
            site.Rest("PATCH", "Schedules/" + id + q, new { Filters = south }, HttpStatusCode.NoContent);
            Assert.Equal(new[] { "South" }, site.Rest("GET", "Schedules/" + id + q, null, HttpStatusCode.OK)["Filters"][0]["Values"].Select(v => (string)v));
            Assert.Equal(2, site.Rest("GET", "Schedules" + q, null, HttpStatusCode.OK).Count());
            Assert.Equal(id, (string)site.Rest("POST", "Schedules/Flush" + q, new { }, HttpStatusCode.OK).Single()["Id"]);

            Assert.Contains("not a valid Recurrence.RecurrenceType", site.Rest("POST", "Schedules" + q, new { ScheduleName = "Bad", ReportName = "Sales/Customers", ExportType = "csv",
                Recurrence = new { IsImmediate = false, RecurrenceType = "fortnightly", RecurrenceRange = "NoEndDate", ScheduleTime = "06:30" } }, HttpStatusCode.BadRequest).ToString());
            site.Rest("DELETE", "Schedules/" + id + q, null, HttpStatusCode.NoContent);
            site.Rest("GET", "Schedules/" + id + q, null, HttpStatusCode.NotFound);

            // A GET answers the recurrence the job was saved with (its range as a POST names it), so a name-only PATCH (which saves what GET reads)
            // keeps it, and a PATCH of GET's recurrence as it came is taken.
            var patterns = new object[]
            {
                new { Monthly = new { IsOnSpecificDayOfMonth = false, MonthlyDayPosition = "second", MonthlyDayOfWeek = "Tuesday", MonthlyRelativeEveryNMonths = 2 } },
                new { Yearly = new { IsOnSpecificDayOfYear = true, YearlySpecificMonth = "March", YearlySpecificDayNumber = 3 } },
                new { Daily = new { IsEveryWeekday = true } }
            };
            var expected = new[]
            {
                "{\"Monthly\":{\"IsOnSpecificDayOfMonth\":false,\"MonthlyDayPosition\":\"Second\",\"MonthlyDayOfWeek\":\"Tuesday\",\"MonthlyRelativeEveryNMonths\":2}}",
                "{\"Yearly\":{\"IsOnSpecificDayOfYear\":true,\"YearlySpecificMonth\":\"March\",\"YearlySpecificDayNumber\":3}}",
                "{\"Daily\":{\"IsEveryWeekday\":true,\"IsDailyEveryNDays\":false}}"
            };
            for (int i = 0; i < patterns.Length; i++)
            {
                var recurrence = new { IsImmediate = false, RecurrenceType = patterns[i].GetType().GetProperties()[0].Name, RecurrenceRange = i == 2 ? "EndByDate" : "NoEndDate",
                    ScheduleTime = "06:30", RangeStartDate = "2030-01-07", RangeEndDate = i == 2 ? "2031-06-30" : null, RecurrencePattern = patterns[i] };
                id = (string)site.Rest("POST", "Schedules" + q, new { ScheduleName = "Kept", ReportName = "Sales/Customers", ExportType = "csv", Recurrence = recurrence },
                    HttpStatusCode.Created)["Id"];
                site.Rest("PATCH", "Schedules/" + id + q, new { ScheduleName = "Kept too" }, HttpStatusCode.NoContent);
                var got = site.Rest("GET", "Schedules/" + id + q, null, HttpStatusCode.OK);
                Assert.Equal(expected[i], got["Recurrence"]["RecurrencePattern"].ToString(Newtonsoft.Json.Formatting.None));
                Assert.Equal(recurrence.RecurrenceRange + " " + recurrence.RangeEndDate, got["Recurrence"]["RecurrenceRange"] + " " + got["Recurrence"]["RangeEndDate"]);
                site.Rest("PATCH", "Schedules/" + id + q, new { Recurrence = got["Recurrence"] }, HttpStatusCode.NoContent);
            }
        }

        [Fact]
        public void RoleSettingsApplyToTheJobsRun_DashboardAndExpressViewOverV1AndV2()
        {
            // The active role's date format, symbols and report store apply to the job's run; V2 runs a dashboard (its filter tile: amount > 30)
            // and an ExpressView to the export type asked for; V1 schedules an ExpressView (converted) after a chained report
            // (the orders, then the view) in the same session, its filter (amount > 15) giving the orders' prompted filter its value.
            string q = "?sid=" + Session();
            string store = Path.Combine(site.Host.Root, "RoleStore");
            Directory.CreateDirectory(Path.Combine(store, "Team"));
            File.WriteAllText(Path.Combine(store, "Team", "Orders.wr"), "<Report Name=\"Team/Orders\" ReportType=\"Advanced\" ExportType=\"Csv\">" +
                "<Filters><Filter FilterText=\"Orders.amount\" Operator=\"GreaterThan\" Prompt=\"true\"><Value>0</Value></Filter></Filters><Rows><Row SectionType=\"Detail\">" +
                "<Cell Text=\"Orders.order_date\" Type=\"Data\" /><Cell Text=\"Orders.amount\" Type=\"Data\" /></Row></Rows><Design><Entity Name=\"Orders\" /></Design></Report>");
            File.WriteAllText(Path.Combine(store, "Team", "Both.wr"), "<Report Name=\"Team/Both\" ReportType=\"Chained\"><Chained>{\"ReportItems\":[{\"Report\":\"Team/Orders\"},{\"Report\":\"Team/View\"}]}</Chained></Report>");
            File.WriteAllText(Path.Combine(store, "Team", "Board.wr"), "<Report Name=\"Team/Board\" ReportType=\"Dashboard\"><Dashboard>{\"Layout\":{\"AdvancedReportItems\":" +
                "[{\"Id\":1,\"Report\":\"Team/Orders\"}],\"FilterItems\":[{\"Id\":4,\"FieldName\":\"Orders.amount\",\"Operator\":2,\"Values\":[\"30\"],\"ReportTiles\":[1]}]}}</Dashboard></Report>");
            File.WriteAllText(Path.Combine(store, "Team", "View.wr"), "<Report Name=\"Team/View\" ReportType=\"ExpressView\"><ExpressView>{\"Columns\":[{\"ColumnText\":\"Orders.order_date\"}," +
                "{\"ColumnText\":\"Orders.amount\"}],\"GroupByFields\":[{\"BreakText\":\"Orders.customer_id\"}],\"IncludeDetailRows\":true}</ExpressView></Report>");
            site.Rest("POST", "Roles" + q, new { Id = "team" }, HttpStatusCode.Created);
            site.Rest("PATCH", "Roles/team/Settings" + q, new { DateFormat = "dd.MM.yyyy", DecimalSymbol = ",", SeparatorSymbol = ".", ReportPath = store }, HttpStatusCode.NoContent);
            Func<JToken, bool> ran = j => (string)j["Status"] == "Completed" || (string)j["Status"] == "Error";
            var names = new[] { "Team/Board", "Team/View", "Team/Both", "Team/View" };
            for (int i = 0; i < names.Length; i++)
            {
                string path = i < 2 ? "SchedulesV2" : "Schedules";
                var body = JObject.FromObject(new { ScheduleName = names[i], ReportName = names[i], ExportType = i < 2 ? "Csv" : "csv", Recurrence = new { IsImmediate = true } });
                if (i == 2)
                    body["Filters"] = JArray.FromObject(new[] { new { FilterText = "Orders.amount", Operator = "GreaterThan", AndFlag = true, Values = new[] { 15 } } });
                string id = (string)site.Rest("POST", path + q, body, HttpStatusCode.Created)[i < 2 ? "JobId" : "Id"];
                Assert.Equal("Completed", (string)WaitFor(() => site.Rest("GET", path + "/" + id + q, null, HttpStatusCode.OK), ran)["Status"]);
            }
            var outputs = Directory.GetFiles(Path.Combine(scheduler.Dir, "output"), "*.csv").OrderBy(File.GetLastWriteTimeUtc).Select(File.ReadAllText).ToList();
            Assert.Equal(4, outputs.Count(o => o.Contains("03.03.2024,\"40,00\"\r\n"))); // seed: amount 40.00 on 2024-03-03
            Assert.Equal("03.03.2024,\"40,00\"\r\n01.04.2024,\"99,99\"\r\n", outputs[0]);
            Assert.StartsWith("01.02.2024,\"20,00\"\r\n03.03.2024,\"40,00\"\r\n01.04.2024,\"99,99\"\r\n", outputs[2]); // psql: where amount > 15
            // the view grouped by customer, in each csv flat as psql's order by customer_id gives it (the chained report's last part)
            Assert.All(outputs.Skip(1), o => Assert.Contains("customer_id,order_date,amount\r\n1,05.01.2024,\"10,50\"\r\n1,01.02.2024,\"20,00\"\r\n2,", o));
        }

        private const string Ns = "http://www.reportservice.example/";

        /// <summary>A SOAP 1.1 call with (name, value) pairs; the fault string, or null on success.</summary>
        private string Soap(string method, params object[] args)
        {
            var body = new XElement(XName.Get(method, Ns));
            for (int i = 0; i < args.Length; i += 2)
                body.Add(new XElement(XName.Get((string)args[i], Ns), args[i + 1] is int[] a ? a.Select(v => new XElement(XName.Get("int", Ns), v)) : args[i + 1]));
            XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
            string text = site.Host.Send("POST", "Api.asmx", new XElement(soap + "Envelope", new XElement(soap + "Body", body)).ToString(), out HttpStatusCode status,
                "text/xml; charset=utf-8", "SOAPAction: \"" + Ns + method + "\"");
            var result = XElement.Parse(text).Element(soap + "Body").Elements().First();
            return status == HttpStatusCode.OK ? null : (string)result.Element("faultstring");
        }

        [Fact]
        public void Soap_CreateOnceDailyWeekly()
        {
            string text = site.Host.Send("POST", "Api.asmx", "<Envelope xmlns=\"http://schemas.xmlsoap.org/soap/envelope/\"><Body><InitializeApi xmlns=\"" + Ns + "\" /></Body></Envelope>",
                out HttpStatusCode status, "text/xml; charset=utf-8", "SOAPAction: \"" + Ns + "InitializeApi\"");
            string api = XElement.Parse(text).Descendants(XName.Get("InitializeApiResult", Ns)).Single().Value;
            Assert.Null(Soap("SetGeneralProperty", "apiId", api, "propertyName", "scheduleremotinghost", "propertyValue", host));
            Assert.Null(Soap("ReportObject_Activate", "apiId", api, "reportName", "Sales/Customers"));
            Assert.Null(Soap("Report_CreateImmediateScheduleForArchiving", "apiId", api, "name", "Soap now"));
            Assert.Null(Soap("Report_CreateEveryNDayScheduleForArchiving", "apiId", api, "everyNDays", 3, "startDateStr", "2030-01-07", "timeStr", "06:30",
                "noEndDate", "true", "endOccurrences", 0, "endDateStr", "", "name", "Soap daily"));
            Assert.Null(Soap("Report_CreateWeeklyScheduleForArchiving", "apiId", api, "everyNWeeks", 1, "dayNums", new[] { 2, 4 }, "startDateStr", "2030-01-07", "timeStr", "06:30",
                "noEndDate", "true", "endOccurrences", 0, "endDateStr", "", "name", "Soap weekly"));
            Assert.Contains("Invalid recurrence", Soap("Report_CreateWeeklyScheduleForArchiving", "apiId", api, "everyNWeeks", 1, "dayNums", new int[0], "startDateStr", "2030-01-07",
                "timeStr", "06:30", "noEndDate", "true", "endOccurrences", 0, "endDateStr", "", "name", "Soap never"));

            // The SOAP session is also a REST session: its jobs are listed there, and the immediate one has run.
            var jobs = site.Rest("GET", "SchedulesV2?sid=" + api, null, HttpStatusCode.OK);
            Assert.Equal(new[] { "Soap daily", "Soap now", "Soap weekly" }, jobs.Select(j => (string)j["ScheduleName"]).OrderBy(n => n));
            string nowId = (string)jobs.Single(j => (string)j["ScheduleName"] == "Soap now")["Id"];
            Assert.Equal("Completed", (string)WaitFor(() => site.Rest("GET", "SchedulesV2/" + nowId + "?sid=" + api, null, HttpStatusCode.OK), j => (string)j["Status"] == "Completed")["Status"]);
            Assert.Contains("Alder", Output());
            var weekly = site.Rest("GET", "SchedulesV2/" + jobs.Single(j => (string)j["ScheduleName"] == "Soap weekly")["Id"] + "?sid=" + api, null, HttpStatusCode.OK);
            Assert.Equal(new[] { false, true, false, true, false, false, false }, weekly["Recurrence"]["RecurrencePattern"]["Weekly"]["WeeklyDaysOfWeek"].Select(d => (bool)d));
        }
    }
}
