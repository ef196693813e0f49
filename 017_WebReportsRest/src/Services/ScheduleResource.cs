/*
 * Wraps a single report-scheduler job for the REST layer: it creates a job from a ScheduleDetails
 * request, reopens an existing job by its id, reads it back as ScheduleDetails, applies partial
 * updates to it, and kills it. Incoming data goes through CreateReportSchedule, which uses
 * LoadReportInfo to load and check the report, then turns recurrence, filters, parameters, batch
 * and e-mail settings into a ReportSchedule for ReportScheduler. Outgoing data takes the reverse
 * path: LoadJobInfo parses the stored job XML into a SchedulerJob, and GetScheduleDetails converts
 * it and the active report back into ScheduleDetails. An update uses both paths, laying the
 * request over the read-back details and rebuilding the whole schedule. Scheduler and report calls
 * run inside PageInfoActive scopes for the instance's PageInfo, and several methods read and
 * reassign its ReportObjectFactory.Active report.
 */
namespace WebReports.Rest.Services {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using WebReports.Api;
    using WebReports.Api.Common;
    using WebReports.Api.Composite;
    using WebReports.Api.Composite.Chained;
    using WebReports.Api.Composite.Dashboard;
    using WebReports.Api.ExpressView;
    using WebReports.Api.Reports;
    using WebReports.Api.Scheduler;
    using WebReports.Rest.Schedules;
    using WebReports.Rest.Services.Accessors;

    using Api = Api.Api;

    public class ScheduleResource : IClientResource {
        /// <summary>
        /// One logger is shared by all instances; the costlier debug output below runs only when
        /// IsDebugEnabled is true.
        /// </summary>
        private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");

        /// <summary>
        /// Job information XML that the scheduler returns in the constructors; LoadJobInfo parses
        /// it, and the job-id constructor also reads its config node.
        /// </summary>
        private readonly string jobXml;
        /// <summary>
        /// Reassigned once inside the job-id constructor, which is allowed for a readonly field, so
        /// that the scheduler uses the PageInfo loaded from the job's config.
        /// </summary>
        private readonly ReportScheduler scheduler;
        /// <summary>
        /// Index of the scheduler host that holds this job. It is passed back with the job id to
        /// KillJob, GetJobInfoXml and UpdateSchedule.
        /// </summary>
        private readonly int hostId;

        /// <summary>
        /// Set only by LoadJobInfo. GetScheduleDetails, and therefore ApplyUpdateAndSave, read it,
        /// so they need an instance built by one of the two constructors that call LoadJobInfo.
        /// </summary>
        private SchedulerJob schedulerJob;
        private PageInfo pageInfo;
        /// <summary>
        /// Lazily supplies a PageInfo if the field was never set. Creating one is logged as an
        /// error, and the new object lacks the report that LoadReportInfo or LoadJobInfo would
        /// otherwise have set.
        /// </summary>
        private PageInfo PageInfo {
            get {
                if (this.pageInfo == null) {
                    this.pageInfo = new PageInfo(false, true, false);
                    logger.Error("PageInfo was null, creating new PageInfo " + this.pageInfo.PageInfoId);
                }
                return this.pageInfo;
            }
        }
        /// <summary>
        /// Backing field for Id. AddReport fills it through an out argument; the job-id constructor
        /// sets it through the property.
        /// </summary>
        private string id;

        /// <summary>
        /// Holds the parent filter lists while GetReportFilters rebuilds a nested tree.
        /// PushFilterLevel and PopFilterLevel must balance within one call, because the stack lives
        /// on the instance.
        /// </summary>
        private readonly Stack<List<ScheduleFilterElement>> filterStack = new Stack<List<ScheduleFilterElement>>();
        /// <summary>
        /// Number of filter groups already opened while AddFilterElement flattens a request tree.
        /// ProcessClientFilters resets it to zero, and each finished group lowers it by one.
        /// </summary>
        private int currentLevel;

        /// <summary>
        /// Base constructor: both the scheduler and the pageInfo field start from the Api's
        /// PageInfo. It loads no job, so schedulerJob stays null.
        /// </summary>
        public ScheduleResource(Api api) {
            this.scheduler = new ReportScheduler(api.PageInfo, false);
            this.pageInfo = api.PageInfo;
        }

        /// <summary>
        /// Constructor for executing the schedule
        /// </summary>
        public ScheduleResource(Api api, ScheduleDetails client) : this(api) {
            // The request is checked, and the report is loaded and validated, before anything is
            // added. A request that throws here never reaches AddReport.
            var schedule = this.CreateReportSchedule(client, true);
            // AddReport reports the new job's id and its host index through out arguments. The id
            // is then used through the Id property.
            this.scheduler.AddReport(schedule, out this.id, out this.hostId);
            // The XML is read back from the scheduler instead of being built locally, so later
            // reads describe the job as the scheduler stored it.
            this.jobXml = this.scheduler.GetJobInfoXml(this.hostId, this.Id);
            // Passing false keeps the PageInfo that LoadReportInfo has just filled with the active
            // report, rather than a fresh temporary one.
            this.LoadJobInfo(false);
        }

        /// <summary>
        /// Get the existing schedule
        /// </summary>
        public ScheduleResource(Api api, string jobId) : this(api) 
                {
            // These setup paths are needed only for PageInfo.LoadFromXml below.
            var tempPath = api.SetupData.TempPath;
            var binPath  = api.SetupData.BinPath ;
            var exportPath = api.SetupData.ExportPath;
            
            // The job id is kept as given. Guid.Parse on the next line throws a FormatException if
            // it is not a GUID, before any lookup runs.
            this.Id = jobId;

            // A negative host index means no host holds the job, and that becomes a
            // ResourceNotFound error.
            this.hostId = this.scheduler.GetHostIdxForJob(Guid.Parse(jobId), false);
            if (this.hostId < 0) {
                throw new LanvalinRestException(LanvalinRestExceptionId.ResourceNotFound, "Error - No Schedule Found for this Id.");
            }
            this.jobXml = this.scheduler.GetJobInfoXml(this.hostId, jobId);
            
            // The pageInfo field is replaced with the scope's PageInfo, so everything after this
            // point, including the rebuilt scheduler and LoadJobInfo, uses that object rather than
            // the Api's.
            using (var pageInfoActive = new PageInfoActive("ScheduleResource")) {
                this.pageInfo = pageInfoActive.PageInfo;
                logger.Debug("Switching to new PageInfo " + this.PageInfo.PageInfoId);
                var xmlDoc = new XmlDoc();
                xmlDoc.LoadXml(this.jobXml);
                // Only the job's config node is loaded into the new PageInfo, together with the
                // three setup paths; the last two arguments are passed as empty strings.
                this.PageInfo.LoadFromXml(xmlDoc.GetNode("config").OuterXml, tempPath, binPath, exportPath, string.Empty, string.Empty);
                
                //create a new scheduler that has the pageinfoid of this page info in it, so it can load the report from the right place
                this.scheduler = new ReportScheduler(this.PageInfo, false);
                
                // LoadJobInfo(false) reuses the PageInfo just configured from the job, so the
                // parsed SchedulerJob sees the same report and settings.
                this.LoadJobInfo(false);
            }
        }

        /// <summary>
        /// Set by AddReport or by the job-id constructor, then parsed as a GUID whenever it is sent
        /// to the scheduler.
        /// </summary>
        public string Id {
            get { return this.id; }
            set { this.id = value; }
        }

        /// <summary>
        /// Cancels the job on its host inside a scope for this instance's PageInfo. A non-GUID Id
        /// would throw in Guid.Parse first.
        /// </summary>
        public void KillJob() {
            using (new PageInfoActive(this.PageInfo, "KillJob")) {
                this.scheduler.KillJob(this.hostId, Guid.Parse(this.Id));
            }
        }
        

        /// <summary>
        /// Partial update: it reads the current job as ScheduleDetails, copies over each field the
        /// request sets (a null field means keep the stored value), then rebuilds the full schedule
        /// through CreateReportSchedule and replaces the stored one.
        /// </summary>
        public void ApplyUpdateAndSave(ScheduleDetails client) {
            // This read-back goes through VerifyScheduleDetails and, for chained reports, reloads
            // every item report, so it is the costly step of an update.
            ScheduleDetails select = this.GetScheduleDetails();

            // Each field follows the same rule: null in the request leaves the stored value as it
            // is.
            if (client.ScheduleName != null) select.ScheduleName = client.ScheduleName;
            
            // The report can't be swapped. Sending the same name is accepted, and leaving it out
            // keeps the stored report.
            if (client.ReportName != null && !client.ReportName.Equals(select.ReportName)) {
                throw new Exception("You cannot change the report with this interface");
            }
            if (client.ExportType != null) select.ExportType = client.ExportType;
            // The literal "{null}" clears the password. A plain null can't do this, because null
            // means "unchanged".
            if(client.Password != null) { select.Password = client.Password == "{null}" ? null : client.Password; }
            if (client.Recurrence != null) {
                // The comparison of two nullable booleans is lifted, so a stored value and a
                // request value that are equal leave the field alone.
                if (client.Recurrence.IsImmediate != null && client.Recurrence.IsImmediate != select.Recurrence.IsImmediate) 
                    select.Recurrence.IsImmediate = client.Recurrence.IsImmediate;
                if (client.Recurrence.RecurrenceRange != null) select.Recurrence.RecurrenceRange = client.Recurrence.RecurrenceRange;
                if(client.Recurrence.ScheduleTime != null) select.Recurrence.ScheduleTime = client.Recurrence.ScheduleTime;
                if (client.Recurrence.RepeatEvery != null) select.Recurrence.RepeatEvery = client.Recurrence.RepeatEvery;
                if (client.Recurrence.RepeatEveryHours != null) select.Recurrence.RepeatEveryHours = client.Recurrence.RepeatEveryHours;
                if (client.Recurrence.RepeatEveryMinutes != null) select.Recurrence.RepeatEveryMinutes = client.Recurrence.RepeatEveryMinutes;
                if(client.Recurrence.RepeatEveryEndTime != null) select.Recurrence.RepeatEveryEndTime = client.Recurrence.RepeatEveryEndTime;
                // "{null}" clears the range start date, just as it does for the password.
                // RangeEndDate has no such sentinel, so once it is set it can only be replaced.
                if(client.Recurrence.RangeStartDate !=null) select.Recurrence.RangeStartDate = client.Recurrence.RangeStartDate == "{null}" ? null : client.Recurrence.RangeStartDate;
                if(client.Recurrence.RangeEndDate !=null) select.Recurrence.RangeEndDate = client.Recurrence.RangeEndDate;
                if(client.Recurrence.OccurrencesToEnd != null) select.Recurrence.OccurrencesToEnd = client.Recurrence.OccurrencesToEnd;
                // With a pattern and either no type or the stored type, the existing pattern is
                // updated in place through UpdateRecurrenceValues.
                if (client.Recurrence.RecurrencePattern != null && (client.Recurrence.RecurrenceType == null || (select.Recurrence.RecurrenceType == client.Recurrence.RecurrenceType))) {
                    //apply recurrencePattern properties
                    select.UpdateRecurrenceValues(client);
                }
                else if(client.Recurrence.RecurrencePattern != null && select.Recurrence.RecurrenceType != client.Recurrence.RecurrenceType) {
                    // A new type is given along with a pattern. The whole stored pattern is
                    // cleared and only the sub-pattern for the new type is copied. Example: a job
                    // stored as Daily, with a request of type Weekly carrying a Weekly pattern,
                    // ends up with only the Weekly settings.
                    select.Recurrence.RecurrenceType = client.Recurrence.RecurrenceType;
                    // The clear drops the old type's settings, so the stored schedule never
                    // carries two sub-patterns.
                    select.Recurrence.RecurrencePattern.ClearAll();
                    switch (client.Recurrence.RecurrenceType) {
                        case ReportScheduleInfo.RecurrencePatternType.Once:
                            select.Recurrence.RecurrencePattern.Once = new Once(client.Recurrence.RecurrencePattern.Once);
                           break;
                        case ReportScheduleInfo.RecurrencePatternType.Daily:
                            select.Recurrence.RecurrencePattern.Daily = new Daily(client.Recurrence.RecurrencePattern.Daily);
                            break;
                        case ReportScheduleInfo.RecurrencePatternType.Weekly:
                            select.Recurrence.RecurrencePattern.Weekly = new Weekly(client.Recurrence.RecurrencePattern.Weekly);
                            break;
                        case ReportScheduleInfo.RecurrencePatternType.Monthly:
                            select.Recurrence.RecurrencePattern.Monthly = new Monthly(client.Recurrence.RecurrencePattern.Monthly);
                            break;
                        case ReportScheduleInfo.RecurrencePatternType.Yearly:
                            select.Recurrence.RecurrencePattern.Yearly = new Yearly(client.Recurrence.RecurrencePattern.Yearly);
                            break;
                         default:
                            // Reached only for a type value that is none of the five listed
                            // patterns.
                            throw new ArgumentOutOfRangeException();
                    }
                }
                else if (client.Recurrence.RecurrenceType != null && client.Recurrence.RecurrenceType != select.Recurrence.RecurrenceType) {
                    // Changing the type without a pattern is rejected, because the new type would
                    // otherwise have no settings to run on.
                    throw new LanvalinRestException("To change the Recurrence Type you must specify the new recurrence pattern");
                }
            }

            // Batch and recipient fields are merged one at a time; an address list sent in the
            // request replaces the stored list as a whole.
            if(client.Batch != null) {
                if (client.Batch.AttachReportToEmail != null) select.Batch.AttachReportToEmail = client.Batch.AttachReportToEmail;
                if(client.Batch.ToAddresses != null) select.Batch.ToAddresses = client.Batch.ToAddresses;
                if(client.Batch.CcAddresses != null) select.Batch.CcAddresses = client.Batch.CcAddresses;
                if(client.Batch.BatchEmailEntityCategory != null) select.Batch.BatchEmailEntityCategory = client.Batch.BatchEmailEntityCategory;
                if(client.Batch.BatchEmailEntity != null) select.Batch.BatchEmailEntity = client.Batch.BatchEmailEntity;
                if(client.Batch.BatchEmailField != null) select.Batch.BatchEmailField = client.Batch.BatchEmailField;
            }
            
            if(client.Recipients != null) {
                if (client.Recipients.EmailResults != null) select.Recipients.EmailResults = client.Recipients.EmailResults;
                if (client.Recipients.AttachOutputToEmail != null) select.Recipients.AttachOutputToEmail = client.Recipients.AttachOutputToEmail;
                if (client.Recipients.ToAddresses != null) select.Recipients.ToAddresses = client.Recipients.ToAddresses;
                if (client.Recipients.CcAddresses != null) select.Recipients.CcAddresses = client.Recipients.CcAddresses;
                if (client.Recipients.BccAddresses != null) select.Recipients.BccAddresses = client.Recipients.BccAddresses;
                if (client.Recipients.ReplyToAddresses != null) select.Recipients.ReplyToAddresses = client.Recipients.ReplyToAddresses;
                if (client.Recipients.EmailSubject != null) select.Recipients.EmailSubject = client.Recipients.EmailSubject;
                if (client.Recipients.EmailBody != null) select.Recipients.EmailBody = client.Recipients.EmailBody;            
            }

            // Filters and filter values are not merged. A non-null list replaces the stored one
            // entirely, so sending an empty list clears it.
            if(client.Filters != null) {
                select.Filters = client.Filters;
            }

            if(client.FilterValues != null) {
                select.FilterValues = client.FilterValues;
            }

            // Parameters are merged by identity. A request parameter updates the stored one that
            // has the same Id and the same set of report indexes, and otherwise it is appended.
            // Stored parameters that the request leaves out are kept.
            if (client.Parameters != null) {
                List<ScheduleParameter> finalClientParameters = select.Parameters.ToList();
                foreach (var param in client.Parameters) {
                    // Matching needs both the Id and the report set. Example: stored "Region" for
                    // reports [0] and request "Region" for reports [0,1] don't match, so a second
                    // "Region" entry is appended.
                    ScheduleParameter matchingClientParameter = select.Parameters.FirstOrDefault(x => x.Id == param.Id && this.CompareReportList(x.Reports, param.Reports));
                    if (matchingClientParameter == null) {
                        finalClientParameters.Add(new ScheduleParameter(param));
                    }
                    else {
                        matchingClientParameter.Value = param.Value;
                        matchingClientParameter.DisplayValue = param.DisplayValue;
                    }
                }

                // The merged list replaces the array. Its entries are the stored entries, updated
                // in place, followed by the appended ones.
                select.Parameters = finalClientParameters.ToArray();
            }

            // CreateReportSchedule loads the report again (loadReports true), so an update checks
            // report access and export type just as a create does.
            using (new PageInfoActive(this.PageInfo, "SchedulesService.ApplyUpdateAndSave")) {
                this.scheduler.UpdateSchedule(this.hostId, this.Id, CreateReportSchedule(select, true));
            }

        }

        /// <summary>
        /// Compares two report-index lists as sets of equal size. Both null counts as equal;
        /// exactly one null does not.
        /// </summary>
        private bool CompareReportList(List<int> list1, List<int> list2) {

            if (list1 == null && list2 == null)
                return true;

            if (list1 == null || list2 == null)
                return false;

            if (list1.Count != list2.Count)
                return false;

            // Both lists are sorted in place before an element-by-element compare, which also
            // reorders the caller's lists. Example: [2,0] and [0,2] both become [0,2] and are
            // equal; [1,1] and [1,2] differ at index 1.
            list1.Sort();
            list2.Sort();
            for (int i = 0; i < list1.Count; i++) {
                if (list1[i] != list2[i])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Loads the requested report into PageInfo, checks that it may run and that it allows the
        /// requested export type, then sets it as the active report whose filters and parameters
        /// CreateReportSchedule edits next.
        /// </summary>
        private void LoadReportInfo(ReportSchedule schedule, ScheduleDetails clientResource) {
            if(logger.IsDebugEnabled) logger.Debug($"LoadReportInfo for Id:{clientResource.ReportId} Name:'{clientResource.ReportName}'");
            if (string.IsNullOrEmpty(clientResource.ReportName) && clientResource.ReportId == null) {
                throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - Please include a valid Report Name or ID in your Schedule object. Folders can be separated by forward slashes.");
            }

            // The id, or the name when there is no id, is used only in log and error messages. The
            // repository lookup below uses ReportName.
            var reportId = clientResource.ReportId != null ? clientResource.ReportId.ToString() : clientResource.ReportName;
            schedule.ScheduleInfo.ReportName = clientResource.ReportName;

            ReportObject report;
            try {
                // Any exception from loading or validating becomes ResourceNotFound, with the
                // original message added, so callers see one error type.
                report = this.PageInfo.ReportObjectFactory.LoadFromRepository(clientResource.ReportName, null, true);
                report.Validate(false);
            }
            catch (Exception e) {
                logger.Error("Exception loading report " + reportId, e);
                throw new LanvalinRestException(LanvalinRestExceptionId.ResourceNotFound, "Exception Loading Report:" + e.Message);
            }

            if (report == null) {
                throw new LanvalinRestException(LanvalinRestExceptionId.ResourceNotFound, "Unable to locate report: " + reportId);
            }

            // Execution permission is checked on the loaded report itself, before it becomes the
            // active report.
            if (!report.IsExecuteAllowed) {
                throw new LanvalinRestException(LanvalinRestExceptionId.UnAuthorized, "Execution is not allowed for this report");
            }
            // Uses the pageInfo field directly. By this point the PageInfo getter has already run,
            // so the field is not null.
            this.pageInfo.ReportObjectFactory.Active = report;

            // For a dashboard the chained report it contains becomes the active report, so the
            // later filter and parameter steps see a Chained type.
            if (report is DashboardReport dashboardReport) {
                this.pageInfo.ReportObjectFactory.Active = dashboardReport.ChainedReport;
            }
            else if (report is ExpressView expressView) {
                expressView.ExportType = clientResource.ExportType ?? expressView.ExportType;
                ExpressViewConverter.ConvertForScheduler(this.pageInfo, expressView);
            }

            var exportTypeSupported = false;
            // Only Excel, PDF, Rtf and Csv can pass, each gated by the matching Allow flag on the
            // loaded report. Any other type, or a null type, matches no case and is rejected
            // below.
            switch (clientResource.ExportType) {
                case wrExportType.Excel:
                    exportTypeSupported = report.AllowOutputExcel;
                    break;
                case wrExportType.PDF:
                    exportTypeSupported = report.AllowOutputPdf;
                    break;
                case wrExportType.Rtf:
                    exportTypeSupported = report.AllowOutputRtf;
                    break;
                case wrExportType.Csv:
                    exportTypeSupported = report.AllowOutputCsv;
                    break;
            }

            // A null ExportType always throws here, so the cast on the next line never sees null.
            if (!exportTypeSupported) {
                throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, $"Error - The report {reportId} is not allowed to export to the type {clientResource.ExportType}");
            }

            // The export type is set on the loaded report and then copied to whatever report is
            // active, which may be a different object.
            report.ExportType = (wrExportType)clientResource.ExportType;
            // a dashboard's chained report and an ExpressView's converted report, scheduled in its place, were made before this
            this.pageInfo.ReportObjectFactory.Active.ExportType = report.ExportType;
        }
        

        /// <summary>
        /// Builds a ReportSchedule from request details. The order matters: verify the request,
        /// create the schedule info for the recurrence type, load the report, then apply
        /// recurrence, filters, filter values, parameters, batch and recipients to the schedule
        /// info and the active report. loadReports false skips the report load.
        /// </summary>
        private ReportSchedule CreateReportSchedule(ScheduleDetails client, bool loadReports) {
            var schedule = new ReportSchedule(this.PageInfo);

            // Validation runs before any state changes, so invalid details throw before a report
            // is loaded or the shared setup flags are touched.
            VerifyScheduleDetails.VerifySchedule(client);

            // No Recurrence, or IsImmediate true, makes a run-once immediate schedule. IsImmediate
            // null or false falls through to the recurring branch.
            if (client.Recurrence == null || client.Recurrence.IsImmediate != null && client.Recurrence.IsImmediate.Value) {
                schedule.CreateScheduleInfo(ReportScheduleInfo.RecurrencePatternType.Once, true);
                schedule.ScheduleInfo.IsImmediate = true;
            }
            else {
                // A missing RecurrenceType becomes the enum's default value through
                // GetValueOrDefault.
                var recurrenceType = client.Recurrence.RecurrenceType.GetValueOrDefault();
                schedule.CreateScheduleInfo(recurrenceType, true); schedule.ScheduleInfo.IsImmediate = false;
            }

            var si = schedule.ScheduleInfo;
            si.ScheduleName = client.ScheduleName;
            
            // The report is loaded after the schedule info exists because LoadReportInfo writes
            // ReportName into it.
            if(loadReports) this.LoadReportInfo(schedule, client);

            if (!si.IsImmediate) {
                if (client.Recurrence == null) throw new LanvalinRestException("Recurrence must be specified if not immediate");
                // Times arrive as TimeSpan text and are stored as whole seconds since midnight.
                // Example: "14:30" parses to 52200 seconds, which is LocalTime 14:30; any
                // fractional seconds are dropped by the int cast.
                var scheduleTime = TimeSpan.Parse(client.Recurrence.ScheduleTime);
                si.ScheduleTime = NodaTime.LocalTime.FromSecondsSinceMidnight((int) scheduleTime.TotalSeconds);
                // The .Value reads on RepeatEvery and, when it is true, on the hour, minute and
                // end-time fields throw if they are missing, so a recurring request must carry
                // them.
                si.RepeatEvery = client.Recurrence.RepeatEvery.Value;
                if (si.RepeatEvery) {
                    si.RepeatEveryHours = client.Recurrence.RepeatEveryHours.Value;
                    si.RepeatEveryMinutes = client.Recurrence.RepeatEveryMinutes.Value;

                    scheduleTime = TimeSpan.Parse(client.Recurrence.RepeatEveryEndTime);
                    si.RepeatEveryEndTime = NodaTime.LocalTime.FromSecondsSinceMidnight((int) scheduleTime.TotalSeconds);
                }

                // Range dates go through DateTime.Parse, which depends on the current culture.
                // Only the date part is kept.
                if (client.Recurrence.RangeStartDate != null) {
                    si.RangeStartDate = NodaTime.LocalDate.FromDateTime(DateTime.Parse(client.Recurrence.RangeStartDate));
                }

                if (client.Recurrence.RangeEndDate != null) {
                    si.RangeEndDate = NodaTime.LocalDate.FromDateTime(DateTime.Parse(client.Recurrence.RangeEndDate));
                }

                if (client.Recurrence.OccurrencesToEnd != null) {
                    si.RangeNOccurences = client.Recurrence.OccurrencesToEnd.Value;
                }

                if (client.Recurrence.RecurrenceRange != null) {
                    si.RecurrenceRange = client.Recurrence.RecurrenceRange.Value;
                }

                var pattern = client.Recurrence.RecurrencePattern;
                // The cast in each case relies on CreateScheduleInfo having built the ScheduleInfo
                // subtype that matches the chosen pattern.
                switch (si.RecurrencePattern) {
                    case ReportScheduleInfo.RecurrencePatternType.Once:
                        // A Once recurrence is always pinned to a specific date, parsed exactly as
                        // yyyy-MM-dd. Example: "2024-03-05" is accepted, "03/05/2024" throws.
                        var onceInfo = (ReportScheduleInfoOnce)si;
                        onceInfo.OncePattern = ReportScheduleInfo.OncePatternType.SpecificDate;
                        onceInfo.OnceSpecificDate = NodaTime.LocalDate.FromDateTime(DateTime.ParseExact(pattern.Once.OnceDate, "yyyy-MM-dd", null));
                        break;
                    case ReportScheduleInfo.RecurrencePatternType.Daily:
                        var dailyInfo = (ReportScheduleInfoDaily)si;
                       
                        // Every weekday ignores the day interval. Otherwise the pattern repeats
                        // every N days, with N required.
                        if (pattern.Daily.IsEveryWeekday.Value) {
                            dailyInfo.DailyPattern = ReportScheduleInfo.DailyPatternType.EveryWeekday;
                        }
                        else {
                            dailyInfo.DailyPattern = ReportScheduleInfo.DailyPatternType.EveryNDays;
                            dailyInfo.EveryNDays = pattern.Daily.DailyNumberOfDaysInterval.Value;
                        }

                        break;
                    case ReportScheduleInfo.RecurrencePatternType.Weekly:
                        var weeklyInfo = (ReportScheduleInfoWeekly)si;
                        weeklyInfo.EveryNWeeks = pattern.Weekly.WeeklyNumberOfWeeksInterval.Value;
                        // Day flags are copied by position, and a null entry leaves that day's
                        // existing flag as it is. A request array longer than IsDayOfWeek would
                        // index past its end.
                        for (int i = 0; i < pattern.Weekly.WeeklyDaysOfWeek.Length; i++) {
                            if(pattern.Weekly.WeeklyDaysOfWeek[i] != null)
                                weeklyInfo.IsDayOfWeek[i] = pattern.Weekly.WeeklyDaysOfWeek[i].Value;
                        }
                        break;
                    case ReportScheduleInfo.RecurrencePatternType.Monthly:
                        var monthlyInfo = (ReportScheduleInfoMonthly)si;
                        // IsOnSpecificDayOfMonth picks between a fixed day number every N months
                        // and a relative weekday, such as a given week position and weekday, every
                        // N months.
                        monthlyInfo.MonthlyPattern = pattern.Monthly.IsOnSpecificDayOfMonth.Value ? ReportScheduleInfo.MonthlyPatternType.SpecificDayOfMonth : ReportScheduleInfo.MonthlyPatternType.SpecificDayOfWeek;
                        switch (monthlyInfo.MonthlyPattern) {
                                case ReportScheduleInfo.MonthlyPatternType.SpecificDayOfMonth:
                                    monthlyInfo.SpecificDayOfMonth = pattern.Monthly.MonthlySpecificDayNumber.Value;
                                    monthlyInfo.SpecificEveryNMonths = pattern.Monthly.MonthlySpecificEveryNMonths.Value;
                                break;
                                case ReportScheduleInfo.MonthlyPatternType.SpecificDayOfWeek:
                                    monthlyInfo.RelativeEveryNMonths = pattern.Monthly.MonthlyRelativeEveryNMonths.Value;
                                    monthlyInfo.RelativeWeekOfMonth = pattern.Monthly.MonthlyDayPosition.Value;
                                    monthlyInfo.RelativeDayOfWeek = pattern.Monthly.MonthlyDayOfWeek.Value;
                                break;
                                default:
                                throw new ArgumentOutOfRangeException();
                        }
                        break;
                    case ReportScheduleInfo.RecurrencePatternType.Yearly:
                        var yearlyInfo = (ReportScheduleInfoYearly)si;
                        // As for monthly: true picks a fixed month and day number, false picks a
                        // relative weekday within a given month.
                        yearlyInfo.YearlyPattern = pattern.Yearly.IsOnSpecificDayOfYear.Value ? ReportScheduleInfo.YearlyPatternType.SpecificMonthAndDayOfMonth : ReportScheduleInfo.YearlyPatternType.SpecificDayOfWeekAndMonth;
                        switch (yearlyInfo.YearlyPattern) {
                               case  ReportScheduleInfo.YearlyPatternType.SpecificMonthAndDayOfMonth:
                                   yearlyInfo.SpecificDayOfMonth = pattern.Yearly.YearlySpecificDayNumber.Value;
                                   yearlyInfo.SpecificMonthOfYear = pattern.Yearly.YearlySpecificMonth.Value;
                               break;
                               case ReportScheduleInfo.YearlyPatternType.SpecificDayOfWeekAndMonth:
                                   yearlyInfo.RelativeDayOfWeek = pattern.Yearly.YearlyRelativeDayOfWeek.Value;
                                   yearlyInfo.RelativeWeekOfMonth = pattern.Yearly.YearlyRelativeWeekPosition.Value;
                                   yearlyInfo.RelativeMonthOfYear = pattern.Yearly.YearlyRelativeMonth.Value;
                               break;
                               default:
                               throw new ArgumentOutOfRangeException();
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            // Tree filters apply only when the list is non-empty and a report is active. They are
            // written into the report's own filter list, not into the schedule info.
            if (client.Filters != null && client.Filters.Count > 0 && this.PageInfo.ReportObjectFactory.Active != null) {
                switch (this.pageInfo.ReportObjectFactory.Active.ReportType) {
                    case wrReportType.Advanced:
                    case wrReportType.Simple:
                        // Existing report filters are cleared first, so the request's flattened
                        // tree fully replaces them.
                        this.PageInfo.Report.Filters.Clear();
                        this.PageInfo.Report.Filters.AddRange(this.ProcessClientFilters(client.Filters));
                        break;
                    case wrReportType.Chained:
                        // Chained reports take per-item filter values through FilterValues instead
                        // of a filter tree.
                        throw new LanvalinRestException("Filters cannot be defined for a Chained Report");
                    default:
                        logger.Error($"Report Type {this.pageInfo.ReportObjectFactory.Active.ReportType} is not valid in this context");
                        throw new ArgumentOutOfRangeException();
                }

                // Logs each filter with its grouping counts, which helps when checking how
                // ProcessClientFilters flattened the tree.
                if (logger.IsDebugEnabled) {
                    foreach (var filter in this.PageInfo.Report.Filters) {
                        logger.Debug($"Filter {filter.FilterText} {filter.Operator} {string.Join(",", filter.ValueStr)} Group:{filter.GroupWithNext} Start:{filter.GroupStartCnt} End:{filter.GroupEndCnt}");
                    }
                }
            }

            // Filter values are the chained-report counterpart of Filters. They are written into
            // each chained item and refused for Advanced and Simple reports.
            if(client.FilterValues != null && client.FilterValues.Count > 0 && this.PageInfo.ReportObjectFactory.Active != null) {
                switch (this.pageInfo.ReportObjectFactory.Active.ReportType) {
                    case wrReportType.Advanced:
                    case wrReportType.Simple:
                        throw new LanvalinRestException("Filter Values cannot be defined for an Advanced Report");
                    case wrReportType.Chained:
                        var chainedReport = this.PageInfo.ReportObjectFactory.Active as ChainedReport;
                        this.UpdateChainedFilters(chainedReport, client.FilterValues);
                        break;
                    default:
                        logger.Error($"Report Type {this.pageInfo.ReportObjectFactory.Active.ReportType} is not valid in this context");
                        throw new ArgumentOutOfRangeException();
                }
            }

            // Unlike the filter blocks, this reads the active report without a null check, and
            // only Advanced and Chained types are accepted.
            if (client.Parameters != null) {
                switch (this.pageInfo.ReportObjectFactory.Active.ReportType) {
                    case wrReportType.Advanced:
                        // The report's exec parameters are rebuilt, and every request parameter
                        // must name one of them.
                        if (this.PageInfo?.Report != null) {
                            this.PageInfo.Report.CreateExecParameters();
                            var parameterCollection = new ParameterCollection();
                            foreach (var param in client.Parameters) {
                                var matchingReportParam = this.PageInfo.Report.ExecParameters.FirstOrDefault(x => x.Id == param.Id);

                                if (matchingReportParam == null) {
                                    throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - Parameter " + param.Id + " does not exist. Check that this parameter is correctly configured in Lanvalin or is referenced on the scheduled report.");
                                }

                                // Only prompting parameters may be set from a schedule.
                                if (!matchingReportParam.Prompt) {
                                    throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - Parameter " + matchingReportParam.Id + " must be prompting to be assigned a prompting value. Add Prompt Text to the parameter in the Parameter Config or via the Parameters REST endpoint.");
                                }

                                // Each new Parameter starts as a copy of the report's definition,
                                // with only Value and DisplayValue taken from the request.
                                parameterCollection.Add(new Parameter(matchingReportParam) {Value = param.Value, DisplayValue = param.DisplayValue});
                            }

                            // The collected parameters are applied in one call after all of them
                            // have passed the checks, so a bad parameter leaves the report's
                            // parameters untouched.
                            this.PageInfo.Report.ExecParameters.SetFromCollection(parameterCollection, false);
                        }

                        break;
                    case wrReportType.Chained:
                        // Each parameter lists the chained item indexes it targets. Indexes
                        // outside the item range are skipped because the loop visits only existing
                        // items. Example: Reports [0,2] with two items updates item 0 only.
                        var chainedReport = this.PageInfo.ReportObjectFactory.Active as ChainedReport;
                        foreach (var parameter in client.Parameters) {
                            for (int reportIndex = 0; reportIndex < chainedReport.ReportItems.Count; reportIndex++) {
                                if (parameter.Reports.Contains(reportIndex)) {
                                    var reportItem = chainedReport.ReportItems[reportIndex];
                                    // Any stored value with the same name is removed before the
                                    // new one is added, so each item keeps a single entry per
                                    // parameter. Null value and display text become empty strings.
                                    reportItem.ParameterValues.Remove(reportItem.ParameterValues.FirstOrDefault(x => x.Name == parameter.Id));
                                    reportItem.ParameterValues.Add(new ParameterValue {Name = parameter.Id, Value = parameter.Value ?? string.Empty, DisplayValue = parameter.DisplayValue ?? string.Empty, IsAssignedValue = false});
                                }
                            }
                        }

                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            if(client.Batch != null) {
                // A non-null Batch switches on batch mode. Both address lists are added as given (none: empty).
                si.IsBatchReport = true;
                si.BatchEmailToList.AddRange(client.Batch.ToAddresses ?? new string[0]);
                si.BatchEmailCcList.AddRange(client.Batch.CcAddresses ?? new string[0]);
                // Category, entity and field are copied as given, including nulls.
                si.BatchCategory = client.Batch.BatchEmailEntityCategory;
                si.BatchEntity = client.Batch.BatchEmailEntity;
                si.BatchField = client.Batch.BatchEmailField;
            }
            else {
                si.IsBatchReport = false;
            }

            // Address lists are appended to the schedule info's lists, while subject and body are
            // assigned even when they are null.
            if(client.Recipients != null) {
                if(client.Recipients.EmailResults != null) {
                    si.IsResultsOptionEmail = client.Recipients.EmailResults.Value;
                    if(client.Recipients.EmailResults.Value) {
                        // Turning on e-mailed results also switches on IsEmailScheduledReports in
                        // the shared setup data, and the else branch below switches it off. The
                        // last schedule built therefore sets this flag for every user of that
                        // setup.
                        this.pageInfo.SetupData.General.IsEmailScheduledReports = true;
                    }
                }
                if (client.Recipients.AttachOutputToEmail != null) {
                    si.IncludeReportAttachment = client.Recipients.AttachOutputToEmail.Value;
                }

                if (client.Recipients.ToAddresses != null) {
                    si.EmailToList.AddRange(client.Recipients.ToAddresses);
                }

                if (client.Recipients.CcAddresses != null) {
                    si.EmailCcList.AddRange(client.Recipients.CcAddresses);
                }

                if (client.Recipients.BccAddresses != null) {
                    si.EmailBccList.AddRange(client.Recipients.BccAddresses);
                }

                if (client.Recipients.ReplyToAddresses != null) {
                    si.EmailReplyToList.AddRange(client.Recipients.ReplyToAddresses);
                }

                si.EmailSubject = client.Recipients.EmailSubject;
                si.EmailBody = client.Recipients.EmailBody;
            }
            else {
                si.IsResultsOptionEmail = false;
                this.pageInfo.SetupData.General.IsEmailScheduledReports = false;
            }
            return schedule;
        }

        /// <summary>
        /// Writes request filter values into each chained item they name. Report indexes are used
        /// directly, so an index outside the item list throws.
        /// </summary>
        private void UpdateChainedFilters(ChainedReport chainedReport, List<ScheduleFilterValue> filterValues) {
            foreach (var filterValue in filterValues) {
                foreach (var reportIndex in filterValue.Reports) {
                    var reportItem = chainedReport.ReportItems[reportIndex];
                    // Filters are matched by display name. A missing one is created with
                    // IsAssignedValue false, the same marker that LoadFilters treats as not yet
                    // assigned.
                    var existingFilter = reportItem.FilterValues.FirstOrDefault(x => x.DisplayName == filterValue.FilterText);
                    if (existingFilter == null) {
                        existingFilter = new FilterValue {PageInfo = this.PageInfo, DisplayName = filterValue.FilterText, Operator = filterValue.Operator, IsAssignedValue = false};
                        reportItem.FilterValues.Add(existingFilter);
                    }

                    // The value list is replaced, not merged, so the request's values become the
                    // filter's complete set.
                    existingFilter.Values = new List<FilterValueItem>();
                    foreach (var value in filterValue.Values) {
                        existingFilter.Values.Add(new FilterValueItem { Value = value});
                    }
                }
            }
        }

        /// <summary>
        /// Flattens the request's filter tree into the report's flat filter list. Nesting is
        /// recorded as GroupStartCnt and GroupEndCnt counts on the first and last filters of each
        /// group.
        /// </summary>
        private List<Filter> ProcessClientFilters(List<ScheduleFilterElement> filters) {
            // Reset because currentLevel is instance state left over from any earlier call.
            this.currentLevel = 0;
            var finalFilters = new List<Filter>();

            foreach (var filterElement in filters) {
                finalFilters.AddRange(this.AddFilterElement(filterElement));
            }

            return finalFilters;
        }

        /// <summary>
        /// Recursive step: a leaf node yields one Filter, and a group node yields its children's
        /// filters with the group's start and end added. groupLevel is the depth of the enclosing
        /// group, and isFirst marks the first child of a group.
        /// </summary>
        private List<Filter> AddFilterElement(ScheduleFilterElement element, int groupLevel = 0, bool isFirst = false) {
            var elementList = new List<Filter>();

            var filter = element.Filter;
            if (element.Filter != null) {

                var groupStartCount = 0;
                // Only the first leaf of a group opens groups, by as many levels as the depth is
                // ahead of currentLevel. Example: Group[Group[A]] reaches A at level 2 with
                // currentLevel 0, so A gets GroupStartCnt 2.
                if (isFirst && groupLevel > this.currentLevel) {
                    groupStartCount = groupLevel - this.currentLevel;
                    this.currentLevel += groupStartCount;
                }

                // Each leaf starts with no grouping flags and Prompt set to true. The request's
                // values are added below as DataValues.
                var repFilter = new Filter(this.PageInfo) {FilterText = filter.FilterText, Operator = filter.Operator, AndFlag = filter.AndFlag, GroupWithNext = false, GroupStartCnt = groupStartCount, GroupEndCnt = 0, Prompt = true, DataValues = new DataValueCollection()};
                repFilter.DataValues.AddRange(filter.Values.Select(value => new DataValue(this.PageInfo) {Value = value}));
                elementList.Add(repFilter);
                // A node with both Filter and Group is rejected, and the check runs after the leaf
                // filter has been built.
                if (element.Group != null && element.Group.Count > 0) {
                    throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Cannot specify both Filter and Group in the same filter node");
                }
                return elementList;
            }

            // A node must hold either a Filter or a Group. An empty Group produces no filters and
            // changes no levels.
            if (element.Group == null) {
                throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Filter and Group cannot both be null in the same node");
            }

            // Trace for Group[A, Group[B, C]]: A gets start 1; B gets start 1 at level 2; C's end
            // count becomes 1 when the inner group closes and 2 when the outer one does. The flat
            // result is A(start 1), B(start 1), C(end 2).
            if (element.Group.Count > 0) {
                groupLevel++;
                for (int i = 0; i < element.Group.Count; i++) {
                    var filterElement = element.Group[i];
                    elementList.AddRange(this.AddFilterElement(filterElement, groupLevel, i == 0));
                }

                // Closing a group adds to the end count of its last filter, even when that filter
                // also closes inner groups, and drops currentLevel by one.
                var lastFilter = elementList[elementList.Count - 1];
                lastFilter.GroupEndCnt = lastFilter.GroupEndCnt + 1;
                this.currentLevel--;
            }

            return elementList;
        }

        /// <summary>
        /// Parses jobXml into a new SchedulerJob within a PageInfoActive scope. The pageInfo field
        /// becomes the scope's PageInfo, which is a fresh temporary one unless useTempPageInfo is
        /// false.
        /// </summary>
        private void LoadJobInfo(bool useTempPageInfo = true) {
            // Both constructors pass false, so the job is loaded against the PageInfo that holds
            // its report.
            using (var pageInfoActive = new PageInfoActive(useTempPageInfo ? new PageInfo(false, true, false) : this.PageInfo, "ScheduleResource")) {
                this.pageInfo = pageInfoActive.PageInfo;
                this.schedulerJob = new SchedulerJob(this.PageInfo);
                this.schedulerJob.LoadXml(this.jobXml, true, false);
            }
        }

        /// <summary>
        /// Builds ScheduleDetails from the loaded SchedulerJob and the active report.
        /// ApplyUpdateAndSave uses the result as its starting point, so every field filled here can
        /// be sent back through CreateReportSchedule.
        /// </summary>
        public ScheduleDetails GetScheduleDetails() {
            var scheduleDetails = new ScheduleDetails();
            using (new PageInfoActive(this.PageInfo, "ScheduleResource.GetScheduleDetails")) {
                // Reads schedulerJob, which is null unless LoadJobInfo has run.
                scheduleDetails.Id = this.schedulerJob.JobInfo.JobId.ToString();
                scheduleDetails.ScheduleName = this.schedulerJob.ScheduleInfo.ScheduleName;
                scheduleDetails.Password = this.schedulerJob.ScheduleInfo.Password;
                scheduleDetails.ReportName = this.schedulerJob.ScheduleInfo.ReportName;
                scheduleDetails.JobType = ScheduleAccessor.JobTypeToScheduleJobType(this.schedulerJob.JobInfo.Type);
                // Export type and report id come from the plain report when there is one,
                // otherwise from the job's chained report. With neither, both stay unset.
                if (this.PageInfo.Report != null) {
                    scheduleDetails.ExportType = this.PageInfo.Report.ExecExportType;
                    scheduleDetails.ReportId = this.PageInfo.Report.ReportId;
                }
                else if (this.schedulerJob.chainedReport != null) {
                    scheduleDetails.ExportType = this.schedulerJob.chainedReport.ExecExportType;
                    scheduleDetails.ReportId = this.schedulerJob.chainedReport.ReportId;
                }

                // A job counts as an archive only when it does not use the execution cache and its
                // type is exactly "DiskJob".
                scheduleDetails.IsArchive = !this.schedulerJob.ScheduleInfo.IsExecutionCache && this.schedulerJob.JobInfo.Type == "DiskJob";

                scheduleDetails.Recurrence = new ScheduleRecurrence {
                    IsImmediate = this.schedulerJob.ScheduleInfo.IsImmediate
                };

                // Recurrence settings are reported only for recurring jobs. Immediate jobs return
                // just IsImmediate.
                if (!this.schedulerJob.ScheduleInfo.IsImmediate) {
                    scheduleDetails.Recurrence.RecurrenceType = this.schedulerJob.ScheduleInfo.RecurrencePattern;
                    scheduleDetails.Recurrence.RecurrenceRange = this.schedulerJob.ScheduleInfo.RecurrenceRange;
                    // Times are written as HH:mm, which is the form CreateReportSchedule parses
                    // back. Any seconds are dropped, so 14:30:45 reads back as "14:30".
                    scheduleDetails.Recurrence.ScheduleTime = $"{this.schedulerJob.ScheduleInfo.ScheduleTime:HH:mm}";
                    scheduleDetails.Recurrence.RepeatEvery = this.schedulerJob.ScheduleInfo.RepeatEvery;
                    if (this.schedulerJob.ScheduleInfo.RepeatEvery) {
                        scheduleDetails.Recurrence.RepeatEveryHours = this.schedulerJob.ScheduleInfo.RepeatEveryHours;
                        scheduleDetails.Recurrence.RepeatEveryMinutes = this.schedulerJob.ScheduleInfo.RepeatEveryMinutes;
                        scheduleDetails.Recurrence.RepeatEveryEndTime = $"{this.schedulerJob.ScheduleInfo.RepeatEveryEndTime:HH:mm}";
                    }

                    // A date of 0001-01-01 is treated as unset and returned as null, otherwise as
                    // yyyy-MM-dd.
                    scheduleDetails.Recurrence.RangeStartDate = this.schedulerJob.ScheduleInfo.RangeStartDate == new NodaTime.LocalDate(1, 1, 1) ? null : $"{this.schedulerJob.ScheduleInfo.RangeStartDate:yyyy-MM-dd}";

                    scheduleDetails.Recurrence.RangeEndDate = this.schedulerJob.ScheduleInfo.RangeEndDate == new NodaTime.LocalDate(1, 1, 1) ? null : $"{this.schedulerJob.ScheduleInfo.RangeEndDate:yyyy-MM-dd}";

                    scheduleDetails.Recurrence.OccurrencesToEnd = this.schedulerJob.ScheduleInfo.RangeNOccurences;

                    scheduleDetails.Recurrence.RecurrencePattern = new ScheduleRecurrencePattern();

                    switch (this.schedulerJob.ScheduleInfo.RecurrencePattern) {
                        case ReportScheduleInfo.RecurrencePatternType.Once:
                            scheduleDetails.Recurrence.RecurrencePattern.Once = new Once();
                            ReportScheduleInfoOnce onceInfo = (ReportScheduleInfoOnce)this.schedulerJob.ScheduleInfo;
                            scheduleDetails.Recurrence.RecurrencePattern.Once.OnceDate = $"{onceInfo.OnceSpecificDate:yyyy-MM-dd}";
                            break;
                        case ReportScheduleInfo.RecurrencePatternType.Daily:
                            scheduleDetails.Recurrence.RecurrencePattern.Daily = new Daily();
                            ReportScheduleInfoDaily dailyInfo = (ReportScheduleInfoDaily) this.schedulerJob.ScheduleInfo;

                            scheduleDetails.Recurrence.RecurrencePattern.Daily.IsEveryWeekday = dailyInfo.DailyPattern == ReportScheduleInfo.DailyPatternType.EveryWeekday ? true : false;
                            // Every weekday reports an interval of 0, since no day count applies
                            // to it.
                            scheduleDetails.Recurrence.RecurrencePattern.Daily.DailyNumberOfDaysInterval = scheduleDetails.Recurrence.RecurrencePattern.Daily.IsEveryWeekday.Value ? 0 : dailyInfo.EveryNDays;
                            break;
                        case ReportScheduleInfo.RecurrencePatternType.Weekly:
                            scheduleDetails.Recurrence.RecurrencePattern.Weekly = new Weekly();
                            ReportScheduleInfoWeekly weeklyInfo = (ReportScheduleInfoWeekly) this.schedulerJob.ScheduleInfo;

                            // Day flags are returned as a nullable array of the same length, so
                            // they map back by position in CreateReportSchedule.
                            scheduleDetails.Recurrence.RecurrencePattern.Weekly.WeeklyDaysOfWeek = new bool?[weeklyInfo.IsDayOfWeek.Length];
                            for (int i = 0; i < weeklyInfo.IsDayOfWeek.Length; i++) {
                                scheduleDetails.Recurrence.RecurrencePattern.Weekly.WeeklyDaysOfWeek[i] = weeklyInfo.IsDayOfWeek[i];
                            }

                            scheduleDetails.Recurrence.RecurrencePattern.Weekly.WeeklyNumberOfWeeksInterval = weeklyInfo.EveryNWeeks;
                            break;
                        case ReportScheduleInfo.RecurrencePatternType.Monthly:
                            scheduleDetails.Recurrence.RecurrencePattern.Monthly= new Monthly();
                            ReportScheduleInfoMonthly monthlyInfo = (ReportScheduleInfoMonthly)this.schedulerJob.ScheduleInfo;

                           switch (monthlyInfo.MonthlyPattern) {
                               case ReportScheduleInfo.MonthlyPatternType.SpecificDayOfMonth:
                                   scheduleDetails.Recurrence.RecurrencePattern.Monthly.IsOnSpecificDayOfMonth = true;
                                   scheduleDetails.Recurrence.RecurrencePattern.Monthly.MonthlySpecificDayNumber = monthlyInfo.SpecificDayOfMonth;
                                   scheduleDetails.Recurrence.RecurrencePattern.Monthly.MonthlySpecificEveryNMonths = monthlyInfo.SpecificEveryNMonths;
                                   break;
                               case ReportScheduleInfo.MonthlyPatternType.SpecificDayOfWeek:
                                   scheduleDetails.Recurrence.RecurrencePattern.Monthly.IsOnSpecificDayOfMonth = false;
                                   scheduleDetails.Recurrence.RecurrencePattern.Monthly.MonthlyDayPosition = monthlyInfo.RelativeWeekOfMonth;
                                   scheduleDetails.Recurrence.RecurrencePattern.Monthly.MonthlyDayOfWeek = monthlyInfo.RelativeDayOfWeek;
                                   scheduleDetails.Recurrence.RecurrencePattern.Monthly.MonthlyRelativeEveryNMonths = monthlyInfo.RelativeEveryNMonths;
                                   break;
                               default:
                                   throw new ArgumentOutOfRangeException();
                           }
                            break;
                        case ReportScheduleInfo.RecurrencePatternType.Yearly:
                            scheduleDetails.Recurrence.RecurrencePattern.Yearly = new Yearly();
                            ReportScheduleInfoYearly yearlyInfo = (ReportScheduleInfoYearly) this.schedulerJob.ScheduleInfo;
                            
                            switch (yearlyInfo.YearlyPattern) {
                                case ReportScheduleInfo.YearlyPatternType.SpecificMonthAndDayOfMonth:
                                    scheduleDetails.Recurrence.RecurrencePattern.Yearly.IsOnSpecificDayOfYear = true;
                                    scheduleDetails.Recurrence.RecurrencePattern.Yearly.YearlySpecificMonth = yearlyInfo.SpecificMonthOfYear;
                                    scheduleDetails.Recurrence.RecurrencePattern.Yearly.YearlySpecificDayNumber = yearlyInfo.SpecificDayOfMonth;
                               break;
                                case ReportScheduleInfo.YearlyPatternType.SpecificDayOfWeekAndMonth:
                                    scheduleDetails.Recurrence.RecurrencePattern.Yearly.IsOnSpecificDayOfYear = false;
                                    scheduleDetails.Recurrence.RecurrencePattern.Yearly.YearlyRelativeWeekPosition = yearlyInfo.RelativeWeekOfMonth;
                                    scheduleDetails.Recurrence.RecurrencePattern.Yearly.YearlyRelativeDayOfWeek = yearlyInfo.RelativeDayOfWeek;
                                    scheduleDetails.Recurrence.RecurrencePattern.Yearly.YearlyRelativeMonth = yearlyInfo.RelativeMonthOfYear;
                               break;
                               default:
                                throw new ArgumentOutOfRangeException();
                            }
                            break;
                    }
                }

                // Batch settings are returned only for batch jobs, so a non-batch job keeps Batch
                // null and stays non-batch after an update.
                if (this.schedulerJob.ScheduleInfo.IsBatchReport) {
                    scheduleDetails.Batch = new ScheduleBatchInfo {
                        AttachReportToEmail = this.schedulerJob.ScheduleInfo.SendReportInEmail,
                        ToAddresses = this.schedulerJob.ScheduleInfo.BatchEmailToList.ToArray(),
                        CcAddresses = this.schedulerJob.ScheduleInfo.BatchEmailCcList.ToArray(),
                        BatchEmailEntityCategory = this.schedulerJob.ScheduleInfo.BatchCategory,
                        BatchEmailEntity = this.schedulerJob.ScheduleInfo.BatchEntity,
                        BatchEmailField = this.schedulerJob.ScheduleInfo.BatchField
                    };
                }

                var emailResults = this.schedulerJob.ScheduleInfo.IsResultsOptionEmail;

                // Recipients are always returned. When results are not e-mailed, attachment is
                // false and addresses, subject and body are null.
                scheduleDetails.Recipients = new ScheduleRecipientInfo {
                    EmailResults = emailResults,
                    AttachOutputToEmail = emailResults ? this.schedulerJob.ScheduleInfo.IncludeReportAttachment : false,
                    ToAddresses = emailResults ? this.schedulerJob.ScheduleInfo.EmailToList.ToArray() : null, 
                    CcAddresses = emailResults ? this.schedulerJob.ScheduleInfo.EmailCcList.ToArray() : null, 
                    BccAddresses = emailResults ? this.schedulerJob.ScheduleInfo.EmailBccList.ToArray() : null, 
                    ReplyToAddresses = emailResults ? this.schedulerJob.ScheduleInfo.EmailReplyToList.ToArray() : null, 
                    EmailSubject = emailResults ? this.schedulerJob.ScheduleInfo.EmailSubject : null, 
                    EmailBody = emailResults ? this.schedulerJob.ScheduleInfo.EmailBody : null
                };
                scheduleDetails.Status = this.schedulerJob.JobInfo.Status;

                // Both start null, and the report-type switch below fills them.
                scheduleDetails.Filters = null;
                scheduleDetails.Parameters = null;

                // Only Advanced, Dashboard and Chained types can be read back. Other types, Simple
                // included, throw.
                switch (this.PageInfo.ReportObjectFactory.Active.ReportType) {
                    case wrReportType.Advanced:
                        var filters = this.GetReportFilters();
                        if (filters != null & filters.Count > 0) {
                            scheduleDetails.Filters = filters.ToList();
                        }

                        this.PageInfo.Report.CreateExecParameters();
                        this.schedulerJob.UpdateExecParameterValues();
                        // The built-in "pageNumber" parameter and non-prompting parameters are
                        // left out. Values are culture-invariant or formula text, so they can be
                        // applied again unchanged.
                        scheduleDetails.Parameters = this.PageInfo.Report.ExecParameters.Where(x => x.Id != "pageNumber" && x.Prompt).Select(x => new ScheduleParameter { Id = x.Id, Value = x.CultureInvariantValueOrFormula, DisplayValue = x.DisplayValue }).ToArray();
                        break;
                    case wrReportType.Dashboard:
                    case wrReportType.Chained:
                        // Chained and dashboard jobs report their parameters and filter values per
                        // item, grouped by GetChainedReportParameters and GetChainedReportFilters.
                        scheduleDetails.Parameters = GetChainedReportParameters(this.PageInfo).ToArray();
                        scheduleDetails.FilterValues = this.GetChainedReportFilters();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            // The assembled details go through the same validation as incoming requests before
            // they are returned.
            VerifyScheduleDetails.VerifySchedule(scheduleDetails);
            return scheduleDetails;
        }

        /// <summary>
        /// Collects prompting filter values from every executable item of the active chained
        /// report. Filters tied to an item prompt are listed per item; the rest are merged by
        /// filter text across items and placed after them.
        /// </summary>
        private List<ScheduleFilterValue> GetChainedReportFilters() {
            var chainedReport = (ChainedReport)this.pageInfo.ReportObjectFactory.Active;
            var parameters = new List<ScheduleFilterValue>();
            var filters = new List<ScheduleFilterValue>();

            for (var reportIndex = 0; reportIndex < chainedReport.ReportItems.Count; reportIndex++) {
                var reportItem = chainedReport.ReportItems[reportIndex];
                // Each item report is loaded from the repository with its UDF data. Items that are
                // not a Report, or that may not run, are skipped.
                if (this.pageInfo.ReportObjectFactory.LoadFromRepository(reportItem.Report, reportItem.UdfData, true) is Report report && report.IsExecuteAllowed) {
                    LoadFilters(filters, parameters, report, true, chainedReport, reportIndex);
                }
            }

            // Active is set back to the chained report once the items are loaded, so code that
            // reads Active afterwards sees the chained report again.
            this.pageInfo.ReportObjectFactory.Active = chainedReport;
            // Merged filters follow the per-item ones in the returned list.
            filters.AddRange(parameters);
            return filters;
        }

        /// <summary>
        /// Adds one chained item's prompting filters either to filters (when the item has a prompt
        /// for it) or to globalGroup (shared across items). Returns whether any filter used a
        /// default instead of an assigned value; the caller here ignores it.
        /// </summary>
        private static bool LoadFilters(List<ScheduleFilterValue> filters, List<ScheduleFilterValue> globalGroup, Report report, bool includeFiltersOrParametersWithDefaultValues, ChainedReport chainedReport, int reportIndex) {
            var reportItem = chainedReport.ReportItems[reportIndex];
            // A copy of the item's prompts, so removing matched prompts below doesn't change the
            // item.
            var filterPrompts = new List<FilterPrompt>(reportItem.FilterPrompts);
            var filterValues = reportItem.FilterValues;
            report.CreateExecFilters(false);
            bool hasDefaultedValues = false;
            foreach (var reportFilter in report.ExecFilters.Where(x => x.Prompt)) {
                var matchingFilterValue = filterValues.FirstOrDefault(x => x.DisplayName == reportFilter.FilterText);
                bool hasMatchingFilterValue = matchingFilterValue != null;

                // Callers pass true for includeFiltersOrParametersWithDefaultValues, so this
                // reduces to: no saved value, or a saved value not marked as assigned.
                if (!hasMatchingFilterValue || includeFiltersOrParametersWithDefaultValues) {
                    if (!hasMatchingFilterValue || !matchingFilterValue.IsAssignedValue) {
                        hasDefaultedValues = true;
                        var filterValue = new ScheduleFilterValue {
                            FilterText = reportFilter.FilterText,
                            Values = hasMatchingFilterValue ? matchingFilterValue.Values.Select(x => x.Value).ToArray() : reportFilter.DataValues.Select(x => x.Value).ToArray(),
                            Operator = hasMatchingFilterValue ? matchingFilterValue.Operator : reportFilter.Operator,
                            AndFlag = reportFilter.AndFlag,
                            Reports = new List<int>(reportIndex)
                        };

                        // An item-level prompt with non-empty defaults supplies the values. The
                        // prompt is then used up, so a second filter with the same text falls
                        // through to the shared group.
                        var matchingReportPromptFilter = filterPrompts.FirstOrDefault(x => x.DisplayName == reportFilter.FilterText);
                        if (matchingReportPromptFilter != null) {

                            if (matchingReportPromptFilter.DefaultValues != null && matchingReportPromptFilter.DefaultValues.Count() > 0) {
                                filterValue.Values = matchingReportPromptFilter.DefaultValues.ToArray();
                            }

                            filterPrompts.Remove(matchingReportPromptFilter);

                            filterValue.Reports.Add(reportIndex);
                            filters.Add(filterValue);
                        }
                        else {
                            // Without an item prompt, a filter whose text matches an existing
                            // shared entry only adds this item's index, so the first item's values
                            // win. Example: "Region" on items 0 and 2 yields one entry listing
                            // both indexes.
                            var matchingFilter = globalGroup.FirstOrDefault(x => x.FilterText == filterValue.FilterText);
                            if (matchingFilter != null) {
                                matchingFilter.Reports.Add(reportIndex);
                            }
                            else {
                                filterValue.Reports.Add(reportIndex);
                                globalGroup.Add(filterValue);
                            }
                        }
                    }
                }
            }

            return hasDefaultedValues;
        }

        /// <summary>
        /// Rebuilds a nested filter tree from the report's flat filter list, reversing
        /// AddFilterElement. It uses filterStack to return to a parent list when a group closes.
        /// </summary>
        private List<ScheduleFilterElement> GetReportFilters() {
            var reportFilters = this.PageInfo.Report.Filters.ToArray();
            var finalClientFilters = new List<ScheduleFilterElement>();
            bool lastGroupWithNext = false;

            foreach (Filter reportFilter in reportFilters) {
                var clientFilterItem = new ScheduleFilterItem {
                    FilterText = reportFilter.FilterText,
                    Operator = reportFilter.Operator,
                    AndFlag = reportFilter.AndFlag,
                    Values = reportFilter.DataValues.Select(x => x.Value).ToArray()
                };

                // A run of filters with GroupWithNext set opens one extra group at its start and
                // closes it after the first filter whose flag is clear. Example: X(GroupWithNext),
                // Y gives Group[X, Y].
                if (lastGroupWithNext == false && reportFilter.GroupWithNext) {
                    finalClientFilters = this.PushFilterLevel(finalClientFilters);
                }

                // Each counted start opens one nested group before the filter is added. Example:
                // A(start 1), B(start 1), C(end 2) rebuilds as Group[A, Group[B, C]].
                for (int levelsIn = 0; levelsIn < reportFilter.GroupStartCnt; levelsIn++) {
                    finalClientFilters = this.PushFilterLevel(finalClientFilters);
                }

                var clientFilter = new ScheduleFilterElement {Filter = clientFilterItem};

                finalClientFilters.Add(clientFilter);

                // Each counted end returns to the parent list. More ends than open groups would
                // make Stack.Pop throw an InvalidOperationException.
                for (int levelsOut = 0; levelsOut < reportFilter.GroupEndCnt; levelsOut++) {
                    finalClientFilters = this.PopFilterLevel();
                }

                // Closes the GroupWithNext group after its last member has been added.
                if (reportFilter.GroupWithNext == false && lastGroupWithNext == true) {
                    finalClientFilters = this.PopFilterLevel();
                }

                lastGroupWithNext = reportFilter.GroupWithNext;
            }

            return finalClientFilters;
        }

        /// <summary>
        /// Appends a new group element to the current list, saves that list on the stack, and
        /// returns the group's child list as the new current list.
        /// </summary>
        private List<ScheduleFilterElement> PushFilterLevel(List<ScheduleFilterElement> clientFilters) {
            this.filterStack.Push(clientFilters);

            var clientFilter = new ScheduleFilterElement {Group = new List<ScheduleFilterElement>()};
            clientFilters.Add(clientFilter);

            clientFilters = clientFilter.Group;

            return clientFilters;
        }

        /// <summary>
        /// Returns the list that was current before the matching push.
        /// </summary>
        private List<ScheduleFilterElement> PopFilterLevel() {
            return this.filterStack.Pop();
        }

        /// <summary>
        /// Collects prompting parameters from every executable item of the active chained report.
        /// The result lists parameters tied to a single item first, followed by the parameters
        /// merged across items.
        /// </summary>
        private static List<ScheduleParameter> GetChainedReportParameters(PageInfo pageInfo) {
            var chainedReport = (ChainedReport)pageInfo.ReportObjectFactory.Active;
            var clientParameters = new List<ScheduleParameter>();
            var groupParameters = new List<ScheduleParameter>();
            for (var reportIndex = 0; reportIndex < chainedReport.ReportItems.Count; reportIndex++) {
                var reportItem = chainedReport.ReportItems[reportIndex];
                if (pageInfo.ReportObjectFactory.LoadFromRepository(reportItem.Report, reportItem.UdfData, true) is Report report && report.IsExecuteAllowed) {
                    LoadParameters(reportItem.ParameterValues, reportItem.ParameterPrompts, groupParameters, clientParameters, report, true, chainedReport, reportIndex);
                }
            }

            // The argument names swap roles: groupParameters receives the per-item entries, and
            // clientParameters is the shared group added after them.
            groupParameters.AddRange(clientParameters);
            pageInfo.ReportObjectFactory.Active = chainedReport;

            return groupParameters;
        }

        /// <summary>
        /// Adds one item's prompting parameters to parameters when they stay per item, or to
        /// globalGroup when they are merged across items by Id. Returns whether any parameter used
        /// a default instead of an assigned value; the caller here ignores it.
        /// </summary>
        private static bool LoadParameters(IReadOnlyList<ParameterValue> parameterValues, IReadOnlyList<ParameterPrompt> parameterPrompts, List<ScheduleParameter> parameters, List<ScheduleParameter> globalGroup, Report report, bool includeFiltersOrParametersWithDefaultValues, ChainedReport compositeReport, int reportIndex) {
            bool hasDefaultedValues = false;
            report.CreateExecParameters();
            foreach (var reportParameter in report.ExecParameters) {
                if (reportParameter.Prompt) {
                    var matchingParameterValue = parameterValues.FirstOrDefault(x => x.Name == reportParameter.Id);

                    bool hasMatchingFilterValue = matchingParameterValue != null;

                    // Callers pass true for the include flag, so this reduces to: no saved value,
                    // or a saved value not marked as assigned.
                    if (!hasMatchingFilterValue || includeFiltersOrParametersWithDefaultValues) {
                        if (matchingParameterValue == null || !matchingParameterValue.IsAssignedValue) {
                            hasDefaultedValues = true;
                            var parameterValue = new ScheduleParameter {
                                Id = reportParameter.Id, Value = reportParameter.CultureInvariantValue, DisplayValue = reportParameter.DisplayValue
                            };

                            // A saved value supplies both value and display text. Otherwise the
                            // parameter's UI value replaces the culture-invariant one taken above.
                            if (hasMatchingFilterValue) {
                                parameterValue.Value = matchingParameterValue.Value;
                                parameterValue.DisplayValue = matchingParameterValue.DisplayValue;
                            }
                            else {
                                parameterValue.Value = reportParameter.UIValue;
                            }

                            // The flag is reused from here on to mean "stays per item", set by a
                            // matching item prompt or by merging into an existing shared entry.
                            hasMatchingFilterValue = false;
                            var matchingReportPromptParameter = parameterPrompts.FirstOrDefault(x => x.Name == reportParameter.Id);
                            if (matchingReportPromptParameter != null) {
                                if (!string.IsNullOrWhiteSpace(matchingReportPromptParameter.DefaultValue)) {
                                    parameterValue.Value = matchingReportPromptParameter.DefaultValue;
                                }

                                if (!string.IsNullOrWhiteSpace(matchingReportPromptParameter.DefaultDisplayValue)) {
                                    parameterValue.DisplayValue = matchingReportPromptParameter.DefaultDisplayValue;
                                }

                                hasMatchingFilterValue = true;
                            }

                            // With no item prompt, a shared entry with the same Id gets this
                            // item's index, and the first item's values are kept. Example: a
                            // non-report-level "StartDate" on items 0 and 1 yields one shared
                            // entry listing both indexes.
                            if (!hasMatchingFilterValue) {
                                var matchingFilter = globalGroup.FirstOrDefault(x => x.Id == parameterValue.Id);
                                if (matchingFilter != null) {
                                    matchingFilter.Reports.Add(reportIndex);
                                    hasMatchingFilterValue = true;
                                }

                                if (!hasMatchingFilterValue) {
                                    parameterValue.Reports.Add(reportIndex);

                                    // A new parameter marked as report-level stays per item. Any
                                    // other new parameter becomes a shared entry that later items
                                    // can join.
                                    if (reportParameter.IsReportLevelParameter) {
                                        parameters.Add(parameterValue);
                                    }
                                    else {
                                        globalGroup.Add(parameterValue);
                                    }
                                }
                            }
                            else {
                                parameterValue.Reports.Add(reportIndex);
                                parameters.Add(parameterValue);
                            }
                        }
                    }
                }
            }

            return hasDefaultedValues;
        }
    }
}
