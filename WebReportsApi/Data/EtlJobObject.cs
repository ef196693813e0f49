using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using NodaTime;
using WebReports.Api.Common;
using WebReports.Api.Scheduler;

namespace WebReports.Api.Data
{
    /// <summary>The setup's ETL jobs.</summary>
    public class EtlJobObjectCollection : List<EtlJobObject>
    {
        public EtlJobObject GetItem(string name)
        {
            return this.FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    public partial class EtlJobObject
    {
        PageInfo pageInfo;
        ReportScheduleInfo scheduleInfo;

        public EtlJobObject() { }
        public EtlJobObject(PageInfo pageInfo) { this.pageInfo = pageInfo; }

        /// <summary>The ETL report whose rows the job loads.</summary>
        public string ReportName { get; set; }
        public bool IsEnabled { get; set; }
        /// <summary>Empties the target object before loading.</summary>
        public bool ClearExistingData { get; set; }
        /// <summary>The job on the scheduler host (empty: not scheduled).</summary>
        public Guid JobId { get; set; }

        /// <summary>When the job runs (daily by default); stored as its XML.</summary>
        [XmlIgnore]
        public ReportScheduleInfo ScheduleInfo
        {
            get { return scheduleInfo ?? (scheduleInfo = ReportScheduleInfo.Create(ReportScheduleInfo.RecurrencePatternType.Daily)); }
        }

        public string ScheduleXml
        {
            get { return scheduleInfo == null ? null : scheduleInfo.GetXml(); }
            set { scheduleInfo = string.IsNullOrEmpty(value) ? null : ReportScheduleInfo.FromXml(value); }
        }

        /// <summary>Takes the recurrence the ETL screen posts (ETL jobs are daily; executeOnce: run it now, once).</summary>
        public void SetSchedulerInfo(EtlRecurrencePackage package, bool executeOnce)
        {
            var schedule = new ReportSchedule(pageInfo);
            schedule.CreateScheduleInfo(executeOnce ? "once" : string.IsNullOrEmpty(package.recurrencePattern) ? "daily" : package.recurrencePattern, JobId == Guid.Empty);
            scheduleInfo = schedule.ScheduleInfo;
            scheduleInfo.SchedulerJobType = wrSchedulerJobType.Etl;
            scheduleInfo.ScheduleName = scheduleInfo.EtlName = Name;
            scheduleInfo.ReportName = ReportName;
            scheduleInfo.IsImmediate = executeOnce || package.isImmediate;
            scheduleInfo.ScheduleTime = LocalDateTime.FromDateTime(package.scheduleTime).TimeOfDay;
            if (package.rangeStartDate != default(DateTime))
                scheduleInfo.RangeStartDate = LocalDate.FromDateTime(package.rangeStartDate);
        }

        /// <summary>
        /// Schedules the job and saves the setup. ETL needs the licence's "ETL" feature; without it the job is
        /// refused, and a new job leaves the setup again, so nothing of it is saved or scheduled.
        /// </summary>
        public void ScheduleAndSave()
        {
            WrLicense license = pageInfo.SetupData.General.License;
            if (!license.ValidLicense || !license.RegisteredFeatures.Contains("ETL"))
            {
                if (JobId == Guid.Empty)
                    pageInfo.SetupData.EtlObjects.Remove(this);
                throw new WrUserMessage("AdminEtlInvalidLicense", WrUserMessageType.Warning);
            }
            pageInfo.SetupData.SaveAdminData();
        }
    }
}
