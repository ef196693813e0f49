using System;
using System.Linq;
using System.Xml.Linq;
using WebReports.Api.Common;

namespace WebReports.Api.Scheduler
{
    /// <summary>
    /// One job as a scheduler host stores it: its state (JobInfo), its schedule and the report it runs, kept
    /// together in one XML document (root "webreports"). The web side builds it from a ReportSchedule and
    /// reads it back from GetJobInfoXml; the service loads it to fire the job.
    /// </summary>
    public partial class SchedulerJob
    {
        private readonly PageInfo pageInfo;

        public SchedulerJob(PageInfo pageInfo)
        {
            this.pageInfo = pageInfo;
        }

        public ReportScheduleInfo ScheduleInfo { get; set; }
        public JobInfo JobInfo { get; set; } = new JobInfo();
        /// <summary>Index of the host the job was found on, in the ReportScheduler's host list.</summary>
        public int HostIdx { get; set; }
        /// <summary>The stored XML of the report the job runs.</summary>
        public string ReportXml { get; set; }
        /// <summary>The setup the job was made under (its "config" element).</summary>
        public string ConfigXml { get; set; }
        public string ReportName { get { return ScheduleInfo == null ? null : ScheduleInfo.ReportName; } }

        /// <summary>Takes the schedule and the PageInfo's active report; a new job gets its JobInfo from the schedule.</summary>
        public void LoadSchedule(ReportSchedule schedule, JobInfo jobInfo)
        {
            ScheduleInfo = schedule.ScheduleInfo;
            ReportXml = GetActiveReportXml(pageInfo) ?? ReportXml;
            ConfigXml = GetConfigXml(pageInfo) ?? ConfigXml;
            JobInfo = jobInfo ?? new JobInfo();
            JobInfo.Name = ScheduleInfo.ScheduleName;
            JobInfo.JobType = ScheduleInfo.SchedulerJobType;
            JobInfo.Type = ScheduleInfo.IsBatchReport || ScheduleInfo.SchedulerJobType == wrSchedulerJobType.Batch ? JobInfo.BatchReportType : JobInfo.WebReportType;
            JobInfo.UserId = ScheduleInfo.UserId;
            JobInfo.CompanyId = ScheduleInfo.CompanyId;
            JobInfo.ReportId = GetActiveReportId(pageInfo) ?? JobInfo.ReportId;
        }

        /// <summary>Reads a job XML; with loadReport the job's report becomes the PageInfo's active report.</summary>
        public void LoadXml(string xml, bool loadReport, bool loadConfig)
        {
            var root = XElement.Parse(xml);
            JobInfo = JobInfo.FromXml(root.Element("job"));
            JobInfo.XMLData = xml;
            ScheduleInfo = ReportScheduleInfo.FromXml(root.Element("schedule"));
            var version = (int?)root.Attribute("version");
            if (version != null) ScheduleInfo.Version = version.Value;
            var report = root.Element("report");
            ReportXml = report == null || !report.HasElements ? null : report.Elements().First().ToString(SaveOptions.DisableFormatting);
            var config = root.Element("config");
            ConfigXml = config == null ? null : config.ToString(SaveOptions.DisableFormatting);
            if (loadReport && ReportXml != null && pageInfo != null) LoadReport();
        }

        public string GetXml()
        {
            return new XElement("webreports", new XAttribute("version", ScheduleInfo.Version),
                JobInfo.ToXml(), ScheduleInfo.ToXml(),
                new XElement("report", ReportXml == null ? null : XElement.Parse(ReportXml)),
                ConfigXml == null ? null : XElement.Parse(ConfigXml)).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>A user may edit a cache schedule whose visibility is no wider than the level allowed to them.</summary>
        public bool CanUserEditCacheSchedule(wrCacheVisibility level)
        {
            return (int)ScheduleInfo.CacheVisibility <= (int)level;
        }

        /// <summary>Brings a job XML of an older version up to the current one.</summary>
        public static string UpdateScheduleVersion(PageInfo pageInfo, string xml)
        {
            var root = XElement.Parse(xml);
            root.SetAttributeValue("version", ReportScheduleInfo.CurrentVersion);
            var schedule = root.Element("schedule");
            if (schedule != null) schedule.SetElementValue("Version", ReportScheduleInfo.CurrentVersion);
            return root.ToString(SaveOptions.DisableFormatting);
        }
    }
}
