using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Linq;
using NodaTime;

namespace WebReports.Api.Scheduler
{
    public enum JobStatus { Scheduled, Executing, Completed, Error }

    /// <summary>
    /// The state the scheduler service keeps for one job: identity, status, run counts and dates. It travels
    /// by value over remoting (the job list) and is stored as the "job" element of the job's XML.
    /// </summary>
    [Serializable]
    public partial class JobInfo
    {
        /// <summary>Type names of the jobs a host keeps.</summary>
        public const string WebReportType = "WebReport", BatchReportType = "BatchReport", SendEmailJobType = "SendEmailJob", DiskJobType = "DiskJob";

        public Guid JobId { get; set; }
        public string Name { get; set; }
        public string Type { get; set; } = WebReportType;
        public wrSchedulerJobType JobType { get; set; }
        public JobStatus Status { get; set; }
        public int ExecuteCount { get; set; }
        public int PercentComplete { get; set; }
        public DateTime LastExecuteDate { get; set; }
        public DateTime NextExecuteDate { get; set; }
        public DateTime LastReExecute { get; set; }
        public bool IsCacheValid { get; set; }
        public string ReportId { get; set; }
        public string UserId { get; set; }
        public string CompanyId { get; set; }
        public string LastError { get; set; }
        public string OutputFile { get; set; }
        /// <summary>The whole job XML, filled in job lists so callers can load the schedule.</summary>
        [NonSerializedXml] public string XMLData { get; set; }

        public Instant LastExecuteInstant { get { return ToInstant(LastExecuteDate); } }
        public Instant NextExecuteInstant { get { return ToInstant(NextExecuteDate); } }

        private static Instant ToInstant(DateTime d)
        {
            return d == DateTime.MinValue ? Instant.MinValue : Instant.FromDateTimeUtc(DateTime.SpecifyKind(d.ToUniversalTime(), DateTimeKind.Utc));
        }

        public XElement ToXml()
        {
            var e = new XElement("job");
            foreach (var p in GetType().GetProperties())
                if (p.CanWrite && p.GetCustomAttribute<NonSerializedXmlAttribute>() == null && p.GetValue(this, null) is object v)
                    e.Add(new XAttribute(p.Name, v is DateTime d ? d.ToString("o") : v));
            return e;
        }

        public static JobInfo FromXml(XElement e)
        {
            var job = new JobInfo();
            if (e == null) return job;
            foreach (var a in e.Attributes())
            {
                var p = typeof(JobInfo).GetProperty(a.Name.LocalName);
                if (p == null || !p.CanWrite) continue;
                var t = p.PropertyType;
                p.SetValue(job, t == typeof(Guid) ? Guid.Parse(a.Value) : t == typeof(DateTime) ? DateTime.Parse(a.Value, null, System.Globalization.DateTimeStyles.RoundtripKind)
                    : t.IsEnum ? Enum.Parse(t, a.Value) : Convert.ChangeType(a.Value, t, System.Globalization.CultureInfo.InvariantCulture), null);
            }
            return job;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    internal class NonSerializedXmlAttribute : Attribute { }

    /// <summary>Recipients, subject and body of a scheduled report's email (the SOAP schedule calls).</summary>
    public partial class SchedulerEmailInfo
    {
        public SchedulerEmailInfo(List<string> to, List<string> cc, List<string> bcc, string subject, string body, List<string> replyTo)
        {
            To = to ?? new List<string>();
            Cc = cc ?? new List<string>();
            Bcc = bcc ?? new List<string>();
            ReplyTo = replyTo ?? new List<string>();
            Subject = subject;
            Body = body;
        }

        public List<string> To { get; private set; }
        public List<string> Cc { get; private set; }
        public List<string> Bcc { get; private set; }
        public List<string> ReplyTo { get; private set; }
        public string Subject { get; private set; }
        public string Body { get; private set; }

        /// <summary>Turns email output on for the schedule and copies the addresses in.</summary>
        public void ApplyTo(ReportScheduleInfo info)
        {
            info.IsResultsOptionEmail = true;
            info.EmailToList.AddRange(To);
            info.EmailCcList.AddRange(Cc);
            info.EmailBccList.AddRange(Bcc);
            info.EmailReplyToList.AddRange(ReplyTo);
            info.EmailSubject = Subject;
            info.EmailBody = Body;
        }
    }
}
