using System;
using System.Xml.Linq;
using NodaTime;
using WebReports.Api.Common;

namespace WebReports.Api.Scheduler
{
    /// <summary>
    /// A schedule being made on the web side for the report active in the PageInfo: its schedule info and,
    /// when sent, the job XML (schedule, report, user) the scheduler host stores.
    /// </summary>
    public partial class ReportSchedule
    {
        private readonly PageInfo pageInfo;

        public ReportSchedule(PageInfo pageInfo)
        {
            this.pageInfo = pageInfo;
        }

        public ReportScheduleInfo ScheduleInfo { get; set; }

        public ReportScheduleInfo CreateScheduleInfo(string recurrencePattern, bool isNewSchedule)
        {
            return CreateScheduleInfo((ReportScheduleInfo.RecurrencePatternType)Enum.Parse(typeof(ReportScheduleInfo.RecurrencePatternType), recurrencePattern, true), isNewSchedule);
        }

        /// <summary>A new schedule info of the pattern; a new schedule starts today and carries the report's name.</summary>
        public ReportScheduleInfo CreateScheduleInfo(ReportScheduleInfo.RecurrencePatternType recurrencePattern, bool isNewSchedule)
        {
            var info = ReportScheduleInfo.Create(recurrencePattern);
            if (isNewSchedule)
            {
                info.RangeStartDate = LocalDate.FromDateTime(DateTime.Today);
                SchedulerJob.FillFromPageInfo(pageInfo, info);
            }
            if (ScheduleInfo != null)
            {
                info.ReportName = info.ReportName ?? ScheduleInfo.ReportName;
            }
            return ScheduleInfo = info;
        }

        /// <summary>Loads a schedule info from its XML (the "schedule" element or a job XML holding one).</summary>
        public void LoadXml(string xml)
        {
            var e = XElement.Parse(xml);
            ScheduleInfo = ReportScheduleInfo.FromXml(e.Name == "schedule" ? e : e.Element("schedule"));
        }

        /// <summary>The job XML sent to a scheduler host.</summary>
        public string GetXml()
        {
            var job = new SchedulerJob(pageInfo);
            job.LoadSchedule(this, null);
            return job.GetXml();
        }
    }
}
