using System;
using System.Collections.Generic;
using System.Linq;
using NodaTime;
using WebReports.Api.Common;
using WebReports.Api.Execute;

namespace WebReports.Api.Scheduler
{
    /// <summary>
    /// The web side's handle on the scheduler hosts: the ones named in General.ScheduleRemotingHost, or
    /// SynchronousRemotingHost for synchronous jobs, or one host given by name. Jobs are added, read,
    /// updated, run and removed on them; a job is addressed by its host index and job id.
    /// </summary>
    public partial class ReportScheduler
    {
        private readonly PageInfo pageInfo;
        private readonly bool isSynchronous;
        private readonly ReportSchedulerServiceInterface hostInterface;

        public ReportScheduler(PageInfo pageInfo) : this(pageInfo, false) { }

        public ReportScheduler(PageInfo pageInfo, bool isSynchronous)
            : this(pageInfo, isSynchronous ? pageInfo.SetupData.General.SynchronousRemotingHost : pageInfo.SetupData.General.ScheduleRemotingHost)
        {
            this.isSynchronous = isSynchronous;
        }

        public ReportScheduler(PageInfo pageInfo, string host)
        {
            this.pageInfo = pageInfo;
            hostInterface = new ReportSchedulerServiceInterface(pageInfo, host);
        }

        private List<SchedulerHost> Hosts { get { return hostInterface.GetAllHosts(); } }

        private SchedulerRemote GetRemote(int hostIdx)
        {
            if (hostIdx < 0 || hostIdx >= Hosts.Count) throw new ArgumentOutOfRangeException("hostIdx", "No scheduler host " + hostIdx + ".");
            return Hosts[hostIdx].Remote;
        }

        /// <summary>Appends another scheduler's hosts, so one list spans both.</summary>
        public void AddCollection(ReportScheduler other) { hostInterface.Add(other.hostInterface); }

        public string GetHost(int hostIdx) { return Hosts[hostIdx].Host; }

        /// <summary>Throws when any host cannot be reached.</summary>
        public void TestConnection()
        {
            if (Hosts.Count == 0) throw new InvalidOperationException("No scheduler host is set.");
            foreach (var host in Hosts) host.Remote.Ping();
        }

        public void AddReport(ReportSchedule schedule)
        {
            AddReport(schedule, out _, out _);
        }

        /// <summary>Sends the job to the first host that takes it.</summary>
        public void AddReport(ReportSchedule schedule, out string jobId, out int hostIdx)
        {
            schedule.ScheduleInfo.IsSynchronous = isSynchronous;
            AddJob(schedule.GetXml(), out jobId, out hostIdx);
        }

        private void AddJob(string xml, out string jobId, out int hostIdx)
        {
            Exception last = new InvalidOperationException("No scheduler host is set.");
            for (hostIdx = 0; hostIdx < Hosts.Count; hostIdx++)
            {
                try
                {
                    jobId = Hosts[hostIdx].Remote.AddJob(xml).ToString();
                    return;
                }
                catch (System.Net.Sockets.SocketException e) { last = e; }
            }
            throw last;
        }

        public void UpdateSchedule(int hostIdx, string jobId, ReportSchedule schedule)
        {
            schedule.ScheduleInfo.IsSynchronous = isSynchronous;
            GetRemote(hostIdx).UpdateJob(Guid.Parse(jobId), schedule.GetXml());
        }

        public void KillJob(int hostIdx, Guid jobId) { GetRemote(hostIdx).KillJob(jobId); }

        public void DeleteSchedulerJob(string jobId, bool ignoreMissing = false)
        {
            var id = Guid.Parse(jobId);
            int hostIdx = GetHostIdxForJob(id, !ignoreMissing);
            if (hostIdx >= 0) KillJob(hostIdx, id);
        }

        public void ExecuteScheduledJobImmediate(int hostIdx, Guid jobId) { GetRemote(hostIdx).RunNow(jobId); }

        public string GetJobInfoXml(int hostIdx, string jobId) { return GetRemote(hostIdx).GetJobXml(Guid.Parse(jobId)); }

        /// <summary>The job's run state in the form the execution status calls use.</summary>
        public ExecuteStatusData GetJobStatus(int hostIdx, Guid jobId)
        {
            var job = GetRemote(hostIdx).GetJobList().FirstOrDefault(j => j.JobId == jobId);
            if (job == null) throw new ArgumentException("Unknown job id " + jobId);
            return new ExecuteStatusData
            {
                isExecuting = job.Status == JobStatus.Executing,
                phase = job.Status == JobStatus.Error ? ExecutionPhase.Error : job.Status == JobStatus.Executing ? ExecutionPhase.Process
                    : job.Status == JobStatus.Completed ? ExecutionPhase.Complete : ExecutionPhase.Queued,
                msg = job.LastError
            };
        }

        /// <summary>Removes the finished jobs from every host.</summary>
        public void Flush()
        {
            foreach (var host in Hosts) host.Remote.Flush();
        }

        /// <summary>The saved active report replaces the copy held by each job that runs it.</summary>
        public void UpdateReport()
        {
            var report = pageInfo.ReportObjectFactory.Active;
            if (report == null) return;
            foreach (var host in Hosts) host.Remote.UpdateReport(report.Name, report.GetOuterXml());
        }

        /// <summary>Jobs of each host, in host order; a host that fails gives an empty list and its exception.</summary>
        public List<List<JobInfo>> GetJobList(out List<Exception> exceptions)
        {
            var result = new List<List<JobInfo>>();
            exceptions = new List<Exception>();
            foreach (var host in Hosts)
            {
                try { result.Add(host.Remote.GetJobList()); }
                catch (Exception e) { exceptions.Add(e); result.Add(new List<JobInfo>()); }
            }
            return result;
        }

        public List<List<JobInfo>> GetEtlJobList(out List<Exception> exceptions)
        {
            return GetJobList(out exceptions).Select(l => l.Where(j => j.JobType == wrSchedulerJobType.Etl).ToList()).ToList();
        }

        /// <summary>The index of the host holding the job, or -1 (or an exception when throwIfMissing).</summary>
        public int GetHostIdxForJob(Guid jobId, bool throwIfMissing = false)
        {
            var lists = GetJobList(out List<Exception> errors);
            for (int i = 0; i < lists.Count; i++)
                if (lists[i].Any(j => j.JobId == jobId)) return i;
            if (throwIfMissing) throw new ArgumentException("Unknown job id " + jobId);
            return -1;
        }

        /// <summary>The cache job of a report that this company and user may see, or null.</summary>
        public SchedulerJob GetInfoForCacheJob(string reportId, string companyId = null, string userId = null, bool includeOthers = false)
        {
            var lists = GetJobList(out List<Exception> errors);
            for (int i = 0; i < lists.Count; i++)
            {
                foreach (var info in lists[i].Where(j => j.JobType == wrSchedulerJobType.Cache && j.ReportId == reportId))
                {
                    var job = new SchedulerJob(pageInfo) { HostIdx = i };
                    job.LoadXml(info.XMLData, false, false);
                    var v = job.ScheduleInfo.CacheVisibility;
                    if (includeOthers || companyId == null || v == wrCacheVisibility.Global
                        || v == wrCacheVisibility.Company && info.CompanyId == companyId
                        || v == wrCacheVisibility.User && info.CompanyId == companyId && info.UserId == userId)
                        return job;
                }
            }
            return null;
        }

        // The schedule calls of the SOAP service: each schedules the active report with the given recurrence.

        private ReportSchedule NewSchedule(ReportScheduleInfo.RecurrencePatternType pattern, string name, SchedulerEmailInfo email, TimeSpan time,
            DateTime rangeStart, bool rangeNoEndDate, int rangeEndAfterNOccurrences, DateTime rangeEnd)
        {
            var schedule = new ReportSchedule(pageInfo);
            var info = schedule.CreateScheduleInfo(pattern, true);
            info.ScheduleName = name;
            info.ScheduleTime = LocalTime.FromTicksSinceMidnight(time.Ticks);
            if (rangeStart != DateTime.MinValue) info.RangeStartDate = LocalDate.FromDateTime(rangeStart);
            if (rangeNoEndDate) info.RecurrenceRange = ReportScheduleInfo.RecurrenceRangeType.NoEnd;
            else if (rangeEnd != DateTime.MinValue)
            {
                info.RecurrenceRange = ReportScheduleInfo.RecurrenceRangeType.EndDate;
                info.RangeEndDate = LocalDate.FromDateTime(rangeEnd);
            }
            else
            {
                info.RecurrenceRange = ReportScheduleInfo.RecurrenceRangeType.NOccurances;
                info.RangeNOccurences = rangeEndAfterNOccurrences;
            }
            if (email != null) email.ApplyTo(info);
            return schedule;
        }

        public void CreateImmediateSchedule(string name, SchedulerEmailInfo email)
        {
            var schedule = NewSchedule(ReportScheduleInfo.RecurrencePatternType.Once, name, email, TimeSpan.Zero, DateTime.MinValue, true, 0, DateTime.MinValue);
            schedule.ScheduleInfo.IsImmediate = true;
            ((ReportScheduleInfoOnce)schedule.ScheduleInfo).OncePattern = ReportScheduleInfo.OncePatternType.Immediate;
            AddReport(schedule);
        }

        public void CreateOnceScheduleByDateTime(DateTime date, string name, TimeSpan time, SchedulerEmailInfo email)
        {
            var schedule = NewSchedule(ReportScheduleInfo.RecurrencePatternType.Once, name, email, time, DateTime.MinValue, true, 0, DateTime.MinValue);
            var info = (ReportScheduleInfoOnce)schedule.ScheduleInfo;
            info.OncePattern = ReportScheduleInfo.OncePatternType.SpecificDate;
            info.OnceSpecificDate = LocalDate.FromDateTime(date);
            AddReport(schedule);
        }

        public void CreateDailySchedule(string name, bool everyWeekday, int everyNDays, DateTime rangeStart, bool rangeNoEndDate,
            int rangeEndAfterNOccurrences, DateTime rangeEnd, SchedulerEmailInfo email, TimeSpan time)
        {
            var schedule = NewSchedule(ReportScheduleInfo.RecurrencePatternType.Daily, name, email, time, rangeStart, rangeNoEndDate, rangeEndAfterNOccurrences, rangeEnd);
            var info = (ReportScheduleInfoDaily)schedule.ScheduleInfo;
            info.DailyPattern = everyWeekday ? ReportScheduleInfo.DailyPatternType.WeekDays : ReportScheduleInfo.DailyPatternType.NDays;
            info.EveryNDays = everyWeekday ? 0 : everyNDays;
            AddReport(schedule);
        }

        public void CreateWeeklySchedule(string name, int everyNWeeks, List<DayOfWeek> daysOfWeek, DateTime rangeStart, bool rangeNoEndDate,
            int rangeEndAfterNOccurrences, DateTime rangeEnd, TimeSpan time, SchedulerEmailInfo email)
        {
            var schedule = NewSchedule(ReportScheduleInfo.RecurrencePatternType.Weekly, name, email, time, rangeStart, rangeNoEndDate, rangeEndAfterNOccurrences, rangeEnd);
            var info = (ReportScheduleInfoWeekly)schedule.ScheduleInfo;
            info.EveryNWeeks = everyNWeeks;
            foreach (var day in daysOfWeek) info.IsDayOfWeek[(int)day] = true;
            AddReport(schedule);
        }

        /// <summary>A day number above zero asks for that day of the month; zero for the week-of-month and day kind.</summary>
        public void CreateMonthlySchedule(string name, int everyNMonths, int numericDay, ReportScheduleInfo.WeekOfMonthType weekOfMonth,
            ReportScheduleInfo.DayOfWeekType dayOfWeek, DateTime rangeStart, bool rangeNoEndDate, int rangeEndAfterNOccurrences, DateTime rangeEnd,
            TimeSpan time, SchedulerEmailInfo email)
        {
            var schedule = NewSchedule(ReportScheduleInfo.RecurrencePatternType.Monthly, name, email, time, rangeStart, rangeNoEndDate, rangeEndAfterNOccurrences, rangeEnd);
            var info = (ReportScheduleInfoMonthly)schedule.ScheduleInfo;
            info.MonthlyPattern = numericDay > 0 ? ReportScheduleInfo.MonthlyPatternType.SpecificDay : ReportScheduleInfo.MonthlyPatternType.RelativeDay;
            info.SpecificDayOfMonth = numericDay;
            info.SpecificEveryNMonths = info.RelativeEveryNMonths = everyNMonths;
            info.RelativeWeekOfMonth = weekOfMonth;
            info.RelativeDayOfWeek = dayOfWeek;
            AddReport(schedule);
        }

        public void CreateYearlySchedule(string name, int month, int numericDay, ReportScheduleInfo.WeekOfMonthType weekOfMonth,
            ReportScheduleInfo.DayOfWeekType dayOfWeek, DateTime rangeStart, bool rangeNoEndDate, int rangeEndAfterNOccurrences, DateTime rangeEnd,
            TimeSpan time, SchedulerEmailInfo email)
        {
            var schedule = NewSchedule(ReportScheduleInfo.RecurrencePatternType.Yearly, name, email, time, rangeStart, rangeNoEndDate, rangeEndAfterNOccurrences, rangeEnd);
            var info = (ReportScheduleInfoYearly)schedule.ScheduleInfo;
            info.YearlyPattern = numericDay > 0 ? ReportScheduleInfo.YearlyPatternType.SpecificDay : ReportScheduleInfo.YearlyPatternType.RelativeDay;
            info.SpecificMonthOfYear = info.RelativeMonthOfYear = month;
            info.SpecificDayOfMonth = numericDay;
            info.RelativeWeekOfMonth = weekOfMonth;
            info.RelativeDayOfWeek = dayOfWeek;
            AddReport(schedule);
        }
    }
}
