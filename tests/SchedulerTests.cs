using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using NodaTime;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Reports;
using WebReports.Api.Scheduler;
using Xunit;
using Info = WebReports.Api.Scheduler.ReportScheduleInfo;

namespace WebReports.Tests
{
    public class SchedulerTests
    {
        /// <summary>The web side's page: a PostgreSQL data source (tests/services.sh) and a customer list report as the active report.</summary>
        private static PageInfo WebPage(int port)
        {
            var pageInfo = new PageInfo { SetupData = new SetupData() };
            pageInfo.SetupData.General.ScheduleRemotingHost = "127.0.0.1:" + port;
            pageInfo.SetupData.DataSources.Add(new DataSource { Id = 1, Name = "Sales", DbType = "postgres", DataConnStr = "Host=127.0.0.1;Port=5432;Database=wrtest;Username=wrtest;Password=wrtest" });
            pageInfo.SetupData.Entities.Add(new Entity { Name = "Customers", DbName = "customers", DataSourceId = 1 });
            var report = new Report(pageInfo) { Name = "Sales\\Customers", Id = "r1", ExportType = wrExportType.Csv };
            report.Rows.Add(new Row { SectionType = "Page Header", Cells = { new Cell { Text = "Customer", Type = CellType.Text } } });
            report.Rows.Add(new Row { SectionType = "Detail", Cells = { new Cell { Text = "Customers.name", Type = CellType.Data } } });
            pageInfo.ReportObjectFactory.Active = report;
            return pageInfo;
        }

        private static int FreePort()
        {
            var l = new TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private static string Exe()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "WebReports.slnx"))) root = Path.GetDirectoryName(root);
            return Path.Combine(root, "001_eWebReportsScheduler/bin/Debug/eWebReportsScheduler.exe");
        }

        private static string NewDir(int port, string extra = "")
        {
            string dir = Path.Combine(Path.GetTempPath(), "sched" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "eWebReportsScheduler.xml"), $"<eWebReportScheduler><host>127.0.0.1</host><port>{port}</port><poll_seconds>1</poll_seconds>{extra}</eWebReportScheduler>");
            return dir;
        }

        private static Process Start(string dir, int port, string program, string args)
        {
            var p = Process.Start(new ProcessStartInfo(program, args) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true });
            p.OutputDataReceived += (s, e) => { };
            p.BeginOutputReadLine();
            for (int i = 0; i < 100; i++, Thread.Sleep(200))
            {
                try { new TcpClient("127.0.0.1", port).Close(); return p; } catch (SocketException) { }
            }
            throw new Exception("scheduler did not start");
        }

        private static Process StartScheduler(string dir, int port)
        {
            return Start(dir, port, "mono", "\"" + Exe() + "\" -forcenotservice");
        }

        [Fact]
        public void StartsAsServiceUnderMonoService()
        {
            int port = FreePort();
            string dir = NewDir(port), lockFile = Path.Combine(dir, "lock");
            Start(dir, port, "mono-service", $"-l:\"{lockFile}\" -d:\"{dir}\" \"{Exe()}\"");
            Process.Start("kill", File.ReadAllText(lockFile).Trim()).WaitForExit();
            Assert.True(Directory.Exists(Path.Combine(dir, "jobs")));
            Directory.Delete(dir, true);
        }

        private static T WaitFor<T>(Func<T> get, Func<T, bool> done)
        {
            T v = get();
            for (int i = 0; i < 100 && !done(v); i++, Thread.Sleep(200)) v = get();
            return v;
        }

        [Fact]
        public void ScheduledReportRunsWritesAndMailsOutput_JobsSurviveRestart()
        {
            int port = FreePort();
            var smtp = new Stubs.SmtpServer(0, Path.Combine(Path.GetTempPath(), "mail" + port));
            smtp.Start();
            string dir = NewDir(port, $"<smtp_server>127.0.0.1</smtp_server><smtp_port>{smtp.Port}</smtp_port>");
            var service = StartScheduler(dir, port);
            try
            {
                // The web side: the active report is scheduled once, now, with its output mailed.
                var pageInfo = WebPage(port);
                var scheduler = new ReportScheduler(pageInfo, false);
                scheduler.TestConnection();
                var now = new ReportSchedule(pageInfo);
                var once = (ReportScheduleInfoOnce)now.CreateScheduleInfo("once", true);
                once.OncePattern = Info.OncePatternType.Immediate;
                once.ScheduleName = "Monthly now";
                once.IsResultsOptionEmail = true;
                once.EmailToList.Add("boss@example.com");
                once.EmailSubject = "Monthly sales";
                scheduler.AddReport(now, out string onceId, out int hostIdx);

                var done = WaitFor(() => scheduler.GetJobList(out var errors)[0].Single(j => j.JobId.ToString() == onceId), j => j.Status == JobStatus.Completed || j.Status == JobStatus.Error);
                Assert.Equal(JobStatus.Completed, done.Status);
                Assert.Equal(1, done.ExecuteCount);
                Assert.Contains("Alder", File.ReadAllText(done.OutputFile));
                var mail = WaitFor(() => Directory.GetFiles(Path.Combine(Path.GetTempPath(), "mail" + port)), f => f.Length > 0);
                Assert.Contains("Subject: Monthly sales", File.ReadAllText(mail.Single()));

                // A report that cannot run leaves the job in error, with the reason.
                var broken = new ReportSchedule(pageInfo);
                pageInfo.ReportObjectFactory.Active = new Report(pageInfo) { Name = "Broken", Rows = { new Row { Cells = { new Cell { Text = "Nowhere.col", Type = CellType.Data } } } } };
                broken.CreateScheduleInfo(Info.RecurrencePatternType.Once, true).IsImmediate = true;
                scheduler.AddReport(broken, out string brokenId, out hostIdx);
                var failed = WaitFor(() => scheduler.GetJobList(out var errors)[0].Single(j => j.JobId.ToString() == brokenId), j => j.Status != JobStatus.Scheduled && j.Status != JobStatus.Executing);
                Assert.Equal(JobStatus.Error, failed.Status);
                Assert.NotNull(failed.LastError);
                scheduler.KillJob(hostIdx, failed.JobId);
                pageInfo = WebPage(port);

                // A weekly job stays across a restart, with its next run.
                var weekly = new ReportSchedule(pageInfo);
                var w = (ReportScheduleInfoWeekly)weekly.CreateScheduleInfo(Info.RecurrencePatternType.Weekly, true);
                w.ScheduleName = "Every Monday";
                w.IsDayOfWeek[1] = true;
                scheduler.AddReport(weekly, out string weeklyId, out hostIdx);
                var before = scheduler.GetJobList(out var e1)[0].Single(j => j.JobId.ToString() == weeklyId);

                service.Kill();
                service.WaitForExit();
                service = StartScheduler(dir, port);
                var after = scheduler.GetJobList(out var e2)[0];
                Assert.Equal(2, after.Count);
                var kept = after.Single(j => j.JobId.ToString() == weeklyId);
                Assert.Equal(JobStatus.Scheduled, kept.Status);
                Assert.Equal(before.NextExecuteDate, kept.NextExecuteDate);
                var job = new SchedulerJob(pageInfo);
                job.LoadXml(scheduler.GetJobInfoXml(hostIdx, weeklyId), true, false);
                Assert.Equal("Sales\\Customers", job.ReportName);
                Assert.Equal("r1", pageInfo.ReportObjectFactory.Active.Id);

                // Run now fires the weekly job once and keeps it scheduled; an update keeps its id and run count.
                scheduler.ExecuteScheduledJobImmediate(hostIdx, kept.JobId);
                var ran = WaitFor(() => scheduler.GetJobList(out var e5)[0].Single(j => j.JobId == kept.JobId), j => j.ExecuteCount == 1 && j.Status == JobStatus.Scheduled);
                Assert.Equal(before.NextExecuteDate, ran.NextExecuteDate);
                Assert.Equal(WebReports.Api.Execute.ExecutionPhase.Queued, scheduler.GetJobStatus(hostIdx, kept.JobId).phase);
                var daily = new ReportSchedule(pageInfo);
                daily.CreateScheduleInfo("Daily", true).ScheduleName = "Every day";
                scheduler.UpdateSchedule(hostIdx, weeklyId, daily);
                job.LoadXml(scheduler.GetJobInfoXml(hostIdx, weeklyId), false, false);
                Assert.Equal(Info.RecurrencePatternType.Daily, job.ScheduleInfo.RecurrencePattern);
                Assert.Equal(1, job.JobInfo.ExecuteCount);

                // The monitoring service reads the host's statistics and the audit of what ran.
                var host = new ReportSchedulerServiceInterface(pageInfo, "127.0.0.1:" + port).GetAllHosts().Single();
                var audit = host.GetHostAudit(false);
                Assert.Single(audit["SystemStatistics"].Tables[0].Select("type = 'JobCount'"));
                Assert.Contains(audit["Audit"].Tables[0].Rows.Cast<System.Data.DataRow>(), r => (string)r["transactionType"] == "ExecuteJob");

                // Flush drops the finished job; kill removes the other; an unknown id and a bad recurrence are refused.
                scheduler.Flush();
                Assert.Equal(new[] { weeklyId }, scheduler.GetJobList(out var e3)[0].Select(j => j.JobId.ToString()));
                scheduler.KillJob(hostIdx, Guid.Parse(weeklyId));
                Assert.Empty(scheduler.GetJobList(out var e4)[0]);
                Assert.Contains("Unknown job id", Assert.ThrowsAny<Exception>(() => scheduler.KillJob(hostIdx, Guid.NewGuid())).Message);
                Assert.Equal(-1, scheduler.GetHostIdxForJob(Guid.NewGuid(), false));
                var bad = new ReportSchedule(pageInfo);
                bad.CreateScheduleInfo(Info.RecurrencePatternType.Weekly, true);
                Assert.Contains("Invalid recurrence", Assert.ThrowsAny<Exception>(() => scheduler.AddReport(bad)).Message);
            }
            finally
            {
                service.Kill();
                smtp.Stop();
                Directory.Delete(dir, true);
                Directory.Delete(Path.Combine(Path.GetTempPath(), "mail" + port), true);
            }
        }

        [Fact]
        public void HostDownIsReportedPerHost()
        {
            var pageInfo = new PageInfo { SetupData = new SetupData() };
            pageInfo.SetupData.General.ScheduleRemotingHost = "127.0.0.1:" + FreePort();
            var lists = new ReportScheduler(pageInfo).GetJobList(out var errors);
            Assert.Single(lists);
            Assert.Empty(lists[0]);
            Assert.Single(errors);
        }

        private static LocalDateTime Next(Info info, LocalDateTime after, int count = 0)
        {
            info.ClientTimeZoneName = "UTC";
            var next = info.GetNextRun(after.InUtc().ToInstant(), count);
            return next == null ? default(LocalDateTime) : next.Value.InUtc().LocalDateTime;
        }

        [Fact]
        public void RecurrencePatternsGiveTheNextRun()
        {
            var start = new LocalDate(2026, 1, 1); // a Thursday
            var at = new LocalTime(8, 0);
            var every3 = new ReportScheduleInfoDaily { RangeStartDate = start, ScheduleTime = at, EveryNDays = 3 };
            Assert.Equal(new LocalDateTime(2026, 1, 4, 8, 0), Next(every3, new LocalDateTime(2026, 1, 1, 9, 0)));
            var weekdays = new ReportScheduleInfoDaily { RangeStartDate = start, ScheduleTime = at, DailyPattern = Info.DailyPatternType.EveryWeekday };
            Assert.Equal(new LocalDateTime(2026, 1, 5, 8, 0), Next(weekdays, new LocalDateTime(2026, 1, 2, 9, 0)));
            var biweekly = new ReportScheduleInfoWeekly { RangeStartDate = start, ScheduleTime = at, EveryNWeeks = 2 };
            biweekly.IsDayOfWeek[1] = true;
            Assert.Equal(new LocalDateTime(2026, 1, 12, 8, 0), Next(biweekly, new LocalDateTime(2026, 1, 1, 9, 0)));
            var lastWeekday = new ReportScheduleInfoMonthly { RangeStartDate = start, ScheduleTime = at, MonthlyPattern = Info.MonthlyPatternType.RelativeDay, RelativeWeekOfMonth = Info.WeekOfMonthType.Last, RelativeDayOfWeek = Info.DayOfWeekType.Weekday };
            Assert.Equal(new LocalDateTime(2026, 1, 30, 8, 0), Next(lastWeekday, new LocalDateTime(2026, 1, 1, 9, 0)));
            var feb30 = new ReportScheduleInfoYearly { RangeStartDate = start, ScheduleTime = at, SpecificMonthOfYear = 2, SpecificDayOfMonth = 30 };
            Assert.Equal(new LocalDateTime(2026, 2, 28, 8, 0), Next(feb30, new LocalDateTime(2026, 1, 1, 9, 0)));
            var hourly = new ReportScheduleInfoDaily { RangeStartDate = start, ScheduleTime = at, RepeatEvery = true, RepeatEveryHours = 4, RepeatEveryEndTime = new LocalTime(17, 0) };
            Assert.Equal(new LocalDateTime(2026, 1, 1, 16, 0), Next(hourly, new LocalDateTime(2026, 1, 1, 12, 0)));
            Assert.Equal(new LocalDateTime(2026, 1, 2, 8, 0), Next(hourly, new LocalDateTime(2026, 1, 1, 16, 0)));
        }

        [Fact]
        public void RangeEndsAndBadRecurrencesStopTheSchedule()
        {
            var daily = new ReportScheduleInfoDaily { RangeStartDate = new LocalDate(2026, 1, 1), ScheduleTime = new LocalTime(8, 0), RecurrenceRange = Info.RecurrenceRangeType.EndAfterNOccurences, RangeNOccurences = 2 };
            Assert.NotEqual(default(LocalDateTime), Next(daily, new LocalDateTime(2026, 1, 1, 9, 0), 1));
            Assert.Equal(default(LocalDateTime), Next(daily, new LocalDateTime(2026, 1, 1, 9, 0), 2));
            daily.RecurrenceRange = Info.RecurrenceRangeType.EndByDate;
            daily.RangeEndDate = new LocalDate(2026, 1, 3);
            Assert.Equal(new LocalDateTime(2026, 1, 3, 8, 0), Next(daily, new LocalDateTime(2026, 1, 2, 9, 0), 5));
            Assert.Equal(default(LocalDateTime), Next(daily, new LocalDateTime(2026, 1, 3, 9, 0), 5));
            Assert.Throws<ArgumentException>(() => new ReportScheduleInfoDaily { EveryNDays = 0 }.Validate());
            Assert.Throws<ArgumentException>(() => new ReportScheduleInfoMonthly { SpecificDayOfMonth = 32 }.Validate());
            Assert.Throws<ArgumentException>(() => new ReportScheduleInfoYearly { SpecificMonthOfYear = 13 }.Validate());
            Assert.Throws<ArgumentException>(() => new ReportScheduleInfoOnce { RecurrenceRange = Info.RecurrenceRangeType.NOccurances }.Validate());
        }
    }
}
